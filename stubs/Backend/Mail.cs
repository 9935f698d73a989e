// Stand-in for the report mail server (a mail server): accepts SMTP on the port it is given and
// writes each mail it receives to a file in a folder. Not a rebuild of any mail server.
using System.Buffers;
using SmtpServer;
using SmtpServer.Protocol;
using SmtpServer.Storage;

class MailFolder(string dir) : MessageStore
{
    public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, $"{DateTime.Now:yyyyMMdd-HHmmss-fff}.eml");
        await File.WriteAllBytesAsync(path, buffer.ToArray(), cancellationToken);
        Console.WriteLine($"Mail: from {transaction.From.User}@{transaction.From.Host} saved to {path}");
        return SmtpResponse.Ok;
    }

    public static void Start(int port, string dir)
    {
        var services = new SmtpServer.ComponentModel.ServiceProvider();
        services.Add(new MailFolder(dir));
        _ = new SmtpServer.SmtpServer(new SmtpServerOptionsBuilder().ServerName("localhost").Port(port).Build(), services).StartAsync(CancellationToken.None);
    }
}
