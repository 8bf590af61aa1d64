/*
 * Rasterises a TrueType font into an atlas and writes it as a SpriteFont .xnb. A first pass over
 * the characters reads each glyph's metrics and places it in rows from left to right, wrapping at
 * the texture width, so the atlas height is known before anything is drawn. A second pass renders
 * each glyph into its slot in a one-byte coverage buffer, which is then expanded to RGBA for the
 * texture. The body then writes the glyph rectangles, cropping rectangles, characters, spacing and
 * per-glyph bearings, tagged with reader indices into the readers array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StbTrueTypeSharp;

// A SpriteFont as MonoGame's SpriteFontReader reads it, rasterised from DejaVu Sans.
// Args: the em size in pixels, optionally the spacing. Characters: printable ASCII, Latin-1,
// dashes, quotes, ellipsis, euro; '?' stands for the rest.
static class SpriteFontWriter
{
	const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
	const string List = "Microsoft.Xna.Framework.Content.ListReader`1[[";

	public static unsafe void Write(string path, string[] args)
	{
		var font = StbTrueType.CreateFont(File.ReadAllBytes(FontFile), 0);
		float scale = StbTrueType.stbtt_ScaleForMappingEmToPixels(font, float.Parse(args[0]));
		int ascent, descent, gap;
		StbTrueType.stbtt_GetFontVMetrics(font, &ascent, &descent, &gap);
		// Ascent is in font units; scaled and rounded, it is the pixel distance from the top of a
		// line to the baseline.
		int baseline = (int)Math.Round(ascent * scale);
		int lineSpacing = (int)Math.Round((ascent - descent + gap) * scale);

		var chars = new List<char>();
		for (int c = 32; c < 256; c++)
			if (c < 127 || c >= 160)
				chars.Add((char)c);
		chars.AddRange("\u2013\u2014\u2018\u2019\u201c\u201d\u201e\u2026\u20ac");
		int textureWidth = lineSpacing > 40 ? 1024 : 512;
		var boxes = new List<(int X0, int Y0, int W, int H, int Advance)>();
		var bounds = new List<(int X, int Y)>();
		int x = 0, y = 0;
		foreach (char c in chars)
		{
			int advance, lsb, x0, y0, x1, y1;
			StbTrueType.stbtt_GetCodepointHMetrics(font, c, &advance, &lsb);
			StbTrueType.stbtt_GetCodepointBitmapBox(font, c, scale, scale, &x0, &y0, &x1, &y1);
			// Wraps when the glyph plus its one-pixel gap would pass the right edge; rows are
			// lineSpacing + 1 pixels tall.
			if (x + x1 - x0 + 1 > textureWidth)
			{
				x = 0;
				y += lineSpacing + 1;
			}
			boxes.Add((x0, y0, x1 - x0, y1 - y0, (int)Math.Round(advance * scale)));
			bounds.Add((x, y));
			x += x1 - x0 + 1;
		}
		// Adds one more row so the texture also covers the last row of glyphs.
		int textureHeight = y + lineSpacing + 1;
		byte[] coverage = new byte[textureWidth * textureHeight];
		fixed (byte* p = coverage)
			for (int i = 0; i < chars.Count; i++)
				StbTrueType.stbtt_MakeCodepointBitmap(font, p + bounds[i].Y * textureWidth + bounds[i].X,
					boxes[i].W, boxes[i].H, textureWidth, scale, scale, chars[i]);
		byte[] pixels = new byte[coverage.Length * 4];
		// Each coverage byte is repeated into R, G, B and A, giving white premultiplied by
		// coverage.
		for (int i = 0; i < pixels.Length; i++)
			pixels[i] = coverage[i / 4];

		string[] readers = {
			"Microsoft.Xna.Framework.Content.SpriteFontReader", Texture2DWriter.Reader,
			List + "Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework]]", "Microsoft.Xna.Framework.Content.RectangleReader",
			List + "System.Char, mscorlib]]", "Microsoft.Xna.Framework.Content.CharReader",
			List + "Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework]]", "Microsoft.Xna.Framework.Content.Vector3Reader" };
		Xnb.Write(path + ".xnb", readers, 0, w =>
		{
			// Reader indices are 1-based: 1 is SpriteFontReader and 2 is Texture2DReader in
			// readers.
			Xnb.Write7Bit(w, 1);
			Xnb.Write7Bit(w, 2);
			Texture2DWriter.WriteBody(w, textureWidth, textureHeight, pixels);
			Xnb.Write7Bit(w, 3);
			w.Write(chars.Count);
			for (int i = 0; i < chars.Count; i++)
				foreach (int v in new[] { bounds[i].X, bounds[i].Y, boxes[i].W, boxes[i].H })
					w.Write(v);
			// The cropping list reuses reader 3, the Rectangle list.
			Xnb.Write7Bit(w, 3);
			w.Write(chars.Count);
			foreach (var b in boxes)
				foreach (int v in new[] { 0, baseline + b.Y0, b.W, lineSpacing })
					w.Write(v);
			Xnb.Write7Bit(w, 5);
			w.Write(chars.Count);
			foreach (char c in chars)
				w.Write(c);
			w.Write(lineSpacing);
			w.Write(args.Length > 1 ? float.Parse(args[1]) : 0f);
			Xnb.Write7Bit(w, 7);
			w.Write(chars.Count);
			foreach (var b in boxes)
			{
				w.Write((float)b.X0);
				w.Write((float)b.W);
				// Left bearing, width and right bearing add up to the rounded advance.
				w.Write((float)(b.Advance - b.X0 - b.W));
			}
			// Marks that a default character follows, used for characters outside the list.
			w.Write(true);
			w.Write('?');
		});
	}
}
