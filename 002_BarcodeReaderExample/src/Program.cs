using System.Drawing;

namespace BarcodeReaderExample
{
    partial class Program
    {
        /// <summary>
        /// Entry point: prompts for a camera, starts capture, and keeps the process alive until
        /// Enter so frame events keep arriving on the capture side.
        /// </summary>
        static void Main(string[] args)
        {
            // Prompt the user to select a camera and resolution.
            Quamenia.Barcode.Camera.CameraDetails cameraDetails = Utils.InteractiveCamera.PromptUserForCamera();

            // Turn the options into a Size object.
            Size size = new Size(cameraDetails.Resolution.Width, cameraDetails.Resolution.Height);

            // Create the CameraView, which encapsulates the camera functions.
            CameraView cameraView = new CameraView(cameraDetails.CameraId, size);

            // Assign callback to the CameraView's new frame event.
            cameraView.OnFrameReceived += CameraView_OnFrameReceived;

            // Tell the view to start "watching" the camera.
            cameraView.StartCapture();

            // Wait for the Enter key to be pressed.
            System.Console.WriteLine("When ready to close, press Enter!");
            // Blocks the main thread; without this wait Main would return immediately and capture
            // would stop before any frame is handled.
            System.Console.ReadLine();

            // Close camera capture.
            cameraView.StopCapture();

            // And be good citizens and clean up the OpenCV resources.
            cameraView.Dispose();
        }
    }
}
