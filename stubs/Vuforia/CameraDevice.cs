// Stand-in for Vuforia's CameraDevice: frames come from the PNG named by the setting CAMERA_FRAME.
using System;
using System.IO;
using BigGustave;

namespace Vuforia
{
    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_CONTINUOUSAUTO }

        public static CameraDevice Instance { get; } = new CameraDevice();

        public bool SetFrameFormat(Image.PIXEL_FORMAT format, bool enabled) => true;

        public bool SetFocusMode(FocusMode mode) => true;

        // Read anew each call; no setting or no file: null (no frame yet).
        public Image GetCameraImage(Image.PIXEL_FORMAT format)
        {
            string path = Environment.GetEnvironmentVariable("CAMERA_FRAME");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            Png png = Png.Open(path);
            byte[] gray = new byte[png.Width * png.Height];
            for (int y = 0; y < png.Height; y++)
                for (int x = 0; x < png.Width; x++)
                {
                    Pixel p = png.GetPixel(x, y);
                    gray[y * png.Width + x] = (byte)((p.R * 299 + p.G * 587 + p.B * 114) / 1000);
                }
            return new Image(gray, png.Width, png.Height);
        }
    }
}
