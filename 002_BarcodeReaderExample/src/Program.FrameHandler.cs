/*
 * Converts each camera frame to greyscale, decodes every barcode in it with one shared ZXing
 * reader, prints each barcode's format and text, and draws a green outline around each QR code
 * directly on the frame passed in, so a caller displaying that frame afterwards shows it.
 */
using System;
using System.Linq;
using OpenCvSharp;
using ZXing;

namespace BarcodeReaderExample
{
    partial class Program
    {
        static readonly BarcodeReaderGeneric BarcodeReader = new BarcodeReaderGeneric();

        /// <summary>
        /// Reads every barcode in the frame, prints each, and outlines the QR codes on the frame.
        /// </summary>
        internal static void CameraView_OnFrameReceived(Mat frame)
        {
            using Mat grey = frame.CvtColor(ColorConversionCodes.BGR2GRAY);
            // The grey image has one byte per pixel, which is what the Gray8 source expects.
            grey.GetArray(out byte[] pixels);
            var source = new RGBLuminanceSource(pixels, grey.Width, grey.Height, RGBLuminanceSource.BitmapFormat.Gray8);
            Result[] results = BarcodeReader.DecodeMultiple(source);
            if (results == null)
            {
                return;
            }

            foreach (Result result in results)
            {
                Console.WriteLine($"{result.BarcodeFormat}: {result.Text}");
                if (result.BarcodeFormat != BarcodeFormat.QR_CODE)
                {
                    continue;
                }

                var points = result.ResultPoints.Select(p => new QrOverlay.Pt(p.X, p.Y)).ToArray();
                // Rounded to whole pixels, since Polylines takes integer points.
                var corners = QrOverlay.GetExpandedCorners(points)
                    .Select(p => new Point((int)Math.Round(p.X), (int)Math.Round(p.Y)));
                Cv2.Polylines(frame, new[] { corners }, true, Scalar.Green, 2);
            }
        }
    }
}
