/*
 * Sends a clipboard item to the device. ValidateProperties requires a ClipItem. GetXML writes a
 * ReqSetClipboard MDMessage holding an Image element with JPEG bytes in Base64 when the item has
 * an image, then a String element when it has text.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Synetra
{
    public class drSetClipboard : DeviceRequest
    {
        public ClipItem clipboard;
        public drSetClipboard(MobileDevice parentDevice)
            : base(parentDevice)
        {
        }

        protected override void ValidateProperties()
        {
            if (clipboard == null)
            {
                throw new Exception("No Clipboard Set");
            }
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtSetClipboard; }
        }

        protected override PushNotification GetPushNotification()
        {
            return (new PushNotification(Synetra.Properties.Resources.PCToClipboard, Synetra.Properties.Resources.Set));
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
            writer.WriteString("ReqSetClipboard");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234");
            writer.WriteEndAttribute();

            // The image is encoded to JPEG in memory first, because WriteBase64 needs the finished
            // byte array.
            if (clipboard.Image != null)
            {
                MemoryStream ms = new MemoryStream();
                var encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(clipboard.Image));
                encoder.Save(ms);

                writer.WriteStartElement("Image");
                // ms.ToArray() returns exactly ms.Length bytes, so the whole JPEG is written as
                // one Base64 text run.
                writer.WriteBase64(ms.ToArray(), 0, (int)ms.Length);
                writer.WriteEndElement();

            }

            // Both parts are optional; an item with neither yields an MDMessage with no children,
            // and one with both has Image before String.
            if (clipboard.String != null)
            {
                writer.WriteStartElement("String");
                writer.WriteString(clipboard.String);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();

            return eStream;
        }

    }
}
