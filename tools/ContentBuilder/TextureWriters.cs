/*
 * Writes solid-colour 2D, 3D and cube textures as .xnb files, each filled by Fill with a single
 * RGBA colour repeated for every pixel. Texture2DWriter's reader name and WriteBody are also used
 * by SpriteFontWriter to embed its atlas.
 */
using System;
using System.Globalization;
using System.IO;

// Flat-colour textures in SurfaceFormat.Color with one mip level, as MonoGame's
// Texture2DReader, Texture3DReader and TextureCubeReader read them.
// Args: the sizes, then an optional colour RRGGBBAA (premultiplied; default translucent grey).
static class Texture2DWriter
{
	public const string Reader = "Microsoft.Xna.Framework.Content.Texture2DReader";

	public static void Write(string path, string[] args)
	{
		int width = int.Parse(args[0]), height = int.Parse(args[1]);
		byte[] pixels = Fill(width * height, args.Length > 2 ? args[2] : null);
		Xnb.Write(path + ".xnb", new[] { Reader }, 0, w =>
		{
			Xnb.Write7Bit(w, 1);
			WriteBody(w, width, height, pixels);
		});
	}

	// The Texture2D after its reader index: format, size, one level of RGBA bytes.
	public static void WriteBody(BinaryWriter w, int width, int height, byte[] pixels)
	{
		// Format 0 is SurfaceFormat.Color; the level count of 1 is followed by that level's byte
		// length and bytes.
		w.Write(0);
		w.Write(width);
		w.Write(height);
		w.Write(1);
		w.Write(pixels.Length);
		w.Write(pixels);
	}

	public static byte[] Fill(int count, string colour)
	{
		// The colour is read as one 32-bit hex value, so "FF000080" gives the bytes FF, 00, 00, 80
		// for every pixel.
		uint c = colour == null ? 0x40404080 : uint.Parse(colour, NumberStyles.HexNumber);
		byte[] pixels = new byte[count * 4];
		for (int i = 0; i < pixels.Length; i++)
			pixels[i] = (byte)(c >> (24 - i % 4 * 8));
		return pixels;
	}
}

static class Texture3DWriter
{
	public static void Write(string path, string[] args)
	{
		int width = int.Parse(args[0]), height = int.Parse(args[1]), depth = int.Parse(args[2]);
		byte[] pixels = Texture2DWriter.Fill(width * height * depth, args.Length > 3 ? args[3] : null);
		Xnb.Write(path + ".xnb", new[] { "Microsoft.Xna.Framework.Content.Texture3DReader" }, 0, w =>
		{
			Xnb.Write7Bit(w, 1);
			// Same layout as a 2D texture, with depth between height and the level count.
			foreach (int v in new[] { 0, width, height, depth, 1, pixels.Length })
				w.Write(v);
			w.Write(pixels);
		});
	}
}

static class TextureCubeWriter
{
	public static void Write(string path, string[] args)
	{
		int size = int.Parse(args[0]);
		byte[] face = Texture2DWriter.Fill(size * size, args.Length > 1 ? args[1] : null);
		Xnb.Write(path + ".xnb", new[] { "Microsoft.Xna.Framework.Content.TextureCubeReader" }, 0, w =>
		{
			Xnb.Write7Bit(w, 1);
			foreach (int v in new[] { 0, size, 1 })
				w.Write(v);
			// The same face bytes are written for all six faces, each prefixed by its length.
			for (int i = 0; i < 6; i++)
			{
				w.Write(face.Length);
				w.Write(face);
			}
		});
	}
}
