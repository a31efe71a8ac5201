using System;
using System.Threading;
using OpenCvSharp;

namespace BarcodeReaderExample
{
    /// <summary>
    /// Reads frames from a camera on a background thread, hands each to OnFrameReceived and shows
    /// it in a window.
    /// </summary>
    public class CameraView : IDisposable
    {
        const string WindowName = "BarcodeReaderExample";

        readonly VideoCapture capture;
        readonly Mat frame = new Mat();
        Thread captureThread;
        volatile bool capturing;

        /// <summary>
        /// Raised on the capture thread with each frame, before it is shown.
        /// </summary>
        public event Action<Mat> OnFrameReceived;

        /// <summary>
        /// Opens the camera at its device path and asks it for the given frame size.
        /// </summary>
        public CameraView(string cameraId, System.Drawing.Size size)
        {
            capture = new VideoCapture(cameraId);
            capture.Set(VideoCaptureProperties.FrameWidth, size.Width);
            capture.Set(VideoCaptureProperties.FrameHeight, size.Height);
        }

        /// <summary>
        /// Starts reading frames on a background thread.
        /// </summary>
        public void StartCapture()
        {
            capturing = true;
            captureThread = new Thread(CaptureLoop) { IsBackground = true };
            captureThread.Start();
        }

        /// <summary>
        /// Ends the capture loop and waits for its thread.
        /// </summary>
        public void StopCapture()
        {
            capturing = false;
            captureThread?.Join();
        }

        void CaptureLoop()
        {
            while (capturing)
            {
                if (!capture.Read(frame) || frame.Empty())
                {
                    continue;
                }

                OnFrameReceived?.Invoke(frame);
                Cv2.ImShow(WindowName, frame);
                Cv2.WaitKey(1);
            }
        }

        /// <summary>
        /// Closes the window and releases the frame and the camera.
        /// </summary>
        public void Dispose()
        {
            Cv2.DestroyAllWindows();
            frame.Dispose();
            capture.Dispose();
        }
    }
}
