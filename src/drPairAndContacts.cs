/*
 * Builds the device requests for contact sync, pairing, and adding, updating and deleting
 * contacts. Each class overrides the same DeviceRequest hooks: a type tag, a push notification
 * built from resource strings, a validation step that accepts any state here, and GetXML. GetXML
 * writes one MDMessage element whose MessageType attribute names the request and whose ID
 * attribute is always "1234". The XML goes unindented into a new MemoryStream as UTF-8 without a
 * byte order mark. The stream is returned after Flush with its position at the end, so a reader
 * must seek back to the start first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows;

namespace Synetra
{
    /// <summary>
    /// Asks the device for its contact list; the message carries only the MDMessage attributes and
    /// no child elements.
    /// </summary>
    public class drSyncPhoneBook : DeviceRequest
    {

        public drSyncPhoneBook(MobileDevice parentDevice)
          : base(parentDevice)
        {
        }

        /// <summary>
        /// Accepts every state, since this request has no fields of its own to check.
        /// </summary>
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

        /// <summary>
        /// Produces an XML declaration followed by an empty MDMessage element with MessageType
        /// "ReqContactList".
        /// </summary>
        protected override MemoryStream GetXML()
        {
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = false;
            // UTF8Encoding(false) keeps a byte order mark out of the stream, so the bytes begin
            // directly with the XML declaration.
            settings.Encoding = new System.Text.UTF8Encoding(false);

            MemoryStream eStream = new MemoryStream();
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(eStream, settings);

            writer.WriteStartDocument();
            writer.WriteStartElement("MDMessage");
            writer.WriteStartAttribute("MessageType");
            writer.WriteString("ReqContactList");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234");
            writer.WriteEndAttribute();

            writer.WriteEndElement();
            writer.WriteEndDocument();
            // Flush pushes the writer's buffered text into eStream; the writer is never closed, so
            // without this the stream can be empty or cut short.
            writer.Flush();

            // After writing, the stream's Position is at its end, so a reader must set Position to
            // zero before reading the bytes.
            return eStream;
        }

    }

    /// <summary>
    /// Asks the device to pair, carrying the four public fields as child elements in the order
    /// FromPDeviceID, ToPDeviceID, Passkey, FromName.
    /// </summary>
    public class drPair : DeviceRequest
    {

        /// <summary>
        /// Callers set these four fields before GetXML runs; nothing in this class checks them.
        /// </summary>
        public string FromPDeviceID;
        public string ToPDeviceID;
        public string Passkey;
        public string FromName;

        public drPair(MobileDevice parentDevice)
          : base(parentDevice)
        {
        }

        /// <summary>
        /// Accepts every state, so a null field still reaches GetXML, where it writes no text and
        /// leaves an empty element.
        /// </summary>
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
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(eStream, settings);

            writer.WriteStartDocument();
            writer.WriteStartElement("MDMessage");
            writer.WriteStartAttribute("MessageType");
            writer.WriteString("ReqPair");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234");
            writer.WriteEndAttribute();

            // Each value is written as element text, so characters such as < or & are escaped by
            // the writer instead of breaking the message.
            writer.WriteStartElement("FromPDeviceID");
            writer.WriteString( FromPDeviceID );
            writer.WriteEndElement();
            writer.WriteStartElement("ToPDeviceID");
            writer.WriteString( ToPDeviceID );
            writer.WriteEndElement();
            writer.WriteStartElement("Passkey");
            writer.WriteString( Passkey );
            writer.WriteEndElement();
            writer.WriteStartElement("FromName");
            writer.WriteString( FromName );
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();

            return eStream;
        }

    }

    /// <summary>
    /// Sends an edited contact to the device, built from newContact and identified by its md5 and
    /// RecordID attributes.
    /// </summary>
    public class drUpdateContact : DeviceRequest
    {
        public Contact oldContact;
        public Contact newContact;

        public drUpdateContact(MobileDevice parentDevice)
          : base(parentDevice)
        {
        }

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

        /// <summary>
        /// Builds MDMessage, then Contact with md5 and RecordID attributes, then FirstName,
        /// LastName, Organization, one PhoneNumber per number and one EmailAddress per address.
        /// </summary>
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
            writer.WriteString("ReqUpdateContact");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234");
            writer.WriteEndAttribute();

            // newContact must be set before this runs; because ValidateProperties checks nothing,
            // a null newContact throws NullReferenceException here.
            writer.WriteStartElement("Contact");          
            writer.WriteStartAttribute("md5");
            writer.WriteString(newContact.md5);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("RecordID");
            // WriteValue writes RecordID as typed text, with the conversion done by the writer
            // rather than by a ToString call.
            writer.WriteValue(newContact.RecordID);
            writer.WriteEndAttribute();
            
            writer.WriteStartElement("FirstName");
            writer.WriteString(newContact.FirstName);
            writer.WriteEndElement();
            writer.WriteStartElement("LastName");
            writer.WriteString(newContact.LastName);
            writer.WriteEndElement();
            writer.WriteStartElement("Organization");
            writer.WriteString(newContact.Organization);
            writer.WriteEndElement();

            // A null PhoneNumbers or EmailAddresses list throws here; an empty one simply writes
            // no elements.
            foreach (var phNum in newContact.PhoneNumbers)
            {
                // The label attributes are written before the number because an XmlWriter accepts
                // attributes on an element only until its content starts.
                writer.WriteStartElement("PhoneNumber");
                writer.WriteStartAttribute("label");
                writer.WriteString(phNum.Label);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("localLabel");
                writer.WriteString(phNum.localLabel);
                writer.WriteEndAttribute();
                writer.WriteString(phNum.Number);
                writer.WriteEndElement();
            }

            // E-mail addresses always follow all phone numbers, so the element order comes from
            // these two loops, not from the contact's own field order.
            foreach (var email in newContact.EmailAddresses)
            {
                writer.WriteStartElement("EmailAddress");
                writer.WriteStartAttribute("label");
                writer.WriteString(email.Label);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("localLabel");
                writer.WriteString(email.localLabel);
                writer.WriteEndAttribute();
                writer.WriteString(email.EmailAddress);
                writer.WriteEndElement();
            }

            writer.WriteEndElement(); // end contact
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();

            return eStream;
        }

    }

    /// <summary>
    /// Sends a new contact to the device; unlike the update request, its Contact element carries no
    /// md5 or RecordID attributes.
    /// </summary>
    public class drAddContact : DeviceRequest
    {
        public Contact newContact;

        public drAddContact(MobileDevice parentDevice)
            : base(parentDevice)
        {
        }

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

        /// <summary>
        /// Same layout as the update message except for the bare Contact element and the
        /// "ReqAddContact" message type.
        /// </summary>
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
            writer.WriteString("ReqAddContact");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234");
            writer.WriteEndAttribute();

            writer.WriteStartElement("Contact");

            writer.WriteStartElement("FirstName");
            writer.WriteString(newContact.FirstName);
            writer.WriteEndElement();
            writer.WriteStartElement("LastName");
            writer.WriteString(newContact.LastName);
            writer.WriteEndElement();
            writer.WriteStartElement("Organization");
            writer.WriteString(newContact.Organization);
            writer.WriteEndElement();

            // One PhoneNumber element per entry, each with label and localLabel attributes and the
            // number as its text.
            foreach (var phNum in newContact.PhoneNumbers)
            {
                writer.WriteStartElement("PhoneNumber");
                writer.WriteStartAttribute("label");
                writer.WriteString(phNum.Label);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("localLabel");
                writer.WriteString(phNum.localLabel);
                writer.WriteEndAttribute();
                writer.WriteString(phNum.Number);
                writer.WriteEndElement();
            }

            foreach (var email in newContact.EmailAddresses)
            {
                writer.WriteStartElement("EmailAddress");
                writer.WriteStartAttribute("label");
                writer.WriteString(email.Label);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("localLabel");
                writer.WriteString(email.localLabel);
                writer.WriteEndAttribute();
                writer.WriteString(email.EmailAddress);
                writer.WriteEndElement();
            }

            writer.WriteEndElement(); // end contact
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();

            return eStream;
        }

    }

    /// <summary>
    /// Asks the device to delete every contact in Contacts, writing one Contact element for each
    /// inside a single message.
    /// </summary>
    public class drDeleteContact : DeviceRequest
    {
        /// <summary>
        /// Must be non-null before GetXML runs; an empty list produces a message with no Contact
        /// elements.
        /// </summary>
        public List<Contact> Contacts;

        public drDeleteContact(MobileDevice parentDevice)
            : base(parentDevice)
        {
        }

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
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(eStream, settings);

            writer.WriteStartDocument();
            writer.WriteStartElement("MDMessage");
            writer.WriteStartAttribute("MessageType");
            writer.WriteString("ReqDeleteContact");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234");
            writer.WriteEndAttribute();

            // Each Contact carries md5 and RecordID plus the three name fields; phone numbers and
            // e-mail addresses are not written for deletions.
            foreach (var contact in Contacts) 
            {
                writer.WriteStartElement("Contact");
                writer.WriteStartAttribute("md5");
                // A null entry in Contacts throws here, when its md5 is read.
                writer.WriteString(contact.md5);
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("RecordID");
                writer.WriteValue(contact.RecordID);
                writer.WriteEndAttribute();
                writer.WriteStartElement("FirstName");
                writer.WriteString(contact.FirstName);
                writer.WriteEndElement();
                writer.WriteStartElement("LastName");
                writer.WriteString(contact.LastName);
                writer.WriteEndElement();
                writer.WriteStartElement("Organization");
                writer.WriteString(contact.Organization);
                writer.WriteEndElement();
                // Closes this Contact so the next one opens as a sibling rather than as a child.
                writer.WriteEndElement();
              
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();

            return eStream;
        }

    }
}
