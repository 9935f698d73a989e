using System.Windows.Media.Imaging;

namespace Synetra
{
    /// <summary>
    /// One clipboard entry for the phone: an image, a text, or both.
    /// </summary>
    public class ClipItem
    {
        public BitmapSource Image;
        public string String;
    }
}
