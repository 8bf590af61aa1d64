using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

// Effects as MGFX version 10 for MonoGame's OpenGL profile, as Effect's reader reads them. The GLSL follows
// MonoGame's GL conventions: one uniform vec4 array per stage (vs_uniforms_vec4, ps_uniforms_vec4) as its
// constant buffer, attributes vs_v<n> bound by usage, varyings vFrontColor/vTexCoord0, posFixup, sampler ps_s0.
// Args: parameters `Name:type[:role[:v,v,..]]` (type float, float2, float3, float4, float4x4, texture2D,
// texture3D, textureCube, arrays as float4[50]; values default to zero, matrices to identity); `tech=A,B`
// techniques of one pass each (default Main); `sprite`: the pass has only a pixel shader, for SpriteBatch
// (whose vertex shader stays), passing its texture through; `base=RRGGBBAA` flat colour; pass states
// `blend=add|alpha`, `depth=read|none`, `cull=none`.
// Roles: the vertex transform (world, view, proj, wvp, wvpT for SetValueTranspose, viewrot: view without its
// translation, drawn at the far plane, extrude: pushed outwards from the origin), lighting (lightdir, lightcolor,
// ambient) and the colour (tex: sampled texture, color, fade). Parameters without a role are only declared.
static class EffectWriter
{
	/// <summary>
	/// This is the reader name written into the XNB reader list.
	/// </summary>
	public const string Reader = "Microsoft.Xna.Framework.Content.EffectReader";

	/// <summary>
	/// Parameters with these roles live in the vertex shader's buffer; every other role lives in
	/// the pixel shader's.
	/// </summary>
	static readonly string[] VertexRoles = { "world", "view", "viewrot", "proj", "wvp", "wvpT", "extrude", "lightdir", "lightcolor", "ambient" };

	class Param
	{
		public string Name, Type, Role;
		/// <summary>
		/// A Reg of -1 means no register: parameters without a role, and the texture.
		/// </summary>
		public int Count, Reg = -1;
		public float[] Values;
		public bool IsMatrix => Type == "float4x4";
	}

	public static void Write(string path, string[] args)
	{
		byte[] mgfx = Build(args);
		Xnb.Write(path + ".xnb", new[] { Reader }, 0, w =>
		{
			// Reader index 1 refers to the first and only reader; 0 would mean a null object.
			Xnb.Write7Bit(w, 1);
			WriteBody(w, mgfx);
		});
	}

	// The Effect after its reader index: size and MGFX bytes.
	public static void WriteBody(BinaryWriter w, byte[] mgfx)
	{
		w.Write(mgfx.Length);
		w.Write(mgfx);
	}

	public static byte[] Build(string[] args)
	{
		var parameters = new List<Param>();
		string[] techniques = { "Main" };
		string baseColor = "FFFFFFFF", blend = null, depth = null, cull = null;
		bool sprite = false;
		foreach (string a in args)
		{
			// Flags such as "sprite" have no '=', so only kv[0] is read for them.
			string[] kv = a.Split('=');
			switch (kv[0])
			{
				case "sprite": sprite = true; break;
				case "tech": techniques = kv[1].Split(','); break;
				case "base": baseColor = kv[1]; break;
				case "blend": blend = kv[1]; break;
				case "depth": depth = kv[1]; break;
				case "cull": cull = kv[1]; break;
				default:
					string[] f = a.Split(':');
					// For example, "float4[50]" gives type float4 and count 50; without brackets
					// the count is 0.
					string type = f[1].Split('[')[0];
					int count = f[1].Contains('[') ? int.Parse(f[1].Split('[', ']')[1]) : 0;
					// An empty role field, as in "Name:float::1", gives values without a role.
					parameters.Add(new Param { Name = f[0], Type = type, Count = count, Role = f.Length > 2 && f[2] != "" ? f[2] : null,
						Values = f.Length > 3 ? f[3].Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray() : null });
					break;
			}
		}
		// The added texture goes last, so the indices of the given parameters are unchanged.
		if (sprite && !parameters.Any(p => p.Role == "tex"))
			parameters.Add(new Param { Name = "Texture", Type = "texture2D", Role = "tex" });
		// Each matrix takes four vec4 registers and everything else takes one. For example, world
		// (float4x4) then lightdir gives world rows 0 to 3, lightdir 4, and vsRegs 5.
		int vsRegs = 0, psRegs = 0;
		foreach (Param p in parameters.Where(p => p.Role != null && p.Role != "tex"))
		{
			if (VertexRoles.Contains(p.Role))
			{
				p.Reg = vsRegs;
				vsRegs += p.IsMatrix ? 4 : 1;
			}
			else
				p.Reg = psRegs++;
		}
		// Only the first parameter with a given role is used.
		Param R(string role) => parameters.FirstOrDefault(p => p.Role == role);

		var body = new MemoryStream();
		var w = new BinaryWriter(body);
		var buffers = new List<(string name, int regs, List<Param> members)>();
		// The vertex buffer is always listed first, so the pixel buffer's index is buffers.Count -
		// 1.
		if (vsRegs > 0)
			buffers.Add(("vs_uniforms_vec4", vsRegs, parameters.Where(p => p.Reg >= 0 && VertexRoles.Contains(p.Role)).ToList()));
		if (psRegs > 0)
			buffers.Add(("ps_uniforms_vec4", psRegs, parameters.Where(p => p.Reg >= 0 && !VertexRoles.Contains(p.Role)).ToList()));
		w.Write(buffers.Count);
		foreach (var b in buffers)
		{
			w.Write(b.name);
			// Sizes and offsets are in bytes at 16 per vec4; five registers make 80 bytes, and
			// register 4 starts at 64.
			w.Write((short)(b.regs * 16));
			w.Write(b.members.Count);
			foreach (Param p in b.members)
			{
				// This index points into the parameter list written after the shaders.
				w.Write(parameters.IndexOf(p));
				w.Write((ushort)(p.Reg * 16));
			}
		}

		Param tex = R("tex");
		// A sprite has only the pixel shader, at index 0; otherwise the vertex shader is 0 and the
		// pixel shader 1, matching the indices in each pass below.
		w.Write(sprite ? 1 : 2);
		if (!sprite)
			WriteShader(w, true, VertexShader(vsRegs, R), null, 0, vsRegs > 0 ? 0 : -1);
		// IndexOf gives -1 when there is no texture, but it is written only when a sampler exists.
		WriteShader(w, false, PixelShader(psRegs, tex, R, baseColor, sprite), tex == null ? null : tex.Type, parameters.IndexOf(tex), psRegs > 0 ? buffers.Count - 1 : -1);

		w.Write(parameters.Count);
		foreach (Param p in parameters)
			WriteParam(w, p.Name, p.Type, p.Count, p.Values);

		w.Write(techniques.Length);
		foreach (string t in techniques)
		{
			w.Write(t);
			// Each technique has no annotations and one pass "P0" with no annotations, then its
			// vertex and pixel shader indices (-1 for none) and its states.
			w.Write(0);
			w.Write(1);
			w.Write("P0");
			w.Write(0);
			w.Write(sprite ? -1 : 0);
			w.Write(sprite ? 0 : 1);
			WriteStates(w, blend, depth, cull);
		}
		// The same constant closes the body here and opens the header below.
		w.Write(0x5846474D);
		w.Flush();

		byte[] code = body.ToArray();
		// This is a 32-bit FNV-1a hash of the body, stored in the header after the version bytes.
		uint key = 2166136261;
		foreach (byte c in code)
			key = (key ^ c) * 16777619;
		var result = new MemoryStream();
		var h = new BinaryWriter(result);
		h.Write(0x5846474D);
		// Version 10, as the top comment states, followed by the profile byte.
		h.Write((byte)10);
		h.Write((byte)0);
		h.Write(key);
		h.Write(code);
		h.Flush();
		return result.ToArray();
	}

	/// <summary>
	/// row selects the next register of a matrix.
	/// </summary>
	static string U(string stage, Param p, int row = 0) => stage + "_uniforms_vec4[" + (p.Reg + row) + "]";

	/// <summary>
	/// GLSL's mat4 takes vec4 arguments as columns, so "p * M" multiplies a row vector the XNA way,
	/// and wvpT instead uses "M * p".
	/// </summary>
	static string M(Param p) => "mat4(" + string.Join(", ", Enumerable.Range(0, 4).Select(i => U("vs", p, i))) + ")";

	static string VertexShader(int regs, Func<string, Param> R)
	{
		var s = new StringBuilder();
		if (regs > 0)
			s.Append("uniform vec4 vs_uniforms_vec4[" + regs + "];\n");
		s.Append("uniform vec4 posFixup;\nattribute vec4 vs_v0;\nattribute vec4 vs_v1;\nattribute vec4 vs_v2;\nattribute vec4 vs_v3;\n");
		s.Append("varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\nvarying vec4 vTexCoord1;\n");
		s.Append("void main()\n{\n\tvec4 p = vec4(vs_v0.xyz, 1.0);\n\tvec3 n = vs_v1.xyz;\n");
		if (R("extrude") != null)
			s.Append("\tp.xyz += normalize(p.xyz) * " + U("vs", R("extrude")) + ".x;\n");
		// The object-space position is kept before any transform, for cube-map lookups in the
		// pixel shader.
		s.Append("\tvTexCoord1 = p;\n");
		if (R("world") != null)
			s.Append("\tn = (vec4(n, 0.0) * " + M(R("world")) + ").xyz;\n");
		// wvp takes precedence over wvpT, and either one over the separate matrices.
		if (R("wvp") != null)
			s.Append("\tp = p * " + M(R("wvp")) + ";\n");
		else if (R("wvpT") != null)
			s.Append("\tp = " + M(R("wvpT")) + " * p;\n");
		else
		{
			if (R("world") != null)
				s.Append("\tp = p * " + M(R("world")) + ";\n");
			if (R("view") != null)
				s.Append("\tp = p * " + M(R("view")) + ";\n");
			if (R("viewrot") != null)
				s.Append("\tp = vec4((vec4(p.xyz, 0.0) * " + M(R("viewrot")) + ").xyz, 1.0);\n");
			if (R("proj") != null)
				s.Append("\tp = p * " + M(R("proj")) + ";\n");
		}
		// Setting z to w makes z / w equal 1 after the depth remap below (w * 2 - w = w), which
		// places the vertex at the far plane.
		if (R("viewrot") != null)
			s.Append("\tp.z = p.w;\n");
		// A vertex without colour reads the attribute's default (0, 0, 0, 1): draw it white.
		s.Append("\tvec4 c = vs_v3 == vec4(0.0, 0.0, 0.0, 1.0) ? vec4(1.0) : vs_v3;\n");
		if (R("lightdir") != null)
		{
			string color = R("lightcolor") == null ? "vec3(1.0)" : U("vs", R("lightcolor")) + ".xyz";
			string ambient = R("ambient") == null ? "vec3(0.0)" : U("vs", R("ambient")) + ".xyz";
			// d is 1 when the normal faces against lightdir, 0.5 side-on and 0 along it, so
			// lightdir points the way the light travels.
			s.Append("\tfloat d = 0.5 - 0.5 * dot(normalize(n), normalize(" + U("vs", R("lightdir")) + ".xyz));\n");
			s.Append("\tc.rgb *= " + ambient + " + " + color + " * d;\n");
		}
		s.Append("\tvFrontColor = c;\n\tvTexCoord0 = vs_v2;\n\tgl_Position = p;\n");
		// Scaling the posFixup.zw offset by w makes the shift survive the perspective divide.
		s.Append("\tgl_Position.y = gl_Position.y * posFixup.y;\n\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n");
		// This maps depth from 0..1 to OpenGL's -1..1 range.
		s.Append("\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n}\n");
		return s.ToString();
	}

	static string PixelShader(int regs, Param tex, Func<string, Param> R, string baseColor, bool sprite)
	{
		var s = new StringBuilder();
		if (regs > 0)
			s.Append("uniform vec4 ps_uniforms_vec4[" + regs + "];\n");
		if (tex != null)
			s.Append("uniform " + Sampler(tex.Type) + " ps_s0;\n");
		s.Append("varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n");
		if (!sprite)
			s.Append("varying vec4 vTexCoord1;\n");
		// Each "RRGGBBAA" byte becomes 0..1, for example "80" gives 0.502; the "0.0###" format
		// always keeps a decimal point, so GLSL reads a float.
		var c = Enumerable.Range(0, 4).Select(i => (int.Parse(baseColor.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f).ToString("0.0###", CultureInfo.InvariantCulture));
		s.Append("void main()\n{\n\tvec4 c = vec4(" + string.Join(", ", c) + ") * vFrontColor;\n");
		// A cube texture is sampled by object-space position (vTexCoord1); the 2D and 3D textures
		// use the texture coordinate.
		if (tex != null && tex.Type == "texture2D")
			s.Append("\tc *= texture2D(ps_s0, vTexCoord0.xy);\n");
		else if (tex != null && tex.Type == "texture3D")
			s.Append("\tc *= texture3D(ps_s0, vTexCoord0.xyz);\n");
		else if (tex != null)
			s.Append("\tc *= textureCube(ps_s0, vTexCoord1.xyz);\n");
		// A float4 colour also scales alpha; any other type scales only rgb.
		if (R("color") != null)
			s.Append(R("color").Type == "float4" ? "\tc *= " + U("ps", R("color")) + ";\n" : "\tc.rgb *= " + U("ps", R("color")) + ".xyz;\n");
		if (R("fade") != null)
			s.Append("\tc *= " + U("ps", R("fade")) + ".x;\n");
		s.Append("\tgl_FragColor = c;\n}\n");
		return s.ToString();
	}

	static string Sampler(string type) => type == "textureCube" ? "samplerCube" : type == "texture3D" ? "sampler3D" : "sampler2D";

	static void WriteShader(BinaryWriter w, bool vertex, string glsl, string samplerType, int samplerParam, int buffer)
	{
		w.Write(vertex);
		byte[] code = Encoding.ASCII.GetBytes(glsl);
		w.Write(code.Length);
		w.Write(code);
		// There is at most one sampler, ps_s0, tied by index to the texture parameter.
		w.Write((byte)(samplerType == null ? 0 : 1));
		if (samplerType != null)
		{
			w.Write((byte)(samplerType == "textureCube" ? 1 : samplerType == "texture3D" ? 2 : 0));
			w.Write((byte)0);
			w.Write((byte)0);
			w.Write(false);
			w.Write("ps_s0");
			w.Write((byte)samplerParam);
		}
		// There is at most one constant buffer, given by its index.
		w.Write((byte)(buffer < 0 ? 0 : 1));
		if (buffer >= 0)
			w.Write((byte)buffer);
		// Attributes: name, VertexElementUsage, usage index, location (looked up again at link time):
		// vs_v0 Position, vs_v1 Normal, vs_v2 TextureCoordinate, vs_v3 Color.
		var attributes = vertex ? new[] { (0, 0), (3, 0), (2, 0), (1, 0) } : new (int, int)[0];
		// Only the vertex shader declares attributes.
		w.Write((byte)attributes.Length);
		for (int i = 0; i < attributes.Length; i++)
		{
			w.Write("vs_v" + i);
			w.Write((byte)attributes[i].Item1);
			w.Write((byte)attributes[i].Item2);
			w.Write((short)0);
		}
	}

	// Class, type, name, semantic, annotations, rows, columns, elements, struct members, then the values.
	static void WriteParam(BinaryWriter w, string name, string type, int count, float[] values)
	{
		// The column count is the digit after "float", or 1 for plain "float"; textures get 0 rows
		// and 0 columns.
		int columns = type == "float4x4" ? 4 : type.StartsWith("float") ? (type.Length > 5 ? type[5] - '0' : 1) : 0;
		int rows = type == "float4x4" ? 4 : columns > 0 ? 1 : 0;
		w.Write((byte)(type == "float4x4" ? 2 : columns > 1 ? 1 : columns == 1 ? 0 : 3));
		w.Write((byte)(columns > 0 ? 3 : type == "texture3D" ? 8 : type == "textureCube" ? 9 : 7));
		w.Write(name);
		w.Write("");
		w.Write(0);
		w.Write((byte)rows);
		w.Write((byte)columns);
		// Each array element is written as its own unnamed parameter without values; only
		// non-arrays carry values.
		w.Write(count);
		for (int i = 0; i < count; i++)
			WriteParam(w, "", type, 0, null);
		w.Write(0);
		if (count == 0)
			for (int i = 0; i < rows * columns; i++)
				w.Write(values != null ? values[i] : rows == 4 && i % 5 == 0 ? 1f : 0f);
	}

	static void WriteStates(BinaryWriter w, string blend, string depth, string cull)
	{
		// Each state block is preceded by a flag saying whether it is present.
		w.Write(blend != null);
		if (blend != null)
		{
			// Additive (SourceAlpha, One) or alpha blending (SourceAlpha, InverseSourceAlpha).
			byte dst = (byte)(blend == "add" ? 0 : 5);
			w.Write(new byte[] { 0, dst, 4, 255, 255, 255, 255, 0, dst, 4, 15, 15, 15, 15 });
			w.Write(-1);
		}
		w.Write(depth != null);
		if (depth != null)
		{
			// Depth test (LessEqual) without writing for "read", neither for "none"; no stencil.
			w.Write(new byte[] { 0, 0, 0, 0 });
			w.Write(depth == "read");
			w.Write((byte)3);
			w.Write(false);
			w.Write(0);
			w.Write(new byte[] { 0, 0, 0, 0 });
			w.Write(-1);
			w.Write((byte)0);
			w.Write(-1);
			w.Write(false);
		}
		w.Write(cull != null);
		if (cull != null)
		{
			w.Write((byte)0);
			w.Write(0f);
			w.Write((byte)0);
			w.Write(true);
			w.Write(false);
			w.Write(0f);
		}
	}
}
