/*
 * Describes an e-mail to be sent through the device: recipients, optional Cc and Bcc lists,
 * subject and body. ValidateProperties rejects a missing subject, body or recipient list.
 * GetPushNotification picks a one-recipient or many-recipient resource text. GetXML writes a
 * ReqEmail MDMessage into an unindented UTF-8 MemoryStream without a byte order mark, returned
 * with its position at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Synetra
{
    public class drSendEmail : DeviceRequest
    {

        /// <summary>
        /// Entries are cSMSRecipient objects whose Number holds the address written to the XML.
        /// </summary>
        public List<cSMSRecipient> Recipients;
        /// <summary>
        /// Cc and Bcc may stay null; GetXML treats null as an empty list and writes no elements for
        /// it.
        /// </summary>
        public List<cSMSRecipient> Cc;
        public List<cSMSRecipient> Bcc;
        public string Message;
        public string Subject;
        public drSendEmail(MobileDevice parentDevice)
          : base(parentDevice)
        {
        }

        protected override void ValidateProperties()
        {
            // Only null is rejected; an empty Subject or Message and an empty Recipients list all
            // pass.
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

            // Exactly one recipient uses the single text with that address; zero, or two or more,
            // use the multi text with the count, so three recipients format 3 into it.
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
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = new System.Text.UTF8Encoding(false);

            MemoryStream eStream = new MemoryStream();
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(eStream, settings);

            writer.WriteStartDocument();
            writer.WriteStartElement("MDMessage");
            writer.WriteStartAttribute("MessageType");
            writer.WriteString("ReqEmail");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234");
            writer.WriteEndAttribute();

            // Elements come in a fixed order: all EmailAddress elements, then Cc, then Bcc, then
            // Subject and Message.
            foreach (cSMSRecipient recipient in Recipients)
            {
                writer.WriteStartElement("EmailAddress");
                writer.WriteString(recipient.Number);
                writer.WriteEndElement();
            }

            foreach (cSMSRecipient recipient in Cc ?? new List<cSMSRecipient>())
            {
                writer.WriteStartElement("Cc");
                writer.WriteString(recipient.Number);
                writer.WriteEndElement();
            }

            foreach (cSMSRecipient recipient in Bcc ?? new List<cSMSRecipient>())
            {
                writer.WriteStartElement("Bcc");
                writer.WriteString(recipient.Number);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("Subject");
            writer.WriteString(Subject);
            writer.WriteEndElement();

            writer.WriteStartElement("Message");
            writer.WriteString(Message);
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndDocument();

            writer.Flush();

            return eStream;
        }

    }
}
