// Stand-in for Vuforia's Image: one 8-bit gray camera frame, top row first.
namespace Vuforia
{
    public class Image
    {
        public enum PIXEL_FORMAT { GRAYSCALE }

        public byte[] Pixels { get; }
        public int BufferWidth { get; }
        public int BufferHeight { get; }

        internal Image(byte[] pixels, int width, int height) { Pixels = pixels; BufferWidth = width; BufferHeight = height; }
    }
}
