/*
 * Checks each image operation against a two-colour 200x100 picture whose halves make rotation,
 * zoom and colour changes visible at known pixels. Operations that take a path get a fresh PNG in
 * the temp folder from SavePicture, while rotate and zoom take the in-memory bitmap directly.
 * Equalizer colours are compared within a tolerance and geometric results exactly. The last test
 * launches the built program as a separate process to check command dispatch and the exit code.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace Photocartoon.Tests
{
    public class ImageTests
    {
        // A 200x100 picture: left half (200,50,50), right half (50,50,200).
        static Bitmap MakePicture()
        {
            // Both halves are filled, so no pixel keeps the new bitmap's default colour.
            Bitmap Bmp = new Bitmap(200, 100);
            using (Graphics G = Graphics.FromImage(Bmp))
            {
                G.FillRectangle(new SolidBrush(Color.FromArgb(200, 50, 50)), 0, 0, 100, 100);
                G.FillRectangle(new SolidBrush(Color.FromArgb(50, 50, 200)), 100, 0, 100, 100);
            }
            return Bmp;
        }

        static String SavePicture()
        {
            // A GUID name keeps tests from sharing or overwriting one another's files.
            String FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (Bitmap Bmp = MakePicture())
            {
                Bmp.Save(FileName);
            }
            return FileName;
        }

        static void AssertNear(Color Expected, Color Actual)
        {
            // Each channel may differ by up to 6, and alpha is not compared.
            Assert.True(Math.Abs(Expected.R - Actual.R) <= 6 && Math.Abs(Expected.G - Actual.G) <= 6 && Math.Abs(Expected.B - Actual.B) <= 6,
                String.Format("expected {0}, got {1}", Expected, Actual));
        }

        [Fact]
        public void EqualizeBrightensAndRotates()
        {
            using (Bitmap Result = (Bitmap)ImageEqualizer.Apply(SavePicture(), 15, 10, 10, 10, 10, 90))
            {
                // Rotation 90 swaps width and height. Brightness 15 adds half of full scale: 50 +
                // 127.5 = 177.5 rounds to 178, while 200 + 127.5 is held at 255.
                Assert.Equal(new Size(100, 200), Result.Size);
                // The red half is now on top, 0.5 brighter in every channel.
                AssertNear(Color.FromArgb(255, 178, 178), Result.GetPixel(50, 20));
                AssertNear(Color.FromArgb(178, 178, 255), Result.GetPixel(50, 180));
            }
        }

        [Fact]
        public void EqualizeAtNeutralKeepsPixelsAndUnknownRotation()
        {
            // Ten for every adjustment leaves the colours as they were, and 45, not a right angle,
            // leaves the size unchanged.
            using (Bitmap Result = (Bitmap)ImageEqualizer.Apply(SavePicture(), 10, 10, 10, 10, 10, 45))
            {
                Assert.Equal(new Size(200, 100), Result.Size);
                AssertNear(Color.FromArgb(200, 50, 50), Result.GetPixel(20, 50));
                AssertNear(Color.FromArgb(50, 50, 200), Result.GetPixel(180, 50));
            }
        }

        [Fact]
        public void EqualizeAppliesGammaOnceAndSaturationFromTen()
        {
            // Gamma 15 alone gives (132,3,3); Saturation 9 takes a tenth of its colour away.
            using (Bitmap Result = (Bitmap)ImageEqualizer.Apply(SavePicture(), 10, 10, 9, 15, 10, 0))
            {
                AssertNear(Color.FromArgb(123, 6, 6), Result.GetPixel(20, 50));
            }
        }

        [Fact]
        public void EqualizeTurnsHueALittleFromTen()
        {
            using (Bitmap Result = (Bitmap)ImageEqualizer.Apply(SavePicture(), 10, 10, 10, 10, 11, 0))
            {
                // Only the hue differs from neutral here, yet all three channels move, blue the
                // most.
                AssertNear(Color.FromArgb(206, 60, 96), Result.GetPixel(20, 50));
            }
        }

        [Fact]
        public void ResizeShrinksInPlaceKeepingProportions()
        {
            String FileName = SavePicture();
            // The picture is 200 wide, so a limit of 100 halves both sides to 100x50 and
            // overwrites the same file.
            ImageResize.Apply(100, FileName);
            using (Bitmap Result = new Bitmap(FileName))
            {
                Assert.Equal(new Size(100, 50), Result.Size);
                Assert.Equal(Color.FromArgb(200, 50, 50), Result.GetPixel(20, 25));
            }
        }

        [Fact]
        public void ResizeLeavesNarrowImageUntouched()
        {
            String FileName = SavePicture();
            byte[] Before = File.ReadAllBytes(FileName);
            ImageResize.Apply(200, FileName);
            // Equal bytes show the file was not rewritten when its width already fits the limit.
            Assert.Equal(Before, File.ReadAllBytes(FileName));
        }

        [Fact]
        public void RotateTurnsByRightAnglesOnly()
        {
            Image Turned = ImageRotation.Apply(MakePicture(), 270);
            Assert.Equal(new Size(100, 200), Turned.Size);
            // Turned anticlockwise, the blue half is on top.
            Assert.Equal(Color.FromArgb(50, 50, 200), ((Bitmap)Turned).GetPixel(50, 20));
            // A 45-degree request returns the picture at its original size.
            Assert.Equal(new Size(200, 100), ImageRotation.Apply(MakePicture(), 45).Size);
        }

        [Fact]
        public void ZoomEnlargesAboutTheCentre()
        {
            using (Bitmap Result = (Bitmap)ImageZoom.Zoom(MakePicture(), 5))
            {
                // Zoom 5 triples the picture, so the edges show what lay near the centre.
                Assert.Equal(new Size(200, 100), Result.Size);
                Assert.Equal(Color.FromArgb(200, 50, 50), Result.GetPixel(2, 50));
                Assert.Equal(Color.FromArgb(50, 50, 200), Result.GetPixel(197, 50));
            }
            // Zoom 1 leaves even the corner pixels unchanged.
            using (Bitmap Same = (Bitmap)ImageZoom.Zoom(MakePicture(), 1))
            {
                Assert.Equal(Color.FromArgb(200, 50, 50), Same.GetPixel(0, 0));
                Assert.Equal(Color.FromArgb(50, 50, 200), Same.GetPixel(199, 99));
            }
        }

        static Process Run(String Arguments)
        {
            // The assembly path is quoted so that spaces in it stay one argument, and mono runs
            // the program as its own process.
            ProcessStartInfo Start = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" " + Arguments);
            Start.UseShellExecute = false;
            Start.RedirectStandardError = true;
            Process Run = Process.Start(Start);
            // Waiting first means ExitCode can be read as soon as this returns.
            Run.WaitForExit();
            return Run;
        }

        [Fact]
        public void ProgramRunsACommandAndRefusesAWrongOne()
        {
            String FileName = SavePicture();
            Assert.Equal(0, Run("resize \"" + FileName + "\" 100").ExitCode);
            using (Bitmap Result = new Bitmap(FileName))
            {
                Assert.Equal(100, Result.Width);
            }
            // Without the width there are 2 arguments, not 3, so Main prints the usage line and
            // exits with 1.
            Process Wrong = Run("resize \"" + FileName + "\"");
            Assert.Equal(1, Wrong.ExitCode);
            Assert.Contains("equalize IN OUT", Wrong.StandardError.ReadToEnd());
        }
    }
}
