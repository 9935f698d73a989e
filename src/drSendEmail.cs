using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Synetra
{
    /// <summary>
    /// Sends an e-mail through the phone. Each recipient carries its address in the Number field.
    /// </summary>
    public class drSendEmail : DeviceRequest
    {

        public List<cSMSRecipient> Recipients;
        public List<cSMSRecipient> Cc;
        public List<cSMSRecipient> Bcc;
        public string Message;
        public string Subject;
        public drSendEmail(MobileDevice parentDevice)
          : base(parentDevice)
        {
        }

        /// <summary>
        /// Only null is rejected. Empty strings and an empty Recipients list pass.
        /// </summary>
        protected override void ValidateProperties()
        {
            if (Subject == null)
            {
                throw new Exception("No Subject Set");
            }
            if (Message == null)
            {
                throw new Exception("No Message Set");
            }
            if (Recipients == null)
            {
                throw new Exception("No Receipients Set");
            }
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtSendEmail; }
        }

        protected override PushNotification GetPushNotification()
        {
            string notificationString;

            // As with SMS, a single recipient shows its address, and any other count shows the
            // total.
            if (Recipients.Count == 1)
            {
                notificationString = string.Format(Synetra.Properties.Resources.SendEmailSingle, Recipients[0].Number);
            }
            else
            {
                notificationString = string.Format(Synetra.Properties.Resources.SendEmailMulti, Recipients.Count);
            }

            return (new PushNotification(notificationString, Synetra.Properties.Resources.Send));
        }

        protected override MemoryStream GetXML()
        {
            // These are the same writer settings as the other requests: unindented UTF-8 without a
            // byte order mark.
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = new System.Text.UTF8Encoding(false);

            MemoryStream eStream = new MemoryStream();
            System.Xml.XmlWriter e = System.Xml.XmlWriter.Create(eStream, settings);

            e.WriteStartDocument();
            e.WriteStartElement("MDMessage");
            e.WriteStartAttribute("MessageType");
            e.WriteString("ReqEmail");
            e.WriteEndAttribute();
            e.WriteStartAttribute("ID");
            e.WriteString("1234");
            e.WriteEndAttribute();

            // Element order is EmailAddress, Cc, Bcc, Subject, Message. Each address becomes its
            // own element.
            foreach (cSMSRecipient recipient in Recipients)
            {
                e.WriteStartElement("EmailAddress");
                e.WriteString(recipient.Number);
                e.WriteEndElement();
            }

            foreach (cSMSRecipient recipient in Cc ?? new List<cSMSRecipient>())
            {
                e.WriteStartElement("Cc");
                e.WriteString(recipient.Number);
                e.WriteEndElement();
            }

            foreach (cSMSRecipient recipient in Bcc ?? new List<cSMSRecipient>())
            {
                e.WriteStartElement("Bcc");
                e.WriteString(recipient.Number);
                e.WriteEndElement();
            }

            e.WriteStartElement("Subject");
            e.WriteString(Subject);
            e.WriteEndElement();

            e.WriteStartElement("Message");
            e.WriteString(Message);
            e.WriteEndElement();

            e.WriteEndElement();
            e.WriteEndDocument();

            // Flush is needed before returning, and the stream is left positioned at its end.
            e.Flush();

            return eStream;
        }

    }
}
