using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

// Models as MonoGame's ModelReader reads them: a root bone whose first child bone carries the one mesh (its other
// children, without meshes, are the mount points the game finds by name),
// one mesh part (position, normal, texture coordinate), whose vertex buffer, index buffer and effect are
// shared resources (the vertex buffer reads its declaration raw, by the listed VertexDeclarationReader). The effect holds what the ships', turrets' and weapons' drawing code sets and draws the
// mesh lit in one flat colour.
// Args: a shape (see Shape), then an optional colour RRGGBBAA and an optional `bones=<name>@x,y,z;<name>@x,y,z;...`
// (the extra bones, translated by x,y,z from the root).
static class ModelWriter
{
	static readonly string[] Readers =
	{
		"Microsoft.Xna.Framework.Content.ModelReader", "Microsoft.Xna.Framework.Content.StringReader",
		"Microsoft.Xna.Framework.Content.VertexBufferReader", "Microsoft.Xna.Framework.Content.IndexBufferReader",
		EffectWriter.Reader, "Microsoft.Xna.Framework.Content.VertexDeclarationReader"
	};

	static readonly string[] EffectArgs =
	{
		"World:float4x4:world", "View:float4x4:view", "Projection:float4x4:proj",
		"LightDirection:float3:lightdir:-0.8,-0.16,-0.56", "LightColor:float3:lightcolor:1,1,1",
		"AmbientLightColor:float3:ambient:0.3,0.3,0.3", "Shininess:float", "SpecularPower:float"
	};

	public static void Write(string path, string[] args)
	{
		var (vertices, indices, radius) = Shape(args);
		string color = args.Skip(ShapeArgs(args[0]) + 1).FirstOrDefault(a => !a.StartsWith("bones=")) ?? "C0C0C0FF";
		var bones = args.Where(a => a.StartsWith("bones=")).SelectMany(a => a.Substring(6).Split(';')).Select(b => b.Split('@'))
			.Select(b => (b[0], b[1].Split(',').Select(c => float.Parse(c, CultureInfo.InvariantCulture)).ToArray())).ToList();
		byte[] effect = EffectWriter.Build(EffectArgs.Append("base=" + color).ToArray());
		string name = Path.GetFileName(path);
		Xnb.Write(path + ".xnb", Readers, 3, w =>
		{
			Xnb.Write7Bit(w, 1);
			w.Write((uint)bones.Count + 2);
			foreach (var (bone, at) in new[] { ("Root", new float[3]), (name, new float[3]) }.Concat(bones))
			{
				Xnb.Write7Bit(w, 2);
				w.Write(bone);
				for (int i = 0; i < 16; i++)
					w.Write(i % 5 == 0 ? 1f : i >= 12 ? at[i - 12] : 0f);
			}
			// Bone references are 1-based bytes (0 is none): the root's children, then each child's parent.
			w.Write((byte)0);
			w.Write((uint)bones.Count + 1);
			for (int i = 0; i <= bones.Count; i++)
				w.Write((byte)(i + 2));
			for (int i = 0; i <= bones.Count; i++)
			{
				w.Write((byte)1);
				w.Write(0u);
			}
			w.Write(1);
			Xnb.Write7Bit(w, 2);
			w.Write(name);
			w.Write((byte)2);
			w.Write(0f);
			w.Write(0f);
			w.Write(0f);
			w.Write(radius);
			Xnb.Write7Bit(w, 0);
			w.Write(1);
			w.Write(0);
			w.Write(vertices.Length / 8);
			w.Write(0);
			w.Write(indices.Length / 3);
			Xnb.Write7Bit(w, 0);
			Xnb.Write7Bit(w, 1);
			Xnb.Write7Bit(w, 2);
			Xnb.Write7Bit(w, 3);
			w.Write((byte)1);
			Xnb.Write7Bit(w, 0);
		}, w =>
		{
			Xnb.Write7Bit(w, 3);
			w.Write(32);
			w.Write(3);
			foreach (var (offset, format, usage) in new[] { (0, 2, 0), (12, 2, 3), (24, 1, 2) })
			{
				w.Write(offset);
				w.Write(format);
				w.Write(usage);
				w.Write(0);
			}
			w.Write(vertices.Length / 8);
			foreach (float f in vertices)
				w.Write(f);
			Xnb.Write7Bit(w, 4);
			w.Write(true);
			w.Write(indices.Length * 2);
			foreach (ushort i in indices)
				w.Write(i);
			Xnb.Write7Bit(w, 5);
			EffectWriter.WriteBody(w, effect);
		});
	}

	static int ShapeArgs(string shape) => shape == "box" || shape == "diamond" ? 3 : 1;

	// A closed mesh around the origin, 8 floats a vertex (position, normal, texture coordinate), its triangles
	// clockwise seen from outside (XNA's front faces), and its bounding radius. Shapes: `sphere <radius>`,
	// `rock <radius>` (a lumpy sphere), `box <half x> <half y> <half z>`, `diamond <half x> <half y> <half z>`.
	public static (float[] vertices, ushort[] indices, float radius) Shape(string[] args)
	{
		float[] s = args.Skip(1).Take(ShapeArgs(args[0])).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
		var v = new List<float>();
		var t = new List<int>();
		void Add(float x, float y, float z, float nx, float ny, float nz, float u, float w) => v.AddRange(new[] { x, y, z, nx, ny, nz, u, w });
		if (args[0] == "sphere" || args[0] == "rock")
		{
			int slices = 16, stacks = 12;
			for (int i = 0; i <= stacks; i++)
				for (int j = 0; j <= slices; j++)
				{
					double a = Math.PI * i / stacks, b = 2 * Math.PI * j / slices;
					float nx = (float)(Math.Sin(a) * Math.Cos(b)), ny = (float)Math.Cos(a), nz = (float)(Math.Sin(a) * Math.Sin(b));
					int lump = i == 0 || i == stacks ? i : i * 31 + j % slices * 17;
					float r = s[0] * (args[0] == "rock" ? 0.75f + (lump * 7919 % 101) / 400f : 1f);
					Add(r * nx, r * ny, r * nz, nx, ny, nz, (float)j / slices, (float)i / stacks);
					if (i < stacks && j < slices)
					{
						int k = i * (slices + 1) + j;
						t.AddRange(new[] { k, k + slices + 1, k + slices + 2, k, k + slices + 2, k + 1 });
					}
				}
		}
		else if (args[0] == "box")
		{
			for (int axis = 0; axis < 3; axis++)
				for (int sign = -1; sign <= 1; sign += 2)
				{
					int n = v.Count / 8;
					foreach (var (a, b) in new[] { (-1, -1), (1, -1), (1, 1), (-1, 1) })
					{
						var p = new float[3];
						var m = new float[3];
						p[axis] = sign * s[axis];
						m[axis] = sign;
						p[(axis + 1) % 3] = a * s[(axis + 1) % 3];
						p[(axis + 2) % 3] = b * s[(axis + 2) % 3];
						Add(p[0], p[1], p[2], m[0], m[1], m[2], (a + 1) / 2, (b + 1) / 2);
					}
					t.AddRange(new[] { n, n + 1, n + 2, n, n + 2, n + 3 });
				}
		}
		else
		{
			foreach (int sx in new[] { -1, 1 })
				foreach (int sy in new[] { -1, 1 })
					foreach (int sz in new[] { -1, 1 })
					{
						float nx = sx / s[0], ny = sy / s[1], nz = sz / s[2], l = (float)Math.Sqrt(nx * nx + ny * ny + nz * nz);
						t.AddRange(new[] { v.Count / 8, v.Count / 8 + 1, v.Count / 8 + 2 });
						Add(sx * s[0], 0, 0, nx / l, ny / l, nz / l, 0, 0);
						Add(0, sy * s[1], 0, nx / l, ny / l, nz / l, 1, 0);
						Add(0, 0, sz * s[2], nx / l, ny / l, nz / l, 0, 1);
					}
		}
		// Turn every triangle clockwise as seen from outside.
		for (int i = 0; i < t.Count; i += 3)
		{
			float D(int k, int c) => v[t[i + k] * 8 + c] - v[t[i] * 8 + c];
			float cx = D(1, 1) * D(2, 2) - D(1, 2) * D(2, 1), cy = D(1, 2) * D(2, 0) - D(1, 0) * D(2, 2), cz = D(1, 0) * D(2, 1) - D(1, 1) * D(2, 0);
			if (cx * v[t[i] * 8] + cy * v[t[i] * 8 + 1] + cz * v[t[i] * 8 + 2] > 0)
				(t[i + 1], t[i + 2]) = (t[i + 2], t[i + 1]);
		}
		float radius = 0;
		for (int i = 0; i < v.Count; i += 8)
			radius = Math.Max(radius, (float)Math.Sqrt(v[i] * v[i] + v[i + 1] * v[i + 1] + v[i + 2] * v[i + 2]));
		return (v.ToArray(), t.Select(i => (ushort)i).ToArray(), radius);
	}
}
