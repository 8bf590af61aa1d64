using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

// XACT audio as MonoGame 3.8.3 reads it: `Cue Audio/<cue name> <category>` adds a cue; each line
// rewrites the folder's space.xgs (categories Music, SFX, Speech; cue variables Distance,
// OrientationAngle, Mood), Wave Bank.xwb (one silent wave), Wave Bank Music.xwb (the same, for the
// streaming bank) and Sound Bank.xsb (every cue so far, each a simple cue over the silent wave).
// MonoGame cannot play from a streaming bank on this platform, so all cues use "Wave Bank".
static class CueWriter
{
	static readonly string[] Categories = { "Global", "Default", "Music", "SFX", "Speech" };
	static readonly string[] CueVariables = { "Distance", "OrientationAngle", "Mood" };
	static readonly List<(string Name, int Category)> Cues = new List<(string, int)>();

	public static void Write(string path, string[] args)
	{
		int category = Array.IndexOf(Categories, args[0]);
		if (category < 2)
			throw new InvalidDataException("unknown cue category " + args[0]);
		Cues.Add((Path.GetFileName(path), category));
		string dir = Path.GetDirectoryName(path);
		File.WriteAllBytes(Path.Combine(dir, "space.xgs"), Settings());
		File.WriteAllBytes(Path.Combine(dir, "Wave Bank.xwb"), WaveBank("Wave Bank", 1));
		File.WriteAllBytes(Path.Combine(dir, "Wave Bank Music.xwb"), WaveBank("Wave Bank Music", 0));
		File.WriteAllBytes(Path.Combine(dir, "Sound Bank.xsb"), SoundBank());
	}

	static byte[] Build(Action<BinaryWriter> write)
	{
		MemoryStream s = new MemoryStream();
		using (BinaryWriter w = new BinaryWriter(s))
			write(w);
		return s.ToArray();
	}

	static byte[] Names(IEnumerable<string> names)
	{
		return Encoding.ASCII.GetBytes(string.Concat(names.Select(n => n + "\0")));
	}

	static byte[] Settings()
	{
		byte[] catNames = Names(Categories), varNames = Names(CueVariables);
		const int header = 77;
		int cats = header, vars = cats + 10 * Categories.Length;
		int catNamesAt = vars + 13 * CueVariables.Length, varNamesAt = catNamesAt + catNames.Length;
		return Build(w =>
		{
			w.Write(0x46534758u); w.Write((ushort)0); w.Write((ushort)42); w.Write((ushort)0);
			w.Write(0u); w.Write(0u); w.Write((byte)1);
			w.Write((ushort)Categories.Length); w.Write((ushort)CueVariables.Length);
			w.Write((ushort)0); w.Write((ushort)0);
			w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0); // no RPC curves, no DSP
			w.Write(cats); w.Write(vars); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
			w.Write(catNamesAt); w.Write(varNamesAt); w.Write(0); w.Write(0); w.Write(0);
			foreach (string c in Categories)
			{
				// no instance limit, no fades, 0 dB, public
				w.Write((byte)0xff); w.Write((ushort)0); w.Write((ushort)0); w.Write((byte)0);
				w.Write((ushort)0); w.Write((byte)0xb4); w.Write((byte)2);
			}
			foreach (string v in CueVariables)
			{
				// public cue-instance variable, 0 to 100000
				w.Write((byte)0x05); w.Write(0f); w.Write(0f); w.Write(100000f);
			}
			w.Write(catNames); w.Write(varNames);
		});
	}

	// 0.1 s of 16-bit mono silence at 8000 Hz
	static byte[] WaveBank(string name, int entries)
	{
		const int dataAt = 4 + 4 + 4 + 5 * 8, metaAt = dataAt + 5 * 4 + 64, playAt = metaAt + 24, length = 1600;
		int format = (1 << 2) | (8000 << 5) | (2 << 23) | (1 << 31);
		return Build(w =>
		{
			w.Write(Encoding.ASCII.GetBytes("WBND")); w.Write(46); w.Write(44);
			w.Write(dataAt); w.Write(metaAt - dataAt);
			w.Write(metaAt); w.Write(24 * entries);
			w.Write(0); w.Write(0);
			w.Write(0); w.Write(0);
			w.Write(playAt); w.Write(length * entries);
			w.Write(0); w.Write(entries); w.Write(Encoding.ASCII.GetBytes(name.PadRight(64, '\0')));
			w.Write(24); w.Write(64); w.Write(4);
			for (int i = 0; i < entries; i++)
			{
				w.Write(0); w.Write(format); w.Write(0); w.Write(length); w.Write(0); w.Write(0);
				w.Write(new byte[length]);
			}
		});
	}

	static byte[] SoundBank()
	{
		byte[] cueNames = Names(Cues.Select(c => c.Name));
		const int header = 74, bankNames = header, sounds = bankNames + 64;
		int cues = sounds + 12 * Categories.Length, cueNamesAt = cues + 5 * Cues.Count;
		return Build(w =>
		{
			w.Write(0x4B424453u); w.Write((ushort)0); w.Write((ushort)43); w.Write((ushort)0);
			w.Write(0u); w.Write(0u); w.Write((byte)1);
			w.Write((ushort)Cues.Count); w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)Cues.Count);
			w.Write((byte)1); w.Write((ushort)Categories.Length); w.Write((ushort)cueNames.Length); w.Write((ushort)0);
			w.Write(cues); w.Write(0); w.Write(cueNamesAt); w.Write(0); w.Write(0); w.Write(0);
			w.Write(bankNames); w.Write(0); w.Write(0); w.Write(sounds);
			w.Write(Encoding.ASCII.GetBytes("Wave Bank".PadRight(64, '\0')));
			for (int c = 0; c < Categories.Length; c++)
			{
				// a simple sound: category, 0 dB, no pitch change, track 0 of wave bank 0
				w.Write((byte)0); w.Write((ushort)c); w.Write((byte)0xb4); w.Write((short)0);
				w.Write((byte)0); w.Write((ushort)0); w.Write((ushort)0); w.Write((byte)0);
			}
			foreach (var cue in Cues)
			{
				w.Write((byte)0); w.Write(sounds + 12 * cue.Category);
			}
			w.Write(cueNames);
		});
	}
}
