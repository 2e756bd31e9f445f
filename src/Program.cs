/*
 * Runs one image operation chosen by the first argument, and only when the argument count matches
 * that operation exactly. The remaining arguments are passed on in order, with the numeric ones
 * parsed as integers. Anything else prints the usage line and sets exit code 1.
 */
using System;
using System.Drawing;
using System.IO;

namespace Photocartoon
{
    static class Program
    {
        // The folder for working files, ending with the directory separator.
        public static String DataFolder = AppDomain.CurrentDomain.BaseDirectory;

        static void Main(string[] args)
        {
            Directory.CreateDirectory(DataFolder + "tmp");
            // With no arguments, Command is empty and falls through to the usage branch.
            String Command = args.Length > 0 ? args[0] : "";
            if (Command == "equalize" && args.Length == 9)
            {
                // args[1] is read and the result saved to args[2]. A non-numeric value makes
                // int.Parse throw instead of reaching the usage branch.
                ImageEqualizer.Apply(args[1], int.Parse(args[3]), int.Parse(args[4]), int.Parse(args[5]), int.Parse(args[6]), int.Parse(args[7]), int.Parse(args[8])).Save(args[2]);
            }
            else if (Command == "resize" && args.Length == 3)
            {
                // The width is passed before the file name, the reverse of the argument order.
                ImageResize.Apply(int.Parse(args[2]), args[1]);
            }
            else if (Command == "rotate" && args.Length == 4)
            {
                ImageRotation.Apply(Image.FromFile(args[1]), int.Parse(args[3])).Save(args[2]);
            }
            else if (Command == "zoom" && args.Length == 4)
            {
                ImageZoom.Zoom(Image.FromFile(args[1]), int.Parse(args[3])).Save(args[2]);
            }
            else
            {
                Console.Error.WriteLine("usage: Photocartoon equalize IN OUT BRIGHTNESS CONTRAST SATURATION GAMMA HUE ROTATION | resize FILE MAXWIDTH | rotate IN OUT DEGREES | zoom IN OUT ZOOM");
                Environment.ExitCode = 1;
            }
        }
    }
}
