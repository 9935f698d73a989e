// Stand-in for the backend behind the hfbe3/*.php addresses in src/Pair.cs: a sign-in service and a
// server that commands other machines (sign-in, pairing, push, relay). It also starts the stand-in
// phone (Phone.cs, a device) and the stand-in report mail server (Mail.cs). Not a rebuild of any of
// them: it answers the PC program's own requests from what it is sent and what it holds in memory.
var app = WebApplication.CreateBuilder(args).Build();
var cfg = app.Configuration;

const int DeviceNotFound = 6; // index of "DeviceNotFound" in Request.beResponseStrings
const string PhoneName = "Stand-in Phone";
const string PhoneVersion = "3.0";
string phoneIp = cfg.GetValue("phone-ip", "127.0.0.1");
int wifi = cfg.GetValue("wifi", true) ? 1 : 0;

// Every request is a form post; every answer is JSON with the DataMember names of the matching Res* class.
void Post(string name, Func<IFormCollection, object> answer) =>
    app.MapPost($"/hfbe3/{name}.php", async (HttpRequest r) =>
    {
        var form = await r.ReadFormAsync();
        lock (Backend.Gate)
            return Results.Json(answer(form));
    });

Post("login", f =>
{
    string id = f["pdeviceid"];
    if (string.IsNullOrEmpty(id))
        id = Guid.NewGuid().ToString("N");
    Backend.Pcs[id] = f["devicename"];
    Console.WriteLine($"Backend: signed in PC {f["devicename"]} ({id}), version {f["version"]}");
    return new { success = 1, beFailCode = 0, pdeviceid = id, updateRequired = cfg.GetValue("pc-update-required", 0), updateAvailable = cfg.GetValue("pc-update-available", 0) };
});

Post("getDevice", f => f["passkey"] == Backend.Passkey || f["pdeviceid"] == Backend.PhoneId
    ? new { success = 1, beFailCode = 0, ip = phoneIp, version = PhoneVersion, name = PhoneName, wifi, pro = 0, pdeviceid = Backend.PhoneId,
        updateAvailable = cfg.GetValue("phone-update-available", 0), updateRequired = cfg.GetValue("phone-update-required", 0), compatible = cfg.GetValue("compatible", 1) }
    : new { success = 0, beFailCode = DeviceNotFound });

Post("getPair", f => new
{
    success = 1,
    beFailCode = 0,
    devices = Backend.Pairs.Where(p => p.Pc == f["pdeviceid"]).Select(p => new { pdeviceid = p.Phone, name = PhoneName }).ToList()
});

Post("removePair", f =>
{
    Backend.Pairs.Remove((f["frompdeviceid"], f["topdeviceid"]));
    Console.WriteLine($"Backend: removed pair {f["frompdeviceid"]} - {f["topdeviceid"]}");
    return new { success = 1, beFailCode = 0 };
});

Post("pushprod", f =>
{
    Console.WriteLine($"Backend: push to {f["topdeviceid"]} from {f["frompdeviceid"]}: {f["message"]} [{f["action"]}]");
    return new { success = 1, beFailCode = 0 };
});

Post("deviceReq", f =>
{
    Console.WriteLine($"Backend: {f["frompdeviceid"]} announces request {f["request"]} to {f["topdeviceid"]}");
    return new { success = 1, beFailCode = 0 };
});

// The relay: the phone XML in data goes to the same handler the phone's TCP listener uses.
Post("deviceReq3G", f => f["topdeviceid"] == Backend.PhoneId
    ? new { success = 1, beFailCode = 0, data = Phone.Handle(f["data"]) }
    : new { success = 0, beFailCode = DeviceNotFound });

Post("cancelRemoteRequest", f =>
{
    Console.WriteLine($"Backend: {f["frompdeviceid"]} cancels its request to {f["topdeviceid"]}");
    return new { success = 1, beFailCode = 0 };
});

Post("getUserFlags", f => new { success = 1, beFailCode = 0, appendtagline = 1 });

Post("forgotPass", f =>
{
    Console.WriteLine($"Backend: would mail a new password to {f["email"]}");
    return new { success = 1, beFailCode = 0 };
});

Post("getLatestVersion", f => new { success = 1, beFailCode = 0, version = PhoneVersion });

Phone.ImagesDir = Path.GetFullPath(cfg.GetValue("images-dir", Path.Combine(Path.GetTempPath(), "stand-in", "images")));
string mailDir = Path.GetFullPath(cfg.GetValue("mail-dir", Path.Combine(Path.GetTempPath(), "stand-in", "mails")));
int smtpPort = cfg.GetValue("smtp-port", 2525);
Phone.Load(Path.Combine(AppContext.BaseDirectory, "contacts.xml"));
if (cfg["clipboard-image"] is string clipboardImage)
    Phone.ClipboardImage = Convert.ToBase64String(File.ReadAllBytes(clipboardImage));
Phone.Listen(cfg.GetValue("phone-port", 36888));
MailFolder.Start(smtpPort, mailDir);
Console.WriteLine($"Phone: {PhoneName} ({Backend.PhoneId}) at {phoneIp}, Wi-Fi {wifi == 1}, saves images to {Phone.ImagesDir}");
Console.WriteLine($"Mail: SMTP on port {smtpPort}, mails go to {mailDir}");
Console.WriteLine($"Pairing code: {Backend.Passkey}");
app.Run();

static class Backend
{
    public static readonly object Gate = new();
    public static readonly string PhoneId = Guid.NewGuid().ToString("N");
    public static readonly string Passkey = Random.Shared.Next(10000).ToString("D4");
    public static readonly Dictionary<string, string> Pcs = new();
    public static readonly HashSet<(string Pc, string Phone)> Pairs = new();
}
