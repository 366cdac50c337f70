// Stand-in mail server: an SMTP server on 127.0.0.1 (the SmtpServer package) that offers STARTTLS with a certificate made at its start, and keeps each mail as a file.
using System;
using System.Buffers;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.ComponentModel;
using SmtpServer.Mail;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace MailServer
{
    /// <summary>
    /// MailServer &lt;port&gt; [--certs DIR] [--mail DIR]
    ///   --certs DIR   where its certificate (for localhost and 127.0.0.1) is written as mail-stand-in.pem; a program
    ///                 on this machine trusts it when DIR is in its SSL_CERT_DIR (default: certs in the current folder)
    ///   --mail DIR    where each mail is kept as a .eml file (default: mail in the current folder)
    /// One line is printed per mail.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length == 0 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: MailServer <port> [--certs DIR] [--mail DIR]");
                return 2;
            }
            string certs = "certs";
            string mail = "mail";
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--certs")
                {
                    certs = args[i + 1];
                }
                else if (args[i] == "--mail")
                {
                    mail = args[i + 1];
                }
            }
            Start(port, certs, mail).Wait();
            return 0;
        }

        /// <summary>Starts listening and answers in the background (tests run it in their own process).</summary>
        public static Task Start(int port, string certsFolder, string mailFolder)
        {
            Directory.CreateDirectory(certsFolder);
            Directory.CreateDirectory(mailFolder);
            X509Certificate2 certificate = makeCertificate();
            File.WriteAllText(Path.Combine(certsFolder, "mail-stand-in.pem"), certificate.ExportCertificatePem());

            var options = new SmtpServerOptionsBuilder()
                .ServerName("localhost")
                .Endpoint(builder => builder.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).Certificate(certificate))
                .Build();
            var services = new ServiceProvider();
            services.Add(new FolderMessageStore(mailFolder));
            Console.WriteLine("[mail] listening on 127.0.0.1:{0} (certificate in {1}; mail kept in {2})", port, certsFolder, mailFolder);
            return new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);
        }

        static X509Certificate2 makeCertificate()
        {
            var request = new CertificateRequest("CN=localhost", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            names.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(names.Build());
            return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        }

        class FolderMessageStore : MessageStore
        {
            readonly string m_folder;
            int m_count;

            public FolderMessageStore(string folder)
            {
                m_folder = folder;
            }

            public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
            {
                string path = Path.Combine(m_folder, string.Format("{0:yyyyMMdd-HHmmss}-{1}.eml", DateTime.UtcNow, Interlocked.Increment(ref m_count)));
                // Written whole before it gets its name, so a reader of the folder never sees half a mail.
                await File.WriteAllBytesAsync(path + ".part", buffer.ToArray(), cancellationToken);
                File.Move(path + ".part", path);
                Console.WriteLine("[mail] {0:HH:mm:ss} from {1} to {2}: {3}", DateTime.UtcNow, transaction.From.AsAddress(), string.Join(", ", transaction.To.Select(to => to.AsAddress())), path);
                return SmtpResponse.Ok;
            }
        }
    }
}
