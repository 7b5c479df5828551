using System.Drawing;
using System.Drawing.Drawing2D;

namespace welvitec.Core.Common
{
    public static class Graphics
    {
        /// <summary>
        /// Gets a new bitmap of exactly width x height with the image drawn scaled into it.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            Bitmap result = new Bitmap(width, height);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }
    }
}
