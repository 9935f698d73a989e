/*
 * Checks how backend requests turn their fields into form text, read JSON replies and translate
 * fail codes, all without a network. Each request is filled in, and then its non-public
 * GetParamString, processResponse or translateMessage is called directly through reflection. The
 * result is compared with exact strings or parsed values. The last test checks that BeginSend
 * stops before sending when a required field is missing.
 */
using System;
using System.Reflection;
using Synetra;
using Xunit;

namespace Synetra.Tests
{
    public class BackendRequestTests
    {
        [Fact]
        public void Login_posts_every_field_of_this_pc()
        {
            // localip is posted as ip and devicetype as device. The expected string fixes the key
            // order, and it leaves the space in the os value unescaped, unlike the push message
            // below.
            ReqLogin login = new ReqLogin { pdeviceid = "pc-1", locale = "en-GB", localip = "127.0.0.1", devicetype = "0", version = "1.2.0.0", devicename = "DESK", os = "7 64-bit" };

            Assert.Equal("pdeviceid=pc-1&locale=en-GB&ip=127.0.0.1&device=0&version=1.2.0.0&devicename=DESK&os=7 64-bit",
                Protected.Call(login, "GetParamString"));
        }

        [Fact]
        public void Device_is_asked_for_by_pairing_code_or_by_its_id()
        {
            // Only the field that is set is posted, followed by fromversion; the unset one does
            // not appear at all.
            ReqMobileDevice byCode = new ReqMobileDevice { passkey = "4821", FromVersion = "1.2" };
            ReqMobileDevice byId = new ReqMobileDevice { pDeviceID = "phone-9", FromVersion = "1.2" };

            Assert.Equal("passkey=4821&fromversion=1.2", Protected.Call(byCode, "GetParamString"));
            Assert.Equal("pdeviceid=phone-9&fromversion=1.2", Protected.Call(byId, "GetParamString"));
        }

        [Fact]
        public void Login_names_a_64_bit_system_from_a_64_bit_process()
        {
            Type os = typeof(Request).Assembly.GetType("Synetra.OSVersion");

            // This precondition is checked first, so in a 32-bit process the test fails here
            // rather than on the architecture value.
            Assert.True(Environment.Is64BitProcess);
            Assert.Equal(64, os.GetMethod("getOSArchitecture", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
        }

        [Fact]
        public void Push_escapes_its_message()
        {
            ReqPushNotification push = new ReqPushNotification { frompdeviceid = "pc-1", topdeviceid = "phone-9", message = "Text Tom & Jerry = 2", action = "Send" };

            // Spaces, & and = in the message are percent-encoded, so they are not read as form
            // separators.
            Assert.Equal("frompdeviceid=pc-1&topdeviceid=phone-9&message=Text%20Tom%20%26%20Jerry%20%3D%202&action=Send", Protected.Call(push, "GetParamString"));
        }

        [Fact]
        public void Relay_escapes_data_longer_than_one_chunk_whole()
        {
            // 1990 filler characters plus the XML wrapper, an ampersand and a non-ASCII é make the
            // data over 2000 characters long.
            string data = "<MDMessage MessageType=\"ReqSMS\"><Message>" + new string('x', 1990) + " & more é</Message></MDMessage>";
            ReqDeviceReq3G relay = new ReqDeviceReq3G { frompdeviceid = "pc-1", topdeviceid = "phone-9", type = DeviceRequestType.drtSendSMS, data = data };

            // drtSendSMS posts as request=4, and the data must come out exactly as one
            // Uri.EscapeDataString of the full string.
            Assert.Equal("frompdeviceid=pc-1&topdeviceid=phone-9&request=4&data=" + Uri.EscapeDataString(data),
                Protected.Call(relay, "GetParamString"));
        }

        [Fact]
        public void Login_reply_gives_the_pc_id_and_update_flags()
        {
            ReqLogin login = new ReqLogin();
            // The JSON is parsed as a reply would be, and login.Response then holds the values
            // under their JSON names.
            Protected.Call(login, "processResponse", "{\"success\":1,\"beFailCode\":0,\"pdeviceid\":\"pc-7\",\"updateRequired\":0,\"updateAvailable\":1}");

            Assert.Equal(1, login.Response.success);
            Assert.Equal("pc-7", login.Response.pdeviceid);
            Assert.Equal(0, login.Response.updateRequired);
            Assert.Equal(1, login.Response.updateAvailable);
        }

        [Fact]
        public void Pair_reply_lists_the_paired_phones()
        {
            ReqGetPair getPair = new ReqGetPair();
            // The devices array keeps its order, and the apostrophe in a name comes through
            // unchanged.
            Protected.Call(getPair, "processResponse", "{\"success\":1,\"devices\":[{\"pdeviceid\":\"phone-9\",\"name\":\"Ann's phone\"},{\"pdeviceid\":\"phone-3\",\"name\":\"Work\"}]}");

            Assert.Equal(new[] { "phone-9", "phone-3" }, getPair.Response.devices.ConvertAll(d => d.pdeviceid));
            Assert.Equal("Ann's phone", getPair.Response.devices[0].name);
        }

        [Fact]
        public void Device_reply_gives_address_wifi_and_pro()
        {
            ReqMobileDevice device = new ReqMobileDevice();
            Protected.Call(device, "processResponse", "{\"success\":1,\"ip\":\"127.0.0.1\",\"name\":\"Phone\",\"wifi\":0,\"pro\":0,\"pdeviceid\":\"phone-9\",\"compatible\":1}");

            Assert.Equal("127.0.0.1", device.Response.ip);
            Assert.Equal(0, device.Response.wifi);
            Assert.Equal(0, device.Response.pro);
            Assert.Equal(1, device.Response.compatible);
            Assert.Equal("phone-9", device.Response.pdeviceid);
        }

        [Fact]
        public void Every_fail_code_becomes_its_message_and_an_unknown_one_the_first()
        {
            // beResponseStrings is a private static field on Request whose index is the fail code,
            // so each code from 0 to its length minus one is checked against the resource of the
            // same name.
            string[] names = (string[])typeof(Request).GetField("beResponseStrings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            for (int code = 0; code < names.Length; code++)
            {
                Response known = new Response { beFailCode = code };
                // translateMessage is looked up on Request, where it is declared, rather than on
                // the ReqLogin type.
                Protected.Call(typeof(Request), new ReqLogin(), "translateMessage", known);

                // The code's name is the assert message, so a failure names the code whose text is
                // missing.
                Assert.False(string.IsNullOrEmpty(known.localmessage), names[code]);
                Assert.Equal(Synetra.Resources.BEFailCodeStrings.ResourceManager.GetString(names[code]), known.localmessage);
            }
            // 99 is used as a code with no entry, and it must get the Unknown text.
            Response unknown = new Response { beFailCode = 99 };
            Protected.Call(typeof(Request), new ReqLogin(), "translateMessage", unknown);
            Assert.Equal(Synetra.Resources.BEFailCodeStrings.ResourceManager.GetString("Unknown"), unknown.localmessage);
        }

        [Fact]
        public void Requests_missing_a_required_field_are_not_sent()
        {
            ReqLogin login = new ReqLogin { devicetype = "0", version = "1.2" };
            ReqPushNotification push = new ReqPushNotification { action = "Dial" };

            // BeginSend returns false instead of throwing, and leaves the reason in
            // ThreadException: a login without localip, then a push without message.
            Assert.False(login.BeginSend());
            Assert.Equal("No IP Set", login.ThreadException.Message);
            Assert.False(push.BeginSend());
            Assert.Equal("No Message Set", push.ThreadException.Message);
        }
    }
}
