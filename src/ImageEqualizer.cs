/*
 * Adjusts an image file's brightness, contrast, gamma, saturation and hue, and returns a rotated
 * copy. Each adjustment value treats 10 as neutral and is scaled by dividing by 10 or through an
 * exponential. The work is done by redrawing one bitmap onto itself through a shared
 * ImageAttributes, whose gamma and colour matrix are reset between passes so that no effect is
 * applied twice.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Photocartoon
{
    class ImageEqualizer
    {
        /// <summary>
        /// FileName is only read. Rotation is honoured only for 90, 180 or 270, and the caller owns
        /// the returned Bitmap.
        /// </summary>
        public static Image Apply(String FileName, int Brightness, int Contrast, int Saturation, int Gamma, int Hue, int Rotation)
        {
            // Program.DataFolder is joined directly to "tmp", so it must end with a path
            // separator. The file name is the current UTC file time.
            String Tmp = String.Format("{0}tmp\\{1}.jpg", Program.DataFolder, DateTime.Now.ToFileTimeUtc());
            Bitmap bmp = new Bitmap(FileName);
            // Saving a JPEG copy and reopening it lets the next line release the lock that the
            // Bitmap constructor holds on FileName. From then on, bmp keeps Tmp open until it is
            // disposed.
            bmp.Save(Tmp, System.Drawing.Imaging.ImageFormat.Jpeg);
            bmp.Dispose();
            bmp = new Bitmap(Tmp);
            // Brightness 15 gives br 1.5 and a delta of 0.5. The matrix's last row adds this delta
            // to each channel on the 0-to-1 scale. Contrast 5 gives co 0.5, which halves every
            // channel.
            float br = Brightness / 10f;
            float co = Contrast / 10f;
            // Gamma 10 gives gr 1, which leaves the image unchanged. Gamma 15 gives e, about 2.72.
            float gr = (float)Math.Exp(0.2 * (Gamma - 10));
            float delta = br - 1f; 
            float[][] colorMatrixElements = { 
                   new float[] {co, 0, 0, 0, 0},  
                   new float[] {0, co, 0, 0, 0},
                   new float[] {0, 0, co, 0, 0},  
                   new float[] {0, 0, 0, 1, 0},  
                   new float[] {delta, delta, delta, 0, 1}};

            ImageAttributes imgAtt = new ImageAttributes();
            imgAtt.ClearColorMatrix();
            imgAtt.SetColorMatrix(new ColorMatrix(colorMatrixElements),
                ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            imgAtt.SetGamma(gr, ColorAdjustType.Bitmap);
            Graphics g = Graphics.FromImage(bmp);
            g.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, imgAtt);
            // Gamma is cleared so that the saturation and hue passes, which reuse imgAtt, do not
            // apply it again.
            imgAtt.ClearGamma(ColorAdjustType.Bitmap);

            //saturation
            if (Saturation != 10)
            {
                // Saturation 0 maps to sat 0 (grey); Saturation 10 would give 1, the identity matrix,
                // and Saturation 20 gives 2.
                float sat = Saturation / 10f;
                // The three weights sum to 1, so each column of the matrix below sums to sat + (1
                // - sat) = 1. Greys therefore keep their value at any saturation.
                float a = (1 - sat) * 0.3086f;
                float b = (1 - sat) * 0.6094f;
                float c = (1 - sat) * 0.0820f;
                float[][] satMatrixElements = { 
                    new float[] { a + sat,  a,       a,       0.0f, 0.0f },
                    new float[] { b ,       b + sat, b,       0.0f, 0.0f },  
                    new float[] { c ,       c,       c + sat, 0.0f, 0.0f },  
                    new float[] { 0.0f,     0.0f,     0.0f,   1.0f, 0.0f },  
                    new float[] { 0.0f,     0.0f,     0.0f,   0.0f, 1.0f }};
                imgAtt.ClearColorMatrix();
                imgAtt.SetColorMatrix(new ColorMatrix(satMatrixElements), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                g.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, imgAtt);
            }
            //hue
            if (Hue != 10)
            {
                // Hue 10 is skipped above; other values map to a fraction of a turn from it, so Hue 15
                // gives 0.25, which falls in the first third, and Hue 0 and 20 give half a turn.
                float hue = (Hue + 10) % 20 / 20f;
                float[][] hueMatrixElements = new float[5][];
                // Each branch blends two channel permutations over a quarter turn. At hue 0 this
                // matrix is the identity. At one third, cos is 0 and sin is 1, so red feeds blue,
                // green feeds red and blue feeds green. The second branch starts from that same
                // matrix, so the result stays continuous from one branch to the next.
                if (hue <= 0.33333334f)
                {
                    double angle = hue / 0.33333334f * (Math.PI / 2);
                    float cos = (float)Math.Cos(angle);
                    float sin = (float)Math.Sin(angle);
                    hueMatrixElements[0] = new float[] { cos, 0.0f, sin, 0.0f, 0.0f };
                    hueMatrixElements[1] = new float[] { sin, cos, 0.0f, 0.0f, 0.0f };
                    hueMatrixElements[2] = new float[] { 0.0f, sin, cos, 0.0f, 0.0f };
                    hueMatrixElements[3] = new float[] { 0.0f, 0.0f, 0.0f, 1.0f, 0.0f };
                    hueMatrixElements[4] = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 1.0f };
                }
                else if (hue <= 0.6666667f)
                {
                    double angle = (hue - 0.33333334f) / 0.33333334f * (Math.PI / 2);
                    float cos = (float)Math.Cos(angle);
                    float sin = (float)Math.Sin(angle);
                    hueMatrixElements[0] = new float[] { 0.0f, sin, cos, 0.0f, 0.0f };
                    hueMatrixElements[1] = new float[] { cos, 0.0f, sin, 0.0f, 0.0f };
                    hueMatrixElements[2] = new float[] { sin, cos, 0.0f, 0.0f, 0.0f };
                    hueMatrixElements[3] = new float[] { 0.0f, 0.0f, 0.0f, 1.0f, 0.0f };
                    hueMatrixElements[4] = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 1.0f };
                }
                else
                {
                    // Hue 5 gives 0.75 and lands here with an angle of π/8. At angle 0 red feeds
                    // green, green feeds blue and blue feeds red, which matches the end of the
                    // second branch.
                    double angle = (hue - 0.6666667f) / 0.33333334f * (Math.PI / 2);
                    float cos = (float)Math.Cos(angle);
                    float sin = (float)Math.Sin(angle);
                    hueMatrixElements[0] = new float[] { sin, cos, 0.0f, 0.0f, 0.0f };
                    hueMatrixElements[1] = new float[] { 0.0f, sin, cos, 0.0f, 0.0f };
                    hueMatrixElements[2] = new float[] { cos, 0.0f, sin, 0.0f, 0.0f };
                    hueMatrixElements[3] = new float[] { 0.0f, 0.0f, 0.0f, 1.0f, 0.0f };
                    hueMatrixElements[4] = new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 1.0f };
                }
                imgAtt.ClearColorMatrix();
                imgAtt.SetColorMatrix(new ColorMatrix(hueMatrixElements), ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                g.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, imgAtt);
            }
            // Going through an HBITMAP produces a fresh Bitmap, so bmp can be disposed before
            // returning.
            Bitmap newBmp = Image.FromHbitmap(bmp.GetHbitmap());
            switch (Rotation)
            {
                case 90: newBmp.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
                case 180: newBmp.RotateFlip(RotateFlipType.Rotate180FlipNone); break; 
                case 270: newBmp.RotateFlip(RotateFlipType.Rotate270FlipNone); break; 
            }
            bmp.Dispose();
            g.Dispose();
            return newBmp;
        }
    }
}
