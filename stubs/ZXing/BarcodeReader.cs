// Stand-in for ZXing.Net's Unity binding BarcodeReader (Color32[] frames); the rest of ZXing is the real package.
using System;
using UnityEngine;

namespace ZXing
{
    public class BarcodeReader : BarcodeReader<Color32[]>
    {
        // The generic factory gets no size, so a frame is taken as square.
        public BarcodeReader() : base(pixels =>
        {
            int side = (int)Math.Sqrt(pixels.Length);
            byte[] rgb = new byte[side * side * 3];
            for (int i = 0; i < side * side; i++) { rgb[i * 3] = pixels[i].r; rgb[i * 3 + 1] = pixels[i].g; rgb[i * 3 + 2] = pixels[i].b; }
            return new RGBLuminanceSource(rgb, side, side, RGBLuminanceSource.BitmapFormat.RGB24);
        })
        {
        }
    }
}
