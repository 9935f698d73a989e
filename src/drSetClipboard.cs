using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Synetra
{
    /// <summary>
    /// Puts text, an image or both on the phone's clipboard. Validation only requires a non-null
    /// clipboard.
    /// </summary>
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
            // Passing false leaves out the byte order mark, so the payload starts with the XML
            // declaration.
            settings.Encoding = new System.Text.UTF8Encoding(false);

            MemoryStream eStream = new MemoryStream();
            System.Xml.XmlWriter e = System.Xml.XmlWriter.Create(eStream, settings);

            e.WriteStartDocument();
            e.WriteStartElement("MDMessage");
            e.WriteStartAttribute("MessageType");
            e.WriteString("ReqSetClipboard");
            e.WriteEndAttribute();
            e.WriteStartAttribute("ID");
            e.WriteString("1234");
            e.WriteEndAttribute();

            // Image and String are written independently. A clipboard holding neither yields an
            // MDMessage with only its attributes.
            if (clipboard.Image != null)
            {
                MemoryStream ms = new MemoryStream();
                var encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(clipboard.Image));
                encoder.Save(ms);

                e.WriteStartElement("Image");
                e.WriteBase64(ms.ToArray(), 0, (int)ms.Length);
                e.WriteEndElement();

            }

            if (clipboard.String != null)
            {
                e.WriteStartElement("String");
                e.WriteString(clipboard.String);
                e.WriteEndElement();
            }

            e.WriteEndElement();
            e.WriteEndDocument();
            // Without Flush, buffered output may not reach eStream. The stream comes back
            // positioned at its end.
            e.Flush();

            return eStream;
        }

    }
}
