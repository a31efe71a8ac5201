using System;
using System.IO;
using System.Linq;
using OpenCvSharp;
using Quamenia.Barcode.Camera;

namespace BarcodeReaderExample.Utils
{
    /// <summary>
    /// Asks the user at the console which camera and resolution to use.
    /// </summary>
    public static class InteractiveCamera
    {
        static readonly Size[] Resolutions = { new Size(640, 480), new Size(1280, 720), new Size(1920, 1080) };

        /// <summary>
        /// Lists the /dev/video* cameras, then the resolutions, and returns the ones the user picks.
        /// </summary>
        public static CameraDetails PromptUserForCamera()
        {
            var cameras = Directory.GetFiles("/dev", "video*").OrderBy(path => path, StringComparer.Ordinal).ToArray();
            if (cameras.Length == 0)
            {
                throw new InvalidOperationException("No camera was found (no /dev/video* device).");
            }

            string camera = cameras[Choose("camera", cameras)];
            Size resolution = Resolutions[Choose("resolution", Resolutions.Select(r => $"{r.Width}x{r.Height}").ToArray())];
            return new CameraDetails { CameraId = camera, Resolution = resolution };
        }

        /// <summary>
        /// Lists the options numbered from 0 and asks until one of their numbers is entered.
        /// </summary>
        static int Choose(string what, string[] options)
        {
            for (int i = 0; i < options.Length; i++)
            {
                Console.WriteLine($"{i}: {options[i]}");
            }

            while (true)
            {
                Console.Write($"Choose a {what} (0-{options.Length - 1}): ");
                string line = Console.ReadLine() ?? throw new InvalidOperationException("The input ended before a choice was made.");
                if (int.TryParse(line, out int choice) && choice >= 0 && choice < options.Length)
                {
                    return choice;
                }

                Console.WriteLine($"'{line}' is not one of the listed numbers.");
            }
        }
    }
}
