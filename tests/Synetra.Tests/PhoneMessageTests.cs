/*
 * Checks the XML each phone request builds, plus a few of its other rules: the push notice text,
 * how a failed relay ends the request, and which inputs are refused. Each request is made with a
 * null argument and filled in. Its non-public GetXML or ValidateProperties is then called through
 * Protected, and the XML is compared as UTF-8 text against a whole expected document. Every
 * expected message starts with the same XML declaration and carries ID="1234".
 */
using System;
using System.Collections.Generic;
using System.Resources;
using Synetra;
using Xunit;

namespace Synetra.Tests
{
    public class PhoneMessageTests
    {
        private const string Head = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
        /// <summary>
        /// Reads the app's own localized strings, so expected texts follow whatever culture the
        /// resources resolve to.
        /// </summary>
        private static readonly ResourceManager Strings = new ResourceManager("Synetra.Properties.Resources", typeof(Request).Assembly);

        private static Contact Ann()
        {
            Contact c = new Contact { FirstName = "Ann", LastName = "Lee", Organization = "Acme", md5 = "abc123", RecordID = 42 };
            c.PhoneNumbers.Add(new cPhoneNumber("555 0100", "_$!<Mobile>!$_", "mobile"));
            c.EmailAddresses.Add(new cEmailAddress("ann@example.com", "_$!<Work>!$_", "work"));
            return c;
        }

        [Fact]
        public void Dial_sends_the_number()
        {
            drDial dial = new drDial(null) { DialNumber = "+1 555 0100" };

            // The number is sent as given, with its spaces and plus sign.
            Assert.Equal(Head + "<MDMessage MessageType=\"ReqDial\" ID=\"1234\"><PhoneNo>+1 555 0100</PhoneNo></MDMessage>", Protected.Xml(dial));
        }

        [Fact]
        public void Sms_lists_every_recipient_before_the_message()
        {
            drSendSMS sms = new drSendSMS(null) { Message = "Hi & bye", SMSRecipients = new List<cSMSRecipient> { new cSMSRecipient("111"), new cSMSRecipient("222") } };

            // Each recipient gets its own PhoneNo element before Message, and & in the text is
            // written as &amp;.
            Assert.Equal(Head + "<MDMessage MessageType=\"ReqSMS\" ID=\"1234\"><PhoneNo>111</PhoneNo><PhoneNo>222</PhoneNo><Message>Hi &amp; bye</Message></MDMessage>", Protected.Xml(sms));
        }

        [Fact]
        public void Sms_notice_names_one_number_or_counts_several()
        {
            drSendSMS one = new drSendSMS(null) { SMSRecipients = new List<cSMSRecipient> { new cSMSRecipient("111") } };
            drSendSMS three = new drSendSMS(null) { SMSRecipients = new List<cSMSRecipient> { new cSMSRecipient("1"), new cSMSRecipient("2"), new cSMSRecipient("3") } };

            // One recipient puts its number into the SendSMSsingle text; for three recipients, the
            // test only checks that the count 3 appears.
            Assert.Equal(string.Format(Strings.GetString("SendSMSsingle"), "111"), one.GetPushMessage());
            Assert.Contains("111", one.GetPushMessage());
            Assert.Contains("3", three.GetPushMessage());
        }

        [Fact]
        public void Email_writes_to_cc_bcc_subject_then_message()
        {
            drSendEmail email = new drSendEmail(null)
            {
                Recipients = new List<cSMSRecipient> { new cSMSRecipient("a@example.com") },
                Cc = new List<cSMSRecipient> { new cSMSRecipient("c@example.com") },
                Bcc = new List<cSMSRecipient> { new cSMSRecipient("b@example.com") },
                Subject = "Hello",
                Message = "Text",
            };

            // The element order is fixed: recipients, Cc, Bcc, Subject, Message.
            Assert.Equal(Head + "<MDMessage MessageType=\"ReqEmail\" ID=\"1234\"><EmailAddress>a@example.com</EmailAddress><Cc>c@example.com</Cc><Bcc>b@example.com</Bcc><Subject>Hello</Subject><Message>Text</Message></MDMessage>", Protected.Xml(email));

            // With Cc and Bcc null, their elements are left out entirely rather than written
            // empty.
            email.Cc = null;
            email.Bcc = null;
            Assert.Equal(Head + "<MDMessage MessageType=\"ReqEmail\" ID=\"1234\"><EmailAddress>a@example.com</EmailAddress><Subject>Hello</Subject><Message>Text</Message></MDMessage>", Protected.Xml(email));
        }

        [Fact]
        public void Failed_relay_ends_the_request_with_its_reason()
        {
            drDial unreachable = new drDial(null) { DialNumber = "1" };
            drDial refused = new drDial(null) { DialNumber = "1" };

            // Req3GFinished is looked up on DeviceRequest, where it is declared. The first relay
            // failed with an exception; the second got through, but the backend answered success
            // 0.
            Protected.Call(typeof(DeviceRequest), unreachable, "Req3GFinished", new ReqDeviceReq3G { ThreadException = new Exception("offline") });
            Protected.Call(typeof(DeviceRequest), refused, "Req3GFinished", new ReqDeviceReq3G { Success = true, Response = new ResDeviceReq3G { success = 0, localmessage = "Device not found" } });

            Assert.True(unreachable.Finished);
            Assert.Equal("offline", unreachable.ThreadException.Message);
            Assert.True(refused.Finished);
            Assert.False(refused.Success);
            // The refused request fails without an exception of its own, yet its ThreadException
            // carries the reply's localmessage as its message.
            Assert.Equal("Device not found", refused.ThreadException.Message);
        }

        [Fact]
        public void Pair_carries_both_ids_the_code_and_the_pc_name()
        {
            drPair pair = new drPair(null) { FromPDeviceID = "pc-1", ToPDeviceID = "phone-9", Passkey = "4821", FromName = "DESK" };

            Assert.Equal(Head + "<MDMessage MessageType=\"ReqPair\" ID=\"1234\"><FromPDeviceID>pc-1</FromPDeviceID><ToPDeviceID>phone-9</ToPDeviceID><Passkey>4821</Passkey><FromName>DESK</FromName></MDMessage>", Protected.Xml(pair));
        }

        [Fact]
        public void Added_contact_is_sent_without_md5_or_record()
        {
            drAddContact add = new drAddContact(null) { newContact = Ann() };

            // An added contact has no md5 or RecordID attributes, and the < and > in label
            // attributes are escaped as &lt; and &gt;.
            Assert.Equal(Head + "<MDMessage MessageType=\"ReqAddContact\" ID=\"1234\"><Contact><FirstName>Ann</FirstName><LastName>Lee</LastName><Organization>Acme</Organization>"
                + "<PhoneNumber label=\"_$!&lt;Mobile&gt;!$_\" localLabel=\"mobile\">555 0100</PhoneNumber><EmailAddress label=\"_$!&lt;Work&gt;!$_\" localLabel=\"work\">ann@example.com</EmailAddress></Contact></MDMessage>", Protected.Xml(add));
        }

        [Fact]
        public void Updated_contact_carries_its_md5_and_record()
        {
            drUpdateContact update = new drUpdateContact(null) { newContact = Ann() };

            // StartsWith and EndsWith pin the md5 and RecordID attributes and the trailing numbers
            // and addresses, leaving the fields in between unchecked.
            Assert.StartsWith(Head + "<MDMessage MessageType=\"ReqUpdateContact\" ID=\"1234\"><Contact md5=\"abc123\" RecordID=\"42\"><FirstName>Ann</FirstName>", Protected.Xml(update));
            Assert.EndsWith("<PhoneNumber label=\"_$!&lt;Mobile&gt;!$_\" localLabel=\"mobile\">555 0100</PhoneNumber><EmailAddress label=\"_$!&lt;Work&gt;!$_\" localLabel=\"work\">ann@example.com</EmailAddress></Contact></MDMessage>", Protected.Xml(update));
        }

        [Fact]
        public void Delete_names_each_contact_without_its_numbers()
        {
            Contact bob = new Contact { FirstName = "Bob", LastName = "Ray", Organization = "", md5 = "ff", RecordID = 7 };
            drDeleteContact delete = new drDeleteContact(null) { Contacts = new List<Contact> { Ann(), bob } };

            // Each contact is sent with its attributes, names and organization but no numbers or
            // addresses, and an empty organization stays as an empty element.
            Assert.Equal(Head + "<MDMessage MessageType=\"ReqDeleteContact\" ID=\"1234\">"
                + "<Contact md5=\"abc123\" RecordID=\"42\"><FirstName>Ann</FirstName><LastName>Lee</LastName><Organization>Acme</Organization></Contact>"
                + "<Contact md5=\"ff\" RecordID=\"7\"><FirstName>Bob</FirstName><LastName>Ray</LastName><Organization></Organization></Contact></MDMessage>", Protected.Xml(delete));
        }

        [Fact]
        public void Sync_asks_for_the_contact_list()
        {
            // With nothing to send, the message element closes itself.
            Assert.Equal(Head + "<MDMessage MessageType=\"ReqContactList\" ID=\"1234\" />", Protected.Xml(new drSyncPhoneBook(null)));
        }

        [Fact]
        public void Empty_number_and_missing_message_are_refused()
        {
            // A number of only spaces is refused with the localized EnterValidNumber text.
            // Protected.Call rethrows the inner exception, so its own message is what gets
            // compared.
            Exception blank = Assert.ThrowsAny<Exception>(() => Protected.Call(new drDial(null) { DialNumber = "  " }, "ValidateProperties"));
            // An SMS with an empty recipient list and no message is refused for the missing
            // message.
            Exception noMessage = Assert.ThrowsAny<Exception>(() => Protected.Call(new drSendSMS(null) { SMSRecipients = new List<cSMSRecipient>() }, "ValidateProperties"));

            Assert.Equal(Strings.GetString("EnterValidNumber"), blank.Message);
            Assert.Equal("No Message Set", noMessage.Message);
        }
    }
}
