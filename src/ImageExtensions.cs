/*
 * Static helpers that copy, crop, scale, mirror and rotate Unity Texture2D images and convert
 * between sprites and textures. Crop, both Resize methods and Rotate change the texture passed in
 * and return it. CreateTexture, Mirror, RotateClockwise and ConvertToTex, when it cuts a
 * sub-rectangle, return a new texture instead. Scaling goes through TextureScale.Bilinear with the
 * longer side capped at imgSizeMax, and both Resize methods decide by PNG-encoded byte size, not
 * by dimensions. Crop and ConvertToSpr keep their intermediate values in static fields that each
 * call overwrites.
 */
using UnityEngine;
using System.Linq;

public static class ImageExtensions
{
	static private Sprite sprite;
	static private float x;
	static private float y;
	static Color[] pix;
	
	/// <summary>
	/// Target length in pixels of the longer side when a texture is scaled down.
	/// </summary>
	static private int imgSizeMax = 512;
	
	static private float angle = 90; // rotate 90 degrees
	
	/// <summary>
	/// A pixel-for-pixel copy at the same size, leaving the source unchanged.
	/// </summary>
	public static Texture2D CreateTexture(Texture2D _texture)
	{
		Texture2D tex = new Texture2D(_texture.width,_texture.height);
		tex.SetPixels(_texture.GetPixels());
		tex.Apply();
		return tex;
	}
	public static Texture2D ConvertToTex(Sprite _spr)
	{
		// Only the widths are compared. A sprite narrower than its texture gets its textureRect
		// copied into a new texture; otherwise the sprite's own texture is returned, not a copy.
		if (_spr.rect.width != _spr.texture.width)
		{
			Texture2D tex = new Texture2D((int)_spr.rect.width, (int)_spr.rect.height);
			Color[] newCol = _spr.texture.GetPixels((int)_spr.textureRect.x, (int)_spr.textureRect.y, (int)_spr.textureRect.width, (int)_spr.textureRect.height);
			tex.SetPixels(newCol);
			tex.Apply();
			return tex;
		}else{
			return _spr.texture;
		}
		

	}
		
	public static Sprite ConvertToSpr(this Texture2D _texture)
	{
		sprite = null;
		
		if(_texture != null){
			// The pivot is the bottom-left corner, at 100 pixels per unit.
			sprite = Sprite.Create(_texture, new Rect(0,0,_texture.width, _texture.height), Vector2.zero, 100);
		}
		_texture = null;
		
		return sprite;
	}	
	
	/// <summary>
	/// Cuts the largest centred square. Example: 800x600 gives x = (800-600)/2 = 100, so columns
	/// 100 to 699 become a 600x600 texture.
	/// </summary>
	public static Texture2D Crop(Texture2D _texture)
	{
		x = 0;
		y = 0;
		int width = Mathf.FloorToInt(_texture.width);
		int height = Mathf.FloorToInt(_texture.height);
		
		if(width > height)
		{
			x = (_texture.width - _texture.height)/2;
			
			pix = _texture.GetPixels(Mathf.FloorToInt(x),Mathf.FloorToInt(y),height,height);
			// The texture is resized first, and then the saved square is written back into it.
			_texture.Resize(height,height);
			_texture.SetPixels(pix);
			_texture.Apply();
		}else{
			y = (_texture.height - _texture.width)/2;
			
			pix = _texture.GetPixels(Mathf.FloorToInt(x),Mathf.FloorToInt(y),width,width);
			_texture.Resize(width,width);
			_texture.SetPixels(pix);
			_texture.Apply();
		}
		return _texture;
	}
	
	public static Texture2D Resize(Texture2D _texture)
	{
		// Only images whose PNG encoding exceeds 500000 bytes are scaled. Example: 2048x1024
		// becomes 512x256, and a square becomes 512x512.
		if (_texture.EncodeToPNG().Length>500000)
		{
			float sizeX = _texture.width;
			float sizeY = _texture.height;
			if (sizeX>sizeY)
			{
				int sizeXX =imgSizeMax;
				int sizeYY =  Mathf.FloorToInt(sizeY/sizeX*sizeXX);
            
				TextureScale.Bilinear(_texture,sizeXX,sizeYY);
				
			}
			else if (sizeY>sizeX)
			{
				int sizeYY = imgSizeMax;
				int sizeXX =  Mathf.FloorToInt(sizeX/sizeY*sizeYY);
            
				TextureScale.Bilinear(_texture,sizeXX,sizeYY);
				
			}
			else{
				int sizeYY = imgSizeMax;
				int sizeXX =  Mathf.FloorToInt(sizeX/sizeY*sizeYY);
            
				TextureScale.Bilinear(_texture,sizeXX,sizeYY);
			}
			
		}
		
		return _texture;
	}
	
	public static Texture2D ResizeForProfilePicture(Texture2D _texture)
	{
		// The same as Resize, but with a 250000-byte threshold.
		if (_texture.EncodeToPNG().Length>250000)
		{
			float sizeX = _texture.width;
			float sizeY = _texture.height;
			if (sizeX>sizeY)
			{
				int sizeXX =imgSizeMax;
				int sizeYY =  Mathf.FloorToInt(sizeY/sizeX*sizeXX);
            
				TextureScale.Bilinear(_texture,sizeXX,sizeYY);
				
			}
			else if (sizeY>sizeX)
			{
				int sizeYY = imgSizeMax;
				int sizeXX =  Mathf.FloorToInt(sizeX/sizeY*sizeYY);
            
				TextureScale.Bilinear(_texture,sizeXX,sizeYY);
				
			}
			else{
				int sizeYY = imgSizeMax;
				int sizeXX =  Mathf.FloorToInt(sizeX/sizeY*sizeYY);
            
				TextureScale.Bilinear(_texture,sizeXX,sizeYY);
			}
			
		}
		
		return _texture;
	}
	
	public static Texture2D Rotate(Texture2D _texture)
	{
		_texture = RotateTest4(_texture);
		
		return _texture;
	}
	
	public static Texture2D RotateClockwise(Texture2D _texture)
	{
		_texture = RotateTexture1(_texture,-90);
		
		return _texture;
	}
	
	/// <summary>
	/// Flips horizontally into a new texture, so x maps to width-1-x; with width 4, column 0 goes
	/// to column 3.
	/// </summary>
	public static Texture2D Mirror(Texture2D _texture)
	{
		Texture2D _tex = new Texture2D(_texture.width, _texture.height);
		for (int x = 0; x < _texture.width; x++) 
		{
			for (int y = 0; y < _texture.height; y++) 
			{
				_tex.SetPixel(_texture.width-1-x, y, getPixel(_texture, x,y));
			}
		}
		_tex.Apply();
		return _tex; 
	}
	
	static private Texture2D RotateTest4(Texture2D _texture )
	{
		 var originalPixels = _texture.GetPixels32();
 
        // Start index of each row, from the top row down, since row 0 of GetPixels32 is the bottom
        // row.
        var flippedRowIndices = 
            Enumerable.Range(0, _texture.height)
                .Select(i => i * _texture.width)
                .Reverse()
                .ToArray();
        // Each source column, read top to bottom, becomes one run of the output array. Width and
        // height stay the same, so for a square texture this is a 90° counterclockwise turn.
        // Example: 2x2 with top row c d and bottom row a b becomes top row d b, bottom row c a.
        var rotatedPixels =
            Enumerable.Repeat(flippedRowIndices, _texture.width)
                .SelectMany((frpi, rowIndex) =>
                    frpi.Select(i => originalPixels[i + rowIndex]))
                .ToArray();
        _texture.SetPixels32(rotatedPixels);
        _texture.Apply();
		return _texture;
		
	}
	
	/// <summary>
	/// Rotates about the centre into a new texture of the same size. A sample point starts at a
	/// rotated corner offset and steps by rotated unit vectors, and samples falling outside the
	/// source come back clear from getPixel.
	/// </summary>
	static private Texture2D RotateTexture1(Texture2D tex, float angle) {
		Debug.Log("rotating");
		Texture2D rotImage= new Texture2D(tex.width, tex.height);
		int x,y;
		float x1,y1,x2,y2;
		
		
		int w=tex.width;
		int h=tex.height;
		float x0= Rot_x(angle, -w/2.0f, -h/2.0f) + w/2.0f;
		float y0= Rot_y(angle, -w/2.0f, -h/2.0f) + h/2.0f;
		
		float xo_x = Rot_x(angle, 1.0f, 0.0f);
		float xo_y = Rot_y(angle, 1.0f, 0.0f);
		float yo_x = Rot_x (angle, 0.0f, 1.0f);
		float yo_y = Rot_y (angle, 0.0f, 1.0f);
		
		x1 = x0;
		y1 = y0;

		for (x = 0; x < tex.width; x++) {
			x2 = x1;
			y2 = y1;
			for (y=0; y <tex.height; y++) {
				x2 += xo_x;
				y2 += xo_y;
				rotImage.SetPixel ((int) Mathf.Floor(x), (int) Mathf.Floor(y), getPixel (tex, y2, x2));
			}
			x1 += yo_x;
			y1 += yo_y;
		}
		
		rotImage.Apply();
		return rotImage;
}
	
/// <summary>
/// Floors the coordinates and returns Color.clear outside the texture, so rotation never reads out
/// of range.
/// </summary>
static private Color getPixel(Texture2D tex, float x, float y) {
		Color newCol;
		int newX = (int) Mathf.Floor(x);
		int newY = (int) Mathf.Floor(y);
		
		if (newX >= tex.width || newX < 0 || newY >= tex.height || newY < 0) {
			newCol = Color.clear;			
		} else {
			newCol = tex.GetPixel(newX, newY);
		}
		
		return newCol;
	}
	
 /// <summary>
 /// Standard 2D rotation by angle degrees: x' = x·cos − y·sin, y' = x·sin + y·cos; at 90, (1,0)
 /// becomes about (0,1).
 /// </summary>
 static private float Rot_x (float angle, float x, float y)
{
	float cos = Mathf.Cos(angle / 180.0f * Mathf.PI);
	float sin = Mathf.Sin(angle / 180.0f *Mathf.PI);
	return (x*cos + y*(-sin));
}

static private float Rot_y (float angle, float x, float y)
{
	float cos = Mathf.Cos (angle / 180.0f * Mathf.PI);
	float sin = Mathf.Sin (angle / 180.0f * Mathf.PI);
	return (x*sin + y*cos);
}

static private Texture2D RotImage2(Texture2D stamp,int rotAngle)
{
	Texture2D buffer= new Texture2D(stamp.width,stamp.height);
	float rotAngleInRadians=rotAngle*Mathf.Deg2Rad;
	
  for(int iy=0;iy<stamp.height;iy++)
  {
    for(int ix=0;ix<stamp.width;ix++)
    {
       float x=ix*Mathf.Cos(rotAngleInRadians)-iy*Mathf.Sin(rotAngleInRadians);
      float y=iy*Mathf.Cos(rotAngleInRadians)+ix*Mathf.Sin(rotAngleInRadians);
      buffer.SetPixel((int)Mathf.Floor(x),(int)Mathf.Floor(y),stamp.GetPixel(iy,ix));
    }  
  }
  buffer.Apply();
  return buffer;
}
	
}
