/*
 * Describes a text message to one or more phone numbers. Validation rejects a null message or
 * recipient list, and the notification names the single recipient or counts several. GetXML writes
 * a ReqSMS MDMessage with one PhoneNo element per recipient followed by the Message element,
 * returned in a MemoryStream positioned at its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;

namespace Synetra
{
    public class drSendSMS : DeviceRequest
    {

        public List<cSMSRecipient> SMSRecipients;
        public string Message;
        public drSendSMS(MobileDevice parentDevice)
          : base(parentDevice)
        {
        }

        protected override void ValidateProperties()
        {
            // Only null fails; an empty message or an empty recipient list is accepted and yields
            // XML with no PhoneNo elements.
            if (Message == null)
            {
                throw new Exception("No Message Set");
            }
            if (SMSRecipients == null)
            {
                throw new Exception("No Receipients Set");
            }
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtSendSMS; }
        }

        protected override PushNotification GetPushNotification()
        {
            string notificationString;

            // With one recipient, its number is formatted into the single text; with any other
            // count, including zero, the count is formatted into the multi text.
            if (SMSRecipients.Count == 1)
            {
                notificationString = string.Format(Synetra.Properties.Resources.SendSMSsingle, SMSRecipients[0].Number);
            }
            else
            {
                notificationString = string.Format(Synetra.Properties.Resources.SendSMSmulti, SMSRecipients.Count);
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
            writer.WriteString("ReqSMS");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234");
            writer.WriteEndAttribute();

            foreach (cSMSRecipient recipient in SMSRecipients)
            {
                writer.WriteStartElement("PhoneNo");
                writer.WriteString(recipient.Number);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("Message");
            writer.WriteString(Message);
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndDocument();

            // Flush is needed because the writer is never closed; without it, buffered text may
            // not reach eStream.
            writer.Flush();

            return eStream;
        }

    }
}
