using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Calretec.Engine.Commands;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The routed commands and tools are WPF objects, so their wiring is read from the engine
/// assembly's metadata: the command names are the properties of the command lists, the tools a
/// command switches to are the T of its ToolManager.Tools.OfType&lt;T&gt;(), and the registered
/// tools are the ones DesignerService's constructor creates.
/// </summary>
public class CommandWiringTests
{
    static readonly string[] CommandLists = { "ToolCommands", "ImageCommands", "BehaviorCommands", "ViewCommands" };

    sealed class EngineMetadata : IDisposable
    {
        readonly PEReader pe;
        public readonly MetadataReader Md;

        public EngineMetadata()
        {
            pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Calretec.Engine.dll")));
            Md = pe.GetMetadataReader();
        }

        public void Dispose() => pe.Dispose();

        public IEnumerable<TypeDefinition> Types(string ns) =>
            Md.TypeDefinitions.Select(Md.GetTypeDefinition).Where(t => Md.GetString(t.Namespace) == ns);

        public string Name(EntityHandle handle) => handle.Kind switch
        {
            HandleKind.TypeDefinition => Md.GetString(Md.GetTypeDefinition((TypeDefinitionHandle)handle).Name),
            HandleKind.TypeReference => Md.GetString(Md.GetTypeReference((TypeReferenceHandle)handle).Name),
            _ => "",
        };

        /// <summary>
        /// The tokens a method body calls (call/callvirt) or constructs (newobj).
        /// </summary>
        public IEnumerable<(byte op, EntityHandle token)> Calls(MethodDefinition method)
        {
            if (method.RelativeVirtualAddress == 0)
                yield break;
            var il = pe.GetMethodBody(method.RelativeVirtualAddress).GetILBytes()!;
            for (int i = 0; i + 4 < il.Length; i++)
            {
                if (il[i] != 0x28 && il[i] != 0x6F && il[i] != 0x73)
                    continue;
                int token = BitConverter.ToInt32(il, i + 1);
                int table = token >> 24, row = token & 0xFFFFFF;
                var kind = table switch { 0x06 => TableIndex.MethodDef, 0x0A => TableIndex.MemberRef, 0x2B => TableIndex.MethodSpec, _ => (TableIndex)0xFF };
                if (kind == (TableIndex)0xFF || row == 0 || row > Md.GetTableRowCount(kind))
                    continue;
                yield return (il[i], MetadataTokens.EntityHandle(token));
            }
        }

        /// <summary>
        /// The declaring type's name of a constructor token.
        /// </summary>
        public string? ConstructedType(EntityHandle token)
        {
            if (token.Kind == HandleKind.MemberReference)
            {
                var member = Md.GetMemberReference((MemberReferenceHandle)token);
                return Md.GetString(member.Name) == ".ctor" ? Name(member.Parent) : null;
            }
            if (token.Kind == HandleKind.MethodDefinition)
            {
                var method = Md.GetMethodDefinition((MethodDefinitionHandle)token);
                return Md.GetString(method.Name) == ".ctor" ? Name(method.GetDeclaringType()) : null;
            }
            return null;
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
            blob.ReadByte(); // GENERICINST
            blob.ReadCompressedInteger(); // one type argument
            var element = blob.ReadSignatureTypeCode();
            return element is SignatureTypeCode.TypeHandle ? Name(blob.ReadTypeHandle()) : null;
        }

        public IEnumerable<MethodDefinition> MethodsWithNested(TypeDefinition type) =>
            type.GetMethods().Select(Md.GetMethodDefinition)
                .Concat(type.GetNestedTypes().SelectMany(n => MethodsWithNested(Md.GetTypeDefinition(n))));
    }

    [Fact]
    public void EveryCommandNameResolvesToItsClass()
    {
        using var engine = new EngineMetadata();
        var names = engine.Types("Calretec.Engine.Commands")
            .Where(t => CommandLists.Contains(engine.Md.GetString(t.Name)))
            .SelectMany(t => t.GetProperties().Select(p => engine.Md.GetString(engine.Md.GetPropertyDefinition(p).Name)))
            .Where(n => n != "AllCommands")
            .ToList();

        Assert.NotEmpty(names);
        var unresolved = names.Where(n => EngineBaseCommand.GetCommandType(n) is not Type t || !typeof(EngineBaseCommand).IsAssignableFrom(t)).ToList();
        Assert.Empty(unresolved);
    }

    [Fact]
    public void EveryToolACommandActivatesIsRegistered()
    {
        using var engine = new EngineMetadata();
        var activated = engine.Types("Calretec.Engine.Commands")
            .SelectMany(engine.MethodsWithNested)
            .SelectMany(engine.Calls)
            .Select(c => engine.OfTypeArgument(c.token))
            .Where(n => n is not null && n.EndsWith("Tool", StringComparison.Ordinal))
            .ToHashSet();

        var designer = engine.Types("Calretec.Engine").Single(t => engine.Md.GetString(t.Name) == "DesignerService");
        var constructor = designer.GetMethods().Select(engine.Md.GetMethodDefinition).Single(m => engine.Md.GetString(m.Name) == ".ctor");
        var registered = engine.Calls(constructor)
            .Where(c => c.op == 0x73)
            .Select(c => engine.ConstructedType(c.token))
            .ToHashSet();

        Assert.Contains("CropTool", activated);
        Assert.Empty(activated.Where(tool => !registered.Contains(tool)));
    }
}
