/*
 * Rotates the given image in place by 90, 180 or 270 degrees and returns that same instance. Any
 * other Rotation value leaves it unchanged.
 */
using System.Drawing;

namespace Photocartoon
{
   public static class ImageRotation
    {
       public static Image Apply(Image img, int Rotation)
       {
           
           switch (Rotation)
           {
               case 90: img.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
               case 180: img.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
               case 270: img.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
           }
           return img;
       }
    }
}
