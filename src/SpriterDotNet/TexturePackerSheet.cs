// Completes the game's SpriterDotNet fork.
using System.Collections.Generic;

namespace SpriterDotNet
{
	/// <summary>
	/// A TexturePacker sheet in its JSON array form (names match case-insensitively):
	/// {"frames":[{"filename","frame":{x,y,w,h},"rotated","trimmed","spriteSourceSize":{x,y,w,h},
	/// "sourceSize":{w,h}}],"meta":{"image"}}. A rotated frame is stored turned 90 degrees
	/// clockwise in the image.
	/// </summary>
	public class TexturePackerSheet
	{
		public List<SheetFrame> Frames = new List<SheetFrame>();
		public SheetMeta Meta = new SheetMeta();

		public class SheetFrame
		{
			public string Filename;
			public SheetRect Frame = new SheetRect();
			public bool Rotated;
			public bool Trimmed;
			public SheetRect SpriteSourceSize;
			public SheetRect SourceSize;
		}

		public class SheetRect
		{
			public int X;
			public int Y;
			public int W;
			public int H;
		}

		public class SheetMeta
		{
			public string Image;
		}
	}
}
