using System.IO;

// InstancedModels as the game's InstancedModelReader reads them: a part count, then per part the vertex count,
// the vertices (position, normal, texture coordinate: 8 floats), the index count and the 16-bit indices.
// Args: one part of the shape ModelWriter.Shape makes.
static class InstancedModelWriter
{
	public static void Write(string path, string[] args)
	{
		var (vertices, indices, _) = ModelWriter.Shape(args);
		Xnb.Write(path + ".xnb", new[] { "SpaceGame.InstancedModelReader, SolarStruggle" }, 0, w =>
		{
			Xnb.Write7Bit(w, 1);
			w.Write(1);
			w.Write(vertices.Length / 8);
			foreach (float f in vertices)
				w.Write(f);
			w.Write(indices.Length);
			foreach (ushort i in indices)
				w.Write(i);
		});
	}
}
