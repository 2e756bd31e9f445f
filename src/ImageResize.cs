using System;
using System.Drawing;

namespace Photocartoon
{
    class ImageResize
    {
        public static void Apply(int MaxWidth, String FileName)
        {
            Bitmap bmp = new Bitmap(FileName);
            // Images already at or below MaxWidth are left on disk untouched.
            if (bmp.Width > MaxWidth)
            {
                // The height keeps the aspect ratio. Example: 4000×3000 with MaxWidth 1000 becomes
                // 1000×750.
                int newH = (int)Math.Round(((float)MaxWidth / bmp.Width) * bmp.Height);
                Bitmap newBmp = new Bitmap(MaxWidth, newH);
                Graphics g = Graphics.FromImage(newBmp);
                g.DrawImage(bmp, new Rectangle(0, 0, MaxWidth, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                // The source must be disposed before saving, because it still holds a lock on
                // FileName; its format is kept for the new file.
                System.Drawing.Imaging.ImageFormat Format = bmp.RawFormat;
                bmp.Dispose(); bmp = null;
                newBmp.Save(FileName, Format);
                g.Dispose(); newBmp.Dispose();
                GC.Collect();
            }
            else
            {
                bmp.Dispose();
            }

        }
    }
}
