using System;
using System.IO;
using System.Linq;

// Writes the game's placeholder content: ContentBuilder <source Content folder> <output Content folder>.
// Each line of <source>/assets.txt, `<Type> <path> [args...]`, is handed to the static class <Type>Writer
// as Write(<output>/<path> without extension, args). Then every file of the source folder is copied.
static class Program
{
	static int Main(string[] args)
	{
		string source = args[0], output = args[1];
		foreach (string raw in File.ReadAllLines(Path.Combine(source, "assets.txt")))
		{
			string[] f = raw.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (f.Length == 0)
				continue;
			var writer = Type.GetType(f[0] + "Writer") ?? throw new InvalidDataException("no writer for " + raw);
			string path = Path.Combine(output, f[1]);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			writer.GetMethod("Write").Invoke(null, new object[] { path, f.Skip(2).ToArray() });
		}
		foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(output, Path.GetRelativePath(source, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target, true);
		}
		return 0;
	}
}
