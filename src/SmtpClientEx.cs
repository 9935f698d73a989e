using System.Net.Mail;
using System.Reflection;

namespace Synetra
{
    /// <summary>
    /// SmtpClient whose LocalHostName is the name sent in EHLO/HELO. SmtpClient keeps that name in
    /// the private field clientDomain, so the setter writes it by reflection.
    /// </summary>
    public class SmtpClientEx : SmtpClient
    {
        private string localHostName;

        public SmtpClientEx(string host, int port) : base(host, port)
        {
        }

        public string LocalHostName
        {
            get { return localHostName; }
            set
            {
                localHostName = value;
                typeof(SmtpClient).GetField("clientDomain", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, value);
            }
        }
    }
}
