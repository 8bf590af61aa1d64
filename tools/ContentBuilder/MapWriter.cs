using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

// Maps as MapSerializing.MapReader reads them, from the text file <source>/Maps/<name>.map.txt
// (the builder's first argument is the source Content folder). One object a line, '#' comments:
//   light <angle in degrees>
//   marker <id> <x> <y> <z> <radius>
//   ship <id> <model> <x> <y> <z> [<rx> <ry> <rz> [<sx> <sy> <sz>]]      (rotations in radians)
//   asteroid <id> <model> <x> <y> <z> <scale> [<spin x> <spin y> <spin z> [<speed>]]
//   planet <id> <planet number> <x> <y> <z> <scale>
//   nebular <id> <x> <y> <z> <size x> <size y> <size z> <density> <particle size> <texture> <min distance>
static class MapWriter
{
	public static void Write(string path, string[] args)
	{
		string source = Path.Combine(Environment.GetCommandLineArgs()[1], "Maps", Path.GetFileName(path) + ".map.txt");
		var lines = File.ReadAllLines(source).Select(l => l.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
			.Where(f => f.Length > 0).ToList();
		foreach (var f in lines.Where(f => !new[] { "light", "marker", "ship", "asteroid", "planet", "nebular" }.Contains(f[0])))
			throw new InvalidDataException(source + ": unknown line " + string.Join(" ", f));
		List<string[]> Of(string kind) => lines.Where(f => f[0] == kind).ToList();
		Xnb.Write(path + ".xnb", new[] { "MapSerializing.MapReader, MapSerializing" }, 0, w =>
		{
			float Num(string[] f, int i, float otherwise = 0) => i < f.Length ? float.Parse(f[i], CultureInfo.InvariantCulture) : otherwise;
			void Vec(string[] f, int i, float otherwise = 0) { for (int k = 0; k < 3; k++) w.Write(Num(f, i + k, otherwise)); }
			void Same(float v) { for (int k = 0; k < 3; k++) w.Write(v); }
			Xnb.Write7Bit(w, 1);
			w.Write(Of("light").Select(f => Num(f, 1)).FirstOrDefault());
			w.Write(Of("marker").Count);
			foreach (var f in Of("marker"))
			{
				w.Write(f[1]);
				Vec(f, 2);
				w.Write(Num(f, 5));
			}
			w.Write(Of("ship").Count);
			foreach (var f in Of("ship"))
			{
				w.Write(f[1]);
				w.Write(f[2]);
				Vec(f, 3);
				Vec(f, 6);
				Vec(f, 9, 1);
			}
			w.Write(Of("asteroid").Count);
			foreach (var f in Of("asteroid"))
			{
				w.Write(f[1]);
				w.Write(f[2]);
				Vec(f, 3);
				Same(0);
				Same(Num(f, 6));
				Vec(f, 7);
				w.Write(Num(f, 10));
			}
			w.Write(Of("planet").Count);
			foreach (var f in Of("planet"))
			{
				w.Write(f[1]);
				w.Write(int.Parse(f[2], CultureInfo.InvariantCulture));
				Vec(f, 3);
				Same(0);
				Same(Num(f, 6));
				Same(0);
				Same(0);
			}
			w.Write(Of("nebular").Count);
			foreach (var f in Of("nebular"))
			{
				w.Write(f[1]);
				Vec(f, 2);
				Vec(f, 5);
				w.Write(int.Parse(f[8], CultureInfo.InvariantCulture));
				w.Write(int.Parse(f[9], CultureInfo.InvariantCulture));
				w.Write(f[10]);
				w.Write(Num(f, 11));
			}
		});
	}
}
