// Stand-in for MonoGame's effect compiler (mgfxc), which needs Windows' shader compiler and so
// cannot run here. It turns a GLSL vertex shader and fragment shader into the MGFX file (version
// 10, OpenGL profile) that MonoGame.Framework.DesktopGL loads with new Effect(GraphicsDevice, bytes).
//
// Usage: mgfxc <vertex.glsl> <fragment.glsl> <output.mgfx>
//
// Each `uniform` becomes an effect parameter of the same name. A sampler2D stays as it is; the
// other uniforms of a shader are packed into one vec4 array, which MonoGame fills from the
// parameters, and each declaration is rewritten as a #define that reads its part of the array.
// Each `attribute` is named after its VertexElementUsage, with an optional usage index after it
// (Position, TextureCoordinate0).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

static class Program
{
    // MonoGame's VertexElementUsage, in its order.
    static readonly string[] Usages = { "Position", "Color", "TextureCoordinate", "Normal", "Binormal", "Tangent",
        "BlendIndices", "BlendWeight", "Depth", "Fog", "PointSize", "Sample", "TessellateFactor" };

    // GLSL type: parameter class, parameter type, rows, columns, registers, how the #define reads register {0}.
    static readonly Dictionary<string, (byte Class, byte Type, byte Rows, byte Columns, int Registers, string Read)> Types = new()
    {
        ["mat4"] = (2, 3, 4, 4, 4, "mat4({0}, {1}, {2}, {3})"),
        ["vec4"] = (1, 3, 1, 4, 1, "{0}"),
        ["float"] = (0, 3, 1, 1, 1, "{0}.x"),
        ["int"] = (0, 2, 1, 1, 1, "int({0}.x)"),
        ["sampler2D"] = (3, 7, 0, 0, 0, null),
    };

    static readonly List<(string Type, string Name)> Parameters = new();
    static readonly List<(string Name, int Registers, List<(int Parameter, int Register)> Members)> Buffers = new();

    static int ParameterIndex(string type, string name)
    {
        var index = Parameters.FindIndex(p => p.Name == name);
        if (index >= 0)
            return index;
        if (!Types.ContainsKey(type))
            throw new NotSupportedException("uniform type " + type);
        Parameters.Add((type, name));
        return Parameters.Count - 1;
    }

    static void WriteShader(BinaryWriter w, string path, bool isVertex)
    {
        var lines = File.ReadAllLines(path);
        var array = (isVertex ? "vs" : "ps") + "_uniforms_vec4";
        var samplers = new List<(string Name, int Parameter)>();
        var attributes = new List<(string Name, int Usage, int Index)>();
        var members = new List<(int Parameter, int Register)>();
        var defines = new Dictionary<int, string>();
        var registers = 0;
        for (var i = 0; i < lines.Length; i++)
        {
            var m = Regex.Match(lines[i], @"^\s*(uniform|attribute)\s+(\w+)\s+(\w+)\s*;");
            if (!m.Success)
                continue;
            var type = m.Groups[2].Value;
            var name = m.Groups[3].Value;
            if (m.Groups[1].Value == "attribute")
            {
                var usage = Regex.Match(name, @"^(\D+)(\d*)$");
                var usageIndex = Array.IndexOf(Usages, usage.Groups[1].Value);
                if (usageIndex < 0)
                    throw new NotSupportedException("attribute " + name + " names no VertexElementUsage");
                attributes.Add((name, usageIndex, usage.Groups[2].Length > 0 ? int.Parse(usage.Groups[2].Value) : 0));
                continue;
            }
            var parameter = ParameterIndex(type, name);
            if (type == "sampler2D")
            {
                samplers.Add((name, parameter));
                continue;
            }
            var t = Types[type];
            var cells = Enumerable.Range(registers, t.Registers).Select(r => array + "[" + r + "]").ToArray();
            defines[i] = "#define " + name + " (" + string.Format(t.Read, cells) + ")";
            members.Add((parameter, registers));
            registers += t.Registers;
        }
        var first = true;
        foreach (var (i, define) in defines)
        {
            lines[i] = (first ? "uniform vec4 " + array + "[" + registers + "];\n" : "") + define;
            first = false;
        }
        if (registers > 0)
            Buffers.Add((array, registers, members));

        w.Write(isVertex);
        var glsl = System.Text.Encoding.ASCII.GetBytes(string.Join("\n", lines) + "\n");
        w.Write(glsl.Length);
        w.Write(glsl);
        w.Write((byte)samplers.Count);
        for (var s = 0; s < samplers.Count; s++)
        {
            w.Write((byte)0); // 2D
            w.Write((byte)s); // texture slot
            w.Write((byte)s); // sampler slot
            w.Write(false); // no sampler state
            w.Write(samplers[s].Name);
            w.Write((byte)samplers[s].Parameter);
        }
        w.Write((byte)(registers > 0 ? 1 : 0));
        if (registers > 0)
            w.Write((byte)(Buffers.Count - 1));
        w.Write((byte)attributes.Count);
        foreach (var a in attributes)
        {
            w.Write(a.Name);
            w.Write((byte)a.Usage);
            w.Write((byte)a.Index);
            w.Write((short)0);
        }
    }

    static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: mgfxc <vertex.glsl> <fragment.glsl> <output.mgfx>");
            return 1;
        }
        var shaders = new MemoryStream();
        var sw = new BinaryWriter(shaders);
        sw.Write(2);
        WriteShader(sw, args[0], true);
        WriteShader(sw, args[1], false);
        sw.Flush();

        var body = new MemoryStream();
        var w = new BinaryWriter(body);
        w.Write(Buffers.Count);
        foreach (var b in Buffers)
        {
            w.Write(b.Name);
            w.Write((short)(b.Registers * 16));
            w.Write(b.Members.Count);
            foreach (var member in b.Members)
            {
                w.Write(member.Parameter);
                w.Write((ushort)(member.Register * 16));
            }
        }
        w.Write(shaders.ToArray());
        w.Write(Parameters.Count);
        foreach (var p in Parameters)
        {
            var t = Types[p.Type];
            w.Write(t.Class);
            w.Write(t.Type);
            w.Write(p.Name);
            w.Write(""); // semantic
            w.Write(0); // annotations
            w.Write(t.Rows);
            w.Write(t.Columns);
            w.Write(0); // elements
            w.Write(0); // struct members
            if (t.Type != 7)
                for (var v = 0; v < t.Rows * t.Columns; v++)
                    w.Write(0f);
        }
        w.Write(1); // techniques
        w.Write("Default");
        w.Write(0); // annotations
        w.Write(1); // passes
        w.Write("Pass0");
        w.Write(0); // annotations
        w.Write(0); // vertex shader
        w.Write(1); // fragment shader
        w.Write(false); // blend state
        w.Write(false); // depth-stencil state
        w.Write(false); // rasterizer state
        w.Flush();

        using var output = new BinaryWriter(File.Create(args[2]));
        output.Write("MGFX".ToCharArray());
        output.Write((byte)10);
        output.Write((byte)0); // OpenGL
        output.Write(BitConverter.ToInt32(SHA256.HashData(body.ToArray()), 0)); // effect key
        output.Write(body.ToArray());
        output.Write("MGFX".ToCharArray());
        return 0;
    }
}
