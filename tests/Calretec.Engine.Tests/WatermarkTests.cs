using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Calretec.Engine.Commands;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// A watermarked render blends a level of BaseRenderingEngine's watermark pyramid, which its
/// static constructor builds from an image in the engine assembly. The decoding is WPF, so the
/// name it loads is read from the metadata and looked up among the assembly's resources.
/// </summary>
public class WatermarkTests
{
    [Fact]
    public void TheWatermarkImageTheEngineLoadsShipsInTheAssembly()
    {
        using var pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Calretec.Engine.dll")));
        var md = pe.GetMetadataReader();
        var engine = md.TypeDefinitions.Select(md.GetTypeDefinition)
            .Single(t => md.GetString(t.Namespace) == "Calretec.Engine.Models" && md.GetString(t.Name) == "BaseRenderingEngine");
        var cctor = engine.GetMethods().Select(md.GetMethodDefinition).Single(m => md.GetString(m.Name) == ".cctor");
        var il = pe.GetMethodBody(cctor.RelativeVirtualAddress).GetILBytes()!;
        // The string literals of the static constructor (ldstr, user-string token).
        var names = Enumerable.Range(0, il.Length - 4)
            .Where(i => il[i] == 0x72 && il[i + 4] == 0x70)
            .Select(i => md.GetUserString(MetadataTokens.UserStringHandle(BitConverter.ToInt32(il, i + 1) & 0xFFFFFF)))
            .Where(s => s.EndsWith(".png", StringComparison.Ordinal))
            .ToList();

        var name = Assert.Single(names);
        using var stream = typeof(EngineBaseCommand).Assembly.GetManifestResourceStream(name);
        Assert.NotNull(stream);
        var signature = new byte[8];
        stream!.ReadExactly(signature);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, signature);
    }
}
