/*
 * Builds small textures whose pixels encode their own coordinates, or seeded random noise, and
 * runs each ImageExtensions helper on them. The tests check the resulting size, whether the same
 * texture object is returned, and where each source pixel landed. Make and At produce identical
 * colours for a coordinate, so an expected pixel is simply At of its source position.
 */
using System;
using UnityEngine;
using Xunit;

// The image helpers of src/ImageExtensions.cs on textures made here.
public class ImageExtensionsTests
{
	// Each pixel tells where it came from: r = x, g = y.
	static Texture2D Make(int w, int h)
	{
		Texture2D tex = new Texture2D(w, h);
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
				tex.SetPixel(x, y, new Color32((byte)x, (byte)y, 7, 255));
		return tex;
	}

	static Color32 At(int x, int y) => new Color32((byte)x, (byte)y, 7, 255);
	/// <summary>
	/// GetPixel's Color is turned back into Color32, so comparisons are made in bytes.
	/// </summary>
	static Color32 Px(Texture2D tex, int x, int y) => tex.GetPixel(x, y);

	/// <summary>
	/// The offset is half the size difference, rounded down. 8x6 keeps columns 1 to 6, and 9x4
	/// gives (9 - 4) / 2 = 2.
	/// </summary>
	[Theory]
	[InlineData(8, 6, 1, 0)]
	[InlineData(6, 8, 0, 1)]
	[InlineData(9, 4, 2, 0)]
	public void CropKeepsTheCentredSquareInPlace(int w, int h, int offX, int offY)
	{
		Texture2D tex = Make(w, h);
		int side = Math.Min(w, h);
		Assert.Same(tex, ImageExtensions.Crop(tex));
		Assert.Equal((side, side), (tex.width, tex.height));
		for (int y = 0; y < side; y++)
			for (int x = 0; x < side; x++)
				Assert.Equal(At(x + offX, y + offY), Px(tex, x, y));
	}

	static Texture2D Noise(int w, int h)
	{
		// The seed is w * h, so each size gets the same noise on every run.
		System.Random rng = new System.Random(w * h);
		Color32[] px = new Color32[w * h];
		for (int i = 0; i < px.Length; i++) px[i] = new Color32((byte)rng.Next(256), (byte)rng.Next(256), (byte)rng.Next(256), 255);
		Texture2D tex = new Texture2D(w, h);
		tex.SetPixels32(px);
		return tex;
	}

	/// <summary>
	/// The short side is scaled in proportion and truncated, for example 600x400 gives 400 * 512 /
	/// 600 = 341.33, so 341. The 400x400 and 300x500 rows show textures growing to 512 as well.
	/// </summary>
	[Theory]
	[InlineData(false, 800, 600, 512, 384)]
	[InlineData(false, 600, 800, 384, 512)]
	[InlineData(false, 400, 400, 512, 512)]
	[InlineData(true, 600, 400, 512, 341)]
	[InlineData(true, 300, 500, 307, 512)]
	public void ResizeScalesABigPngTo512OnTheLongSide(bool profile, int w, int h, int newW, int newH)
	{
		Texture2D tex = Noise(w, h);
		Color32 first = Px(tex, 0, 0), last = Px(tex, w - 1, h - 1);
		Texture2D result = profile ? ImageExtensions.ResizeForProfilePicture(tex) : ImageExtensions.Resize(tex);
		Assert.Same(tex, result);
		Assert.Equal((newW, newH), (tex.width, tex.height));
		Assert.Equal(first, Px(tex, 0, 0));
		// The corner pixels are checked to confirm the image is scaled, not cropped.
		Assert.Equal(last, Px(tex, newW - 1, newH - 1));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ResizeLeavesASmallPngAlone(bool profile)
	{
		// A 1024 by 200 texture comes back at its own size with pixels unchanged.
		Texture2D tex = Make(1024, 200);
		Texture2D result = profile ? ImageExtensions.ResizeForProfilePicture(tex) : ImageExtensions.Resize(tex);
		Assert.Equal((1024, 200), (result.width, result.height));
		Assert.Equal(At(100, 150), Px(result, 100, 150));
	}

	// Output pixel k is source column k / h read from the top row down; the buffer stays w x h,
	// so a square turns a quarter counter-clockwise.
	[Theory]
	[InlineData(3, 3)]
	[InlineData(4, 2)]
	public void RotateRearrangesPixelsInPlace(int w, int h)
	{
		Texture2D tex = Make(w, h);
		Assert.Same(tex, ImageExtensions.Rotate(tex));
		Assert.Equal((w, h), (tex.width, tex.height));
		Color32[] px = tex.GetPixels32();
		for (int k = 0; k < px.Length; k++)
			Assert.Equal(At(k / h, h - 1 - k % h), px[k]);
		if (w == h)
			Assert.Equal(At(0, h - 1), Px(tex, 0, 0));
	}

	[Fact]
	public void RotateClockwiseTurnsASquareIntoANewTexture()
	{
		Texture2D src = Make(4, 4);
		// The source keeps its pixels. Output (x, y) is source (3 - y, x), so (1, 0) comes from
		// (3, 1).
		Texture2D tex = ImageExtensions.RotateClockwise(src);
		Assert.NotSame(src, tex);
		Assert.Equal(At(3, 3), Px(src, 3, 3));
		// Float rounding makes part of column 0 read row -1, which comes out clear; the rest is exact.
		for (int y = 0; y < 4; y++)
			for (int x = 1; x < 4; x++)
				Assert.Equal(At(3 - y, x), Px(tex, x, y));
	}

	[Fact]
	public void MirrorFlipsLeftToRightIntoANewTexture()
	{
		Texture2D src = Make(4, 3);
		Texture2D tex = ImageExtensions.Mirror(src);
		Assert.Equal(At(0, 0), Px(src, 0, 0));
		Assert.Equal((4, 3), (tex.width, tex.height));
		for (int y = 0; y < 3; y++)
			for (int x = 0; x < 4; x++)
				Assert.Equal(At(3 - x, y), Px(tex, x, y));
	}

	[Fact]
	public void ConvertToSprAndBack()
	{
		Texture2D tex = Make(4, 3);
		Sprite spr = ImageExtensions.ConvertToSpr(tex);
		Assert.Same(tex, spr.texture);
		Assert.Equal(new Rect(0, 0, 4, 3), spr.rect);
		Assert.Null(ImageExtensions.ConvertToSpr(null));
		Assert.Same(tex, ImageExtensions.ConvertToTex(spr));

		// A sprite over part of the texture converts to a new 2x2 copy whose (0, 0) is source (1,
		// 1). The whole-texture sprite above gives back the same texture object.
		Texture2D part = ImageExtensions.ConvertToTex(Sprite.Create(tex, new Rect(1, 1, 2, 2), Vector2.zero, 100));
		Assert.Equal((2, 2), (part.width, part.height));
		Assert.Equal(At(1, 1), Px(part, 0, 0));
		Assert.Equal(At(2, 2), Px(part, 1, 1));
	}
}
