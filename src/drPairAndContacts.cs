using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows;

namespace Synetra
{
    /// <summary>
    /// Asks the phone for its contact list. The message carries nothing beyond its attributes, so
    /// there is nothing to validate.
    /// </summary>
    public class drSyncPhoneBook : DeviceRequest
    {

        public drSyncPhoneBook(MobileDevice parentDevice)
          : base(parentDevice)
        {
        }

        protected override void ValidateProperties()
        {
        }

        protected override PushNotification GetPushNotification()
        {
            return (new PushNotification(Synetra.Properties.Resources.PNCONTACTSPC, Synetra.Properties.Resources.GET));
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtSyncPhoneBook; }
        }

        protected override MemoryStream GetXML()
        {
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = new System.Text.UTF8Encoding(false);

            MemoryStream eStream = new MemoryStream();
            System.Xml.XmlWriter e = System.Xml.XmlWriter.Create(eStream, settings);

            e.WriteStartDocument();
            e.WriteStartElement("MDMessage");
            e.WriteStartAttribute("MessageType");
            e.WriteString("ReqContactList");
            e.WriteEndAttribute();
            e.WriteStartAttribute("ID");
            e.WriteString("1234");
            e.WriteEndAttribute();

            e.WriteEndElement();
            e.WriteEndDocument();
            // Flush moves buffered output into eStream, which is returned positioned at its end.
            e.Flush();

            return eStream;
        }

    }

    /// <summary>
    /// Pairing request. No field is checked, and XmlWriter writes a null string as an empty
    /// element.
    /// </summary>
    public class drPair : DeviceRequest
    {

        public string FromPDeviceID;
        public string ToPDeviceID;
        public string Passkey;
        public string FromName;

        public drPair(MobileDevice parentDevice)
          : base(parentDevice)
        {
        }

        protected override void ValidateProperties()
        {
        }

        protected override PushNotification GetPushNotification()
        {
            return (new PushNotification(Synetra.Properties.Resources.PNSPAIR, Synetra.Properties.Resources.PAIR));
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtPair; }
        }

        protected override MemoryStream GetXML()
        {
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = new System.Text.UTF8Encoding(false);

            MemoryStream eStream = new MemoryStream();
            System.Xml.XmlWriter e = System.Xml.XmlWriter.Create(eStream, settings);

            e.WriteStartDocument();
            e.WriteStartElement("MDMessage");
            e.WriteStartAttribute("MessageType");
            e.WriteString("ReqPair");
            e.WriteEndAttribute();
            e.WriteStartAttribute("ID");
            e.WriteString("1234");
            e.WriteEndAttribute();

            e.WriteStartElement("FromPDeviceID");
            e.WriteString( FromPDeviceID );
            e.WriteEndElement();
            e.WriteStartElement("ToPDeviceID");
            e.WriteString( ToPDeviceID );
            e.WriteEndElement();
            e.WriteStartElement("Passkey");
            e.WriteString( Passkey );
            e.WriteEndElement();
            e.WriteStartElement("FromName");
            e.WriteString( FromName );
            e.WriteEndElement();

            e.WriteEndElement();
            e.WriteEndDocument();
            e.Flush();

            return eStream;
        }

    }

    /// <summary>
    /// Updates a contact on the phone. Only newContact is written, including its md5 and RecordID
    /// attributes.
    /// </summary>
    public class drUpdateContact : DeviceRequest
    {
        public Contact oldContact;
        public Contact newContact;

        public drUpdateContact(MobileDevice parentDevice)
          : base(parentDevice)
        {
        }

        /// <summary>
        /// Nothing is checked here. newContact, its PhoneNumbers and its EmailAddresses must be
        /// non-null before sending.
        /// </summary>
        protected override void ValidateProperties()
        {
        }

        protected override PushNotification GetPushNotification()
        {
            return (new PushNotification(Synetra.Properties.Resources.PNUPDATECONTACT, Synetra.Properties.Resources.Set));
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtUpdateContact; }
        }

        protected override MemoryStream GetXML()
        {
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = new System.Text.UTF8Encoding(false);

            MemoryStream eStream = new MemoryStream();
            System.Xml.XmlWriter e = System.Xml.XmlWriter.Create(eStream, settings);

            e.WriteStartDocument();
            e.WriteStartElement("MDMessage");
            e.WriteStartAttribute("MessageType");
            e.WriteString("ReqUpdateContact");
            e.WriteEndAttribute();
            e.WriteStartAttribute("ID");
            e.WriteString("1234");
            e.WriteEndAttribute();

            e.WriteStartElement("Contact");          
            // XmlWriter needs attributes before any child content. Moving these after FirstName
            // would throw InvalidOperationException.
            e.WriteStartAttribute("md5");
            e.WriteString(newContact.md5);
            e.WriteEndAttribute();
            e.WriteStartAttribute("RecordID");
            // WriteValue converts RecordID using XML rules rather than the current culture.
            e.WriteValue(newContact.RecordID);
            e.WriteEndAttribute();
            
            e.WriteStartElement("FirstName");
            e.WriteString(newContact.FirstName);
            e.WriteEndElement();
            e.WriteStartElement("LastName");
            e.WriteString(newContact.LastName);
            e.WriteEndElement();
            e.WriteStartElement("Organization");
            e.WriteString(newContact.Organization);
            e.WriteEndElement();

            // Each number gets label and localLabel attributes ahead of its text. An empty list
            // writes no PhoneNumber elements.
            foreach (var phNum in newContact.PhoneNumbers)
            {
                e.WriteStartElement("PhoneNumber");
                e.WriteStartAttribute("label");
                e.WriteString(phNum.Label);
                e.WriteEndAttribute();
                e.WriteStartAttribute("localLabel");
                e.WriteString(phNum.localLabel);
                e.WriteEndAttribute();
                e.WriteString(phNum.Number);
                e.WriteEndElement();
            }

            foreach (var email in newContact.EmailAddresses)
            {
                e.WriteStartElement("EmailAddress");
                e.WriteStartAttribute("label");
                e.WriteString(email.Label);
                e.WriteEndAttribute();
                e.WriteStartAttribute("localLabel");
                e.WriteString(email.localLabel);
                e.WriteEndAttribute();
                e.WriteString(email.EmailAddress);
                e.WriteEndElement();
            }

            e.WriteEndElement(); // end contact
            e.WriteEndElement();
            e.WriteEndDocument();
            e.Flush();

            return eStream;
        }

    }

    /// <summary>
    /// Adds a new contact. Unlike update and delete, no md5 or RecordID attribute is sent.
    /// </summary>
    public class drAddContact : DeviceRequest
    {
        public Contact newContact;

        public drAddContact(MobileDevice parentDevice)
            : base(parentDevice)
        {
        }

        /// <summary>
        /// Nothing is checked. newContact and both of its lists must be non-null.
        /// </summary>
        protected override void ValidateProperties()
        {
        }

        protected override PushNotification GetPushNotification()
        {
            return (new PushNotification(Synetra.Properties.Resources.PNADDCONTACT, Synetra.Properties.Resources.Set));
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtAddContact; }
        }

        protected override MemoryStream GetXML()
        {
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = new System.Text.UTF8Encoding(false);

            MemoryStream eStream = new MemoryStream();
            System.Xml.XmlWriter e = System.Xml.XmlWriter.Create(eStream, settings);

            e.WriteStartDocument();
            e.WriteStartElement("MDMessage");
            e.WriteStartAttribute("MessageType");
            e.WriteString("ReqAddContact");
            e.WriteEndAttribute();
            e.WriteStartAttribute("ID");
            e.WriteString("1234");
            e.WriteEndAttribute();

            e.WriteStartElement("Contact");

            e.WriteStartElement("FirstName");
            e.WriteString(newContact.FirstName);
            e.WriteEndElement();
            e.WriteStartElement("LastName");
            e.WriteString(newContact.LastName);
            e.WriteEndElement();
            e.WriteStartElement("Organization");
            e.WriteString(newContact.Organization);
            e.WriteEndElement();

            // Same PhoneNumber and EmailAddress layout as drUpdateContact writes.
            foreach (var phNum in newContact.PhoneNumbers)
            {
                e.WriteStartElement("PhoneNumber");
                e.WriteStartAttribute("label");
                e.WriteString(phNum.Label);
                e.WriteEndAttribute();
                e.WriteStartAttribute("localLabel");
                e.WriteString(phNum.localLabel);
                e.WriteEndAttribute();
                e.WriteString(phNum.Number);
                e.WriteEndElement();
            }

            foreach (var email in newContact.EmailAddresses)
            {
                e.WriteStartElement("EmailAddress");
                e.WriteStartAttribute("label");
                e.WriteString(email.Label);
                e.WriteEndAttribute();
                e.WriteStartAttribute("localLabel");
                e.WriteString(email.localLabel);
                e.WriteEndAttribute();
                e.WriteString(email.EmailAddress);
                e.WriteEndElement();
            }

            e.WriteEndElement(); // end contact
            e.WriteEndElement();
            e.WriteEndDocument();
            e.Flush();

            return eStream;
        }

    }

    /// <summary>
    /// Deletes one or more contacts in a single message.
    /// </summary>
    public class drDeleteContact : DeviceRequest
    {
        public List<Contact> Contacts;

        public drDeleteContact(MobileDevice parentDevice)
            : base(parentDevice)
        {
        }

        /// <summary>
        /// Contacts must be non-null. An empty list sends a message with no Contact elements.
        /// </summary>
        protected override void ValidateProperties()
        {
        }

        protected override PushNotification GetPushNotification()
        {
            return (new PushNotification(Synetra.Properties.Resources.PNDELETECONTACT, Synetra.Properties.Resources.Set));
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtDeleteContact; }
        }

        protected override MemoryStream GetXML()
        {
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = new System.Text.UTF8Encoding(false);

            MemoryStream eStream = new MemoryStream();
            System.Xml.XmlWriter e = System.Xml.XmlWriter.Create(eStream, settings);

            e.WriteStartDocument();
            e.WriteStartElement("MDMessage");
            e.WriteStartAttribute("MessageType");
            e.WriteString("ReqDeleteContact");
            e.WriteEndAttribute();
            e.WriteStartAttribute("ID");
            e.WriteString("1234");
            e.WriteEndAttribute();

            // Each Contact carries md5, RecordID and the three name fields only. Phone numbers and
            // e-mail addresses are not sent.
            foreach (var contact in Contacts) 
            {
                e.WriteStartElement("Contact");
                e.WriteStartAttribute("md5");
                e.WriteString(contact.md5);
                e.WriteEndAttribute();
                e.WriteStartAttribute("RecordID");
                e.WriteValue(contact.RecordID);
                e.WriteEndAttribute();
                e.WriteStartElement("FirstName");
                e.WriteString(contact.FirstName);
                e.WriteEndElement();
                e.WriteStartElement("LastName");
                e.WriteString(contact.LastName);
                e.WriteEndElement();
                e.WriteStartElement("Organization");
                e.WriteString(contact.Organization);
                e.WriteEndElement();
                // Closes this Contact, so the next one starts as a sibling.
                e.WriteEndElement();
              
            }

            e.WriteEndElement();
            e.WriteEndDocument();
            e.Flush();

            return eStream;
        }

    }
}
