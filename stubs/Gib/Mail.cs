// The mail catcher of the GİB stand-in: an SMTP server on 127.0.0.1 (the served SmtpServer package) that keeps
// each message it is sent as an .eml file, and accepts any sign-in.
using System.Buffers;
using System.Net;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using SmtpServer.Storage;

static class Mail
{
    public static Task StartAsync(int port, string dir)
    {
        Directory.CreateDirectory(dir);
        var options = new SmtpServerOptionsBuilder().ServerName("localhost")
            .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).AllowUnsecureAuthentication())
            .Build();
        var services = new SmtpServer.ComponentModel.ServiceProvider();
        services.Add(new Folder(dir));
        services.Add(new AnyUser());
        _ = new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);
        return Task.CompletedTask;
    }

    class Folder(string dir) : MessageStore
    {
        public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction,
            ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            var file = Path.Combine(dir, $"{DateTime.Now:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.eml");
            await File.WriteAllBytesAsync(file, buffer.ToArray(), cancellationToken);
            Console.WriteLine($"mail to {string.Join(", ", transaction.To.Select(t => t.User + "@" + t.Host))} kept in {file}");
            return SmtpResponse.Ok;
        }
    }

    class AnyUser : UserAuthenticator
    {
        public override Task<bool> AuthenticateAsync(ISessionContext context, string user, string password, CancellationToken token) =>
            Task.FromResult(true);
    }
}
