/*
 * Returns a copy scaled about its centre and cropped to the original size, with black showing
 * wherever the scaled image does not cover.
 */
using System;
using System.Drawing;

namespace Photocartoon
{
    class ImageZoom
    {
        public static Image Zoom(Image img, int Zoom)
        {
            // Zoom 3 gives a factor of 2, so a 100-wide image is drawn 200 wide at x = -50. Zoom 0
            // gives a factor of 0.5.
            int NewW = (int)Math.Round(img.Width*(1f+(Zoom-1)/2f));
            int NewH = (int)Math.Round(img.Height * (1f+(Zoom-1)/2f));
            Image newImg = (Image)(img.Clone());
            Graphics g = Graphics.FromImage(newImg);
            g.FillRectangle(Brushes.Black, 0, 0, img.Width, img.Height);
            g.DrawImage(img, new Rectangle((img.Width - NewW) / 2, (img.Height - NewH) / 2, NewW, NewH ),
             new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            g.Dispose();
            return newImg;
        }
    }
}
