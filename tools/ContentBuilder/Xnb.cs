using System;
using System.IO;

static class Xnb
{
	// Writes a whole uncompressed DesktopGL .xnb ('d' platform, version 5): header, the type-reader list,
	// shared-resource count, then `primary` writes the primary object INCLUDING its 7-bit reader index (1-based),
	// then `shared` (may be null) writes each shared resource (each with its 7-bit reader index).
	public static void Write(string path, string[] readers, int sharedCount, Action<BinaryWriter> primary, Action<BinaryWriter> shared = null)
	{
		var body = new MemoryStream();
		var w = new BinaryWriter(body);
		Write7Bit(w, readers.Length);
		foreach (var r in readers)
		{
			w.Write(r);
			w.Write(0);
		}
		Write7Bit(w, sharedCount);
		primary(w);
		shared?.Invoke(w);
		w.Flush();
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
		using var f = new BinaryWriter(File.Create(path));
		f.Write(new[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', (byte)5, (byte)0 });
		f.Write((int)body.Length + 10);
		f.Write(body.GetBuffer(), 0, (int)body.Length);
	}

	public static void Write7Bit(BinaryWriter w, int value)
	{
		uint v = (uint)value;
		while (v >= 0x80)
		{
			w.Write((byte)(v | 0x80));
			v >>= 7;
		}
		w.Write((byte)v);
	}
}
