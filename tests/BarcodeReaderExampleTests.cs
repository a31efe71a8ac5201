/*
 * The tests run their code through WithConsole, which swaps the process-wide console streams to
 * feed input and capture output; the camera and prompt tests need a real device at /dev/video0,
 * and the camera test also needs that device's view to hold the expected barcodes.
 */
using System;
using System.IO;
using System.Threading;
using BarcodeReaderExample.Utils;
using OpenCvSharp;
using Xunit;

namespace BarcodeReaderExample.Tests
{
    /// <summary>
    /// The tests that use the console are in this one class, so that they don't run at once.
    /// </summary>
    public class BarcodeReaderExampleTests
    {
        /// <summary>
        /// Runs the action with the given console input and returns what it printed.
        /// </summary>
        static string WithConsole(string input, Action action)
        {
            var output = new StringWriter();
            // Saved so the finally block restores them even when the action throws an assertion.
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }

            return output.ToString();
        }

        [Fact]
        public void GetExpandedCorners_ComputesTheFourthPointFromThreeOrReplacesItAndPushesEachSideOutByTheMargin()
        {
            var raw = new[] { new QrOverlay.Pt(0, 100), new QrOverlay.Pt(0, 0), new QrOverlay.Pt(100, 0), new QrOverlay.Pt(130, 120) };

            // Run once with only three points and once with a fourth point off the square; both
            // must give the same corners, so a given fourth point is replaced.
            foreach (QrOverlay.Pt[] points in new[] { raw[..3], raw })
            {
                QrOverlay.Pt[] corners = QrOverlay.GetExpandedCorners(points, 0.1f);

                // A margin of 0.1 of the 100-unit side is 10, so the square 0..100 grows to
                // -10..110 on every side.
                var expected = new[] { (-10f, -10f), (110f, -10f), (110f, 110f), (-10f, 110f) };
                for (int i = 0; i < 4; i++)
                {
                    Assert.Equal(expected[i].Item1, corners[i].X, 0.01f);
                    Assert.Equal(expected[i].Item2, corners[i].Y, 0.01f);
                }
            }
        }

        [Fact]
        public void PromptUserForCamera_RefusesAWrongEntryAndReturnsTheChosenCameraAndResolution()
        {
            Quamenia.Barcode.Camera.CameraDetails details = null;

            // "x" is refused, 0 picks the first camera, 9 is outside the three resolutions and
            // refused, and 1 picks 1280x720.
            string output = WithConsole("x\n0\n9\n1\n", () => details = InteractiveCamera.PromptUserForCamera());

            Assert.Equal("/dev/video0", details.CameraId);
            Assert.Equal(new Size(1280, 720), details.Resolution);
            Assert.Contains("'x' is not one of the listed numbers.", output);
        }

        [Fact]
        public void CameraView_HandsFramesToTheHandler_WhichPrintsTheBarcodesAndOutlinesTheQrCode()
        {
            bool outlined = false;
            using var received = new ManualResetEventSlim();

            string output = WithConsole("", () =>
            {
                var cameraView = new CameraView("/dev/video0", new System.Drawing.Size(640, 480));
                cameraView.OnFrameReceived += Program.CameraView_OnFrameReceived;
                // Subscribed second, so it runs after the handler and sees any outline it drew;
                // any exactly green pixel means one was drawn.
                cameraView.OnFrameReceived += frame =>
                {
                    using Mat green = frame.InRange(Scalar.Green, Scalar.Green);
                    outlined = Cv2.CountNonZero(green) > 0;
                    received.Set();
                };
                cameraView.StartCapture();
                bool gotFrame = received.Wait(TimeSpan.FromSeconds(30));
                // Stopping joins the capture thread before disposal and before WithConsole
                // restores the console, so every print lands in the captured output.
                cameraView.StopCapture();
                cameraView.Dispose();
                Assert.True(gotFrame);
            });

            Assert.Contains("QR_CODE: camera stand-in", output);
            Assert.Contains("CODE_128: CAM-0001", output);
            Assert.True(outlined);
        }

        [Fact]
        public void CameraView_OnFrameReceived_PrintsNothingForAFrameWithoutBarcodes()
        {
            using var blank = new Mat(480, 640, MatType.CV_8UC3, Scalar.White);

            string output = WithConsole("", () => Program.CameraView_OnFrameReceived(blank));

            // A white frame decodes nothing, so the null-result path prints nothing.
            Assert.Equal("", output);
        }
    }
}
