using System.Drawing;
using System.Windows.Forms;

namespace JockerSoft.Utils
{
    /// <summary>
    /// Turns an Image into the OLE picture the host's SetIcons takes. AxHost gives access to the
    /// conversion; the class itself is never created.
    /// </summary>
    public class ImageConverter : AxHost
    {
        private ImageConverter() : base("00000000-0000-0000-0000-000000000000")
        {
        }

        public static object ImageToIpicture(Image image)
        {
            return GetIPictureDispFromPicture(image);
        }
    }
}
