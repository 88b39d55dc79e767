// Stand-in for Unity's Texture, Texture2D (real RGBA32 pixels, PNG through BigGustave), Sprite, WebCamTexture and WebCamDevice.
using System;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    // Pixel (0,0) is the bottom-left corner; pixel arrays run row by row from the bottom. A new texture is clear (0,0,0,0).
    public class Texture2D : Texture
    {
        Color32[] px;

        public Texture2D(int width, int height) { Resize(width, height); }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            px = new Color32[width * height];
            return true;
        }

        // Coordinates outside the texture repeat (Unity's default wrap mode); SetPixel outside it is ignored.
        public Color GetPixel(int x, int y) => px[Wrap(y, height) * width + Wrap(x, width)];
        static int Wrap(int v, int n) => (v % n + n) % n;

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) px[y * width + x] = color;
        }

        public Color[] GetPixels() => px.Select(c => (Color)c).ToArray();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    block[j * blockWidth + i] = px[(y + j) * width + x + i];
            return block;
        }

        public void SetPixels(Color[] colors) => SetPixels32(colors.Select(c => (Color32)c).ToArray());

        public Color32[] GetPixels32() => (Color32[])px.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != px.Length) throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
            colors.CopyTo(px, 0);
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            PngBuilder png = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = px[y * width + x];
                    png.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
                }
            return png.Save();
        }

        // Replaces size and pixels with the decoded PNG; false (texture unchanged) when the bytes are not a PNG.
        public bool LoadImage(byte[] data)
        {
            Png png;
            try { png = Png.Open(data); } catch (Exception) { return false; }
            Resize(png.Width, png.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, height - 1 - y);
                    px[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture, rect = rect };
    }

    public struct WebCamDevice
    {
        public string name;
    }

    // This machine has no camera: devices is empty and a WebCamTexture only keeps its requested size.
    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new WebCamDevice[0];
        public bool isPlaying { get; private set; }
        public int videoRotationAngle => 0;
        public bool videoVerticallyMirrored => false;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { width = requestedWidth; height = requestedHeight; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
