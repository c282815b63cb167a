using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// One of the program's assemblies read as metadata (its WPF types cannot run here).
/// </summary>
internal sealed class EngineAssembly : IDisposable
{
    readonly PEReader pe;
    public readonly MetadataReader Md;

    public EngineAssembly(string file)
    {
        pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, file)));
        Md = pe.GetMetadataReader();
    }

    public void Dispose() => pe.Dispose();

    public TypeDefinition Type(string ns, string name) => Md.TypeDefinitions.Select(Md.GetTypeDefinition)
        .Single(t => Md.GetString(t.Namespace) == ns && Md.GetString(t.Name) == name);

    public IEnumerable<MethodDefinition> Methods(TypeDefinition type) =>
        type.GetMethods().Select(Md.GetMethodDefinition)
            .Concat(type.GetNestedTypes().SelectMany(n => Methods(Md.GetTypeDefinition(n))));

    public string Name(EntityHandle handle) => handle.Kind switch
    {
        HandleKind.TypeDefinition => Md.GetString(Md.GetTypeDefinition((TypeDefinitionHandle)handle).Name),
        HandleKind.TypeReference => Md.GetString(Md.GetTypeReference((TypeReferenceHandle)handle).Name),
        HandleKind.MemberReference => Name(Md.GetMemberReference((MemberReferenceHandle)handle).Parent),
        HandleKind.MethodDefinition => Name(Md.GetMethodDefinition((MethodDefinitionHandle)handle).GetDeclaringType()),
        _ => "",
    };

    /// <summary>
    /// "Type.Member" of a member token.
    /// </summary>
    public string Member(EntityHandle handle) => handle.Kind switch
    {
        HandleKind.MemberReference => Name(handle) + "." + Md.GetString(Md.GetMemberReference((MemberReferenceHandle)handle).Name),
        HandleKind.MethodDefinition => Name(handle) + "." + Md.GetString(Md.GetMethodDefinition((MethodDefinitionHandle)handle).Name),
        _ => "",
    };

    /// <summary>
    /// The (opcode, token) pairs of a method body whose opcode is one of those given.
    /// </summary>
    public IEnumerable<(byte op, EntityHandle token)> Tokens(MethodDefinition method, params byte[] opcodes)
    {
        if (method.RelativeVirtualAddress == 0)
            yield break;
        var il = pe.GetMethodBody(method.RelativeVirtualAddress).GetILBytes()!;
        for (int i = 0; i + 4 < il.Length; i++)
        {
            if (!opcodes.Contains(il[i]))
                continue;
            int token = BitConverter.ToInt32(il, i + 1);
            int row = token & 0xFFFFFF;
            var table = (token >> 24) switch
            {
                0x01 => TableIndex.TypeRef, 0x02 => TableIndex.TypeDef, 0x06 => TableIndex.MethodDef,
                0x0A => TableIndex.MemberRef, 0x2B => TableIndex.MethodSpec, _ => (TableIndex)0xFF,
            };
            if (table == (TableIndex)0xFF || row == 0 || row > Md.GetTableRowCount(table))
                continue;
            yield return (il[i], MetadataTokens.EntityHandle(token));
        }
    }

    /// <summary>
    /// The type argument of an Enumerable.OfType&lt;T&gt; call token.
    /// </summary>
    public string? OfTypeArgument(EntityHandle token)
    {
        if (token.Kind != HandleKind.MethodSpecification)
            return null;
        var spec = Md.GetMethodSpecification((MethodSpecificationHandle)token);
        if (spec.Method.Kind != HandleKind.MemberReference ||
            Md.GetString(Md.GetMemberReference((MemberReferenceHandle)spec.Method).Name) != "OfType")
            return null;
        var blob = Md.GetBlobReader(spec.Signature);
        blob.ReadByte();
        blob.ReadCompressedInteger();
        return blob.ReadSignatureTypeCode() is SignatureTypeCode.TypeHandle ? Name(blob.ReadTypeHandle()) : null;
    }
}

/// <summary>
/// The edit pane and the tools are WPF objects, so their wiring is read from the assemblies'
/// metadata: the tools a palette switches to are the typeof(T) (ldtoken) operands of the edit
/// pane's methods, the tools a tool command switches to are the T of its Tools.OfType&lt;T&gt;(),
/// and the registered tools are the ones DesignerService's constructor creates.
/// </summary>
public class ToolPaletteTests
{
    internal const byte Ldtoken = 0xD0, Newobj = 0x73, Call = 0x28, Callvirt = 0x6F;

    static HashSet<string> Registered(EngineAssembly engine)
    {
        var designer = engine.Type("Calretec.Engine", "DesignerService");
        var constructor = designer.GetMethods().Select(engine.Md.GetMethodDefinition).Single(m => engine.Md.GetString(m.Name) == ".ctor");
        return engine.Tokens(constructor, Newobj).Select(t => engine.Name(t.token)).Where(n => n.EndsWith("Tool", StringComparison.Ordinal)).ToHashSet();
    }

    static HashSet<string> PaletteTools(EngineAssembly editor) =>
        editor.Methods(editor.Type("Engine.Views", "EditPane"))
            .SelectMany(m => editor.Tokens(m, Ldtoken))
            .Select(t => editor.Name(t.token))
            .Where(n => n.EndsWith("Tool", StringComparison.Ordinal))
            .ToHashSet();

    [Fact]
    public void EveryToolAPaletteSwitchesToIsRegistered()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        using var editor = new EngineAssembly("Engine.dll");

        var palettes = PaletteTools(editor);

        Assert.Contains("LuminosityMaskTool", palettes);
        Assert.Empty(palettes.Except(Registered(engine)));
    }

    [Fact]
    public void EveryRegisteredToolIsReachedByAPaletteOrACommand()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        using var editor = new EngineAssembly("Engine.dll");
        var commands = engine.Md.TypeDefinitions.Select(engine.Md.GetTypeDefinition)
            .Where(t => engine.Md.GetString(t.Namespace) == "Calretec.Engine.Commands")
            .SelectMany(engine.Methods)
            .SelectMany(m => engine.Tokens(m, Call, Callvirt))
            .Select(t => engine.OfTypeArgument(t.token))
            .OfType<string>();

        var reached = PaletteTools(editor).Concat(commands).ToHashSet();

        Assert.Contains("PhotoMontageTool", Registered(engine));
        Assert.Empty(Registered(engine).Except(reached));
    }
}
