using OpenCvSharp;

namespace Quamenia.Barcode.Camera
{
    /// <summary>
    /// The camera and resolution that the user picked.
    /// </summary>
    public class CameraDetails
    {
        /// <summary>
        /// The camera's device path, such as /dev/video0.
        /// </summary>
        public string CameraId { get; set; }

        /// <summary>
        /// The frame size to ask the camera for.
        /// </summary>
        public Size Resolution { get; set; }
    }
}
