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

                // ZXing gives bottom-left, top-left, top-right (and an alignment point when the code
                // has one); GetExpandedCorners reads four, so a missing fourth is bl + tr - tl.
                var points = result.ResultPoints.Select(p => new QrOverlay.Pt(p.X, p.Y)).ToList();
                if (points.Count == 3)
                {
                    points.Add(new QrOverlay.Pt(points[0].X + points[2].X - points[1].X, points[0].Y + points[2].Y - points[1].Y));
                }

                var corners = QrOverlay.GetExpandedCorners(points.ToArray())
                    .Select(p => new Point((int)Math.Round(p.X), (int)Math.Round(p.Y)));
                Cv2.Polylines(frame, new[] { corners }, true, Scalar.Green, 2);
            }
        }
    }
}
