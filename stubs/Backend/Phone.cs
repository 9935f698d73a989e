// Stand-in for the phone app (a device): listens on TCP with the phone's framing (a 4-byte
// little-endian length, then that many bytes of UTF-8 XML, both ways) and answers every message the
// PC program sends, from its own address book (contacts.xml), clipboard and image folder. It prints
// what it would dial, text or mail. Not a rebuild of the phone app.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

static class Phone
{
    public static string ImagesDir;
    static List<XElement> Contacts;
    static string ClipboardText = "Text on the phone's clipboard";
    public static string ClipboardImage;

    public static void Load(string file)
    {
        Contacts = XDocument.Load(file).Root.Elements("Contact").Select(c => Stored((int)c.Element("RecordID"), c)).ToList();
    }

    // Every element is written with its text and end tag: the PC program reads the text after each start tag.
    static XElement E(string name, string value) => new XElement(name, value ?? "");

    static XElement Labelled(XElement e) =>
        new XElement(e.Name, new XAttribute("label", (string)e.Attribute("label") ?? ""), new XAttribute("localLabel", (string)e.Attribute("localLabel") ?? ""), e.Value);

    // A contact as the phone keeps and sends it, with an md5 of that content.
    static XElement Stored(int recordId, XElement c)
    {
        var s = new XElement("Contact", E("RecordID", recordId.ToString()), E("FirstName", (string)c.Element("FirstName")),
            E("LastName", (string)c.Element("LastName")), E("Nickname", (string)c.Element("Nickname")),
            E("Organization", (string)c.Element("Organization")),
            c.Elements("PhoneNumber").Select(Labelled), c.Elements("EmailAddress").Select(Labelled));
        s.SetAttributeValue("md5", Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s.ToString(SaveOptions.DisableFormatting)))));
        return s;
    }

    static string Joined(XElement m, string name) => string.Join(", ", m.Elements(name).Select(e => e.Value));

    public static string Handle(string xml)
    {
        var m = XElement.Parse(xml);
        string type = (string)m.Attribute("MessageType");
        var reply = new XElement("MDMessage", new XAttribute("MessageType", type ?? ""), new XAttribute("ID", (string)m.Attribute("ID") ?? ""), E("Success", "1"));
        string fail = null;
        lock (Backend.Gate)
        {
            switch (type)
            {
                case "ReqDial":
                    Console.WriteLine($"Phone: would dial {(string)m.Element("PhoneNo")}");
                    break;
                case "ReqSMS":
                    Console.WriteLine($"Phone: would text {Joined(m, "PhoneNo")}: {(string)m.Element("Message")}");
                    break;
                case "ReqEmail":
                    Console.WriteLine($"Phone: would mail {Joined(m, "EmailAddress")} (Cc {Joined(m, "Cc")}, Bcc {Joined(m, "Bcc")}): {(string)m.Element("Subject")}\n{(string)m.Element("Message")}");
                    break;
                case "ReqSetClipboard":
                    ClipboardText = (string)m.Element("String");
                    ClipboardImage = (string)m.Element("Image");
                    Console.WriteLine($"Phone: clipboard set to {ClipboardText}{(ClipboardImage != null ? " and an image" : "")}");
                    break;
                case "ReqGetClipboard":
                    if (ClipboardText != null)
                        reply.Add(E("String", ClipboardText));
                    if (ClipboardImage != null)
                        reply.Add(E("Image", ClipboardImage));
                    break;
                case "ReqSaveToCameraRoll":
                    Directory.CreateDirectory(ImagesDir);
                    string path = Path.Combine(ImagesDir, $"{DateTime.Now:yyyyMMdd-HHmmss-fff}.jpg");
                    File.WriteAllBytes(path, Convert.FromBase64String((string)m.Element("Image")));
                    Console.WriteLine($"Phone: image saved to {path}");
                    break;
                case "ReqContactList":
                    reply.Add(Contacts.Select(c => new XElement(c)));
                    break;
                case "ReqAddContact":
                    var added = Stored(Contacts.Select(c => (int)c.Element("RecordID")).DefaultIfEmpty().Max() + 1, m.Element("Contact"));
                    Contacts.Add(added);
                    reply.Add(new XElement(added));
                    break;
                case "ReqUpdateContact":
                    var changed = m.Element("Contact");
                    int id = (int)changed.Attribute("RecordID");
                    int i = Contacts.FindIndex(c => (int)c.Element("RecordID") == id);
                    if (i < 0)
                    {
                        fail = $"No contact with RecordID {id}";
                        break;
                    }
                    if (changed.Element("Nickname") == null) // the update carries no nickname; the stored one stays
                        changed.Add(Contacts[i].Element("Nickname"));
                    Contacts[i] = Stored(id, changed);
                    reply.Add(new XElement(Contacts[i]));
                    break;
                case "ReqDeleteContact":
                    foreach (var d in m.Elements("Contact"))
                        Contacts.RemoveAll(c => (int)c.Element("RecordID") == (int)d.Attribute("RecordID"));
                    break;
                case "ReqPair":
                    if ((string)m.Element("Passkey") == Backend.Passkey)
                    {
                        Backend.Pairs.Add(((string)m.Element("FromPDeviceID"), Backend.PhoneId));
                        Console.WriteLine($"Phone: paired with {(string)m.Element("FromName")} ({(string)m.Element("FromPDeviceID")})");
                    }
                    else
                        fail = "Wrong pairing code";
                    break;
                default:
                    fail = $"Unknown message {type}";
                    break;
            }
        }
        if (fail != null)
        {
            reply.Element("Success").Value = "0";
            reply.Add(E("failCode", "1"), E("failDesc", fail));
        }
        return reply.ToString(SaveOptions.DisableFormatting);
    }

    public static void Listen(int port)
    {
        var listener = new TcpListener(IPAddress.Any, port);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(async () =>
                {
                    using (client)
                        try
                        {
                            var s = client.GetStream();
                            var length = new byte[4];
                            await s.ReadExactlyAsync(length);
                            var message = new byte[BitConverter.ToInt32(length)];
                            await s.ReadExactlyAsync(message);
                            var reply = Encoding.UTF8.GetBytes(Handle(Encoding.UTF8.GetString(message)));
                            await s.WriteAsync(BitConverter.GetBytes(reply.Length));
                            await s.WriteAsync(reply);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine($"Phone: {e.Message}");
                        }
                });
            }
        });
    }
}
