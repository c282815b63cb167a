/*
 * Opens one of the program's assemblies from the test output folder and answers the tests'
 * questions about it from its metadata and IL, without loading it. Steps decodes a method body
 * into a " | "-joined instruction string, which Feeds and the tests' regular expressions match
 * against. Tokens scans a body's raw bytes for the token operands of chosen opcodes. Type, Method,
 * Methods, Name and Member turn names and handles into each other. The PEReader stays open for the
 * object's life, because every query reads through it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Text.RegularExpressions;

namespace Engine.Tests;

/// <summary>
/// One of the program's assemblies read as metadata (its WPF types cannot run here).
/// </summary>
internal sealed class EngineAssembly : IDisposable
{
    /// <summary>
    /// Holds the open file for the object's life, because Md and GetMethodBody both read from it,
    /// so Dispose comes after the last query.
    /// </summary>
    readonly PEReader pe;
    public readonly MetadataReader Md;

    public EngineAssembly(string file)
    {
        pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, file)));
        Md = pe.GetMetadataReader();
    }

    public void Dispose() => pe.Dispose();

    /// <summary>
    /// Single throws when no type or more than one type matches. In metadata a nested type's own
    /// namespace is empty, so only top-level types are found this way.
    /// </summary>
    public TypeDefinition Type(string ns, string name) => Md.TypeDefinitions.Select(Md.GetTypeDefinition)
        .Single(t => Md.GetString(t.Namespace) == ns && Md.GetString(t.Name) == name);

    /// <summary>
    /// Recurses into nested types, so method bodies declared in classes nested inside the type are
    /// searched too.
    /// </summary>
    public IEnumerable<MethodDefinition> Methods(TypeDefinition type) =>
        type.GetMethods().Select(Md.GetMethodDefinition)
            .Concat(type.GetNestedTypes().SelectMany(n => Methods(Md.GetTypeDefinition(n))));

    /// <summary>
    /// Gives the owning type's simple name, without its namespace. Any other handle kind, such as a
    /// TypeSpecification for a generic instance, gives an empty string, so Member then yields
    /// ".Name".
    /// </summary>
    public string Name(EntityHandle handle) => handle.Kind switch
    {
        HandleKind.TypeDefinition => Md.GetString(Md.GetTypeDefinition((TypeDefinitionHandle)handle).Name),
        HandleKind.TypeReference => Md.GetString(Md.GetTypeReference((TypeReferenceHandle)handle).Name),
        HandleKind.MemberReference => Name(Md.GetMemberReference((MemberReferenceHandle)handle).Parent),
        HandleKind.MethodDefinition => Name(Md.GetMethodDefinition((MethodDefinitionHandle)handle).GetDeclaringType()),
        HandleKind.FieldDefinition => Name(Md.GetFieldDefinition((FieldDefinitionHandle)handle).GetDeclaringType()),
        _ => "",
    };

    /// <summary>
    /// "Type.Member" of a member token.
    /// </summary>
    public string Member(EntityHandle handle) => handle.Kind switch
    {
        HandleKind.MemberReference => Name(handle) + "." + Md.GetString(Md.GetMemberReference((MemberReferenceHandle)handle).Name),
        HandleKind.MethodDefinition => Name(handle) + "." + Md.GetString(Md.GetMethodDefinition((MethodDefinitionHandle)handle).Name),
        HandleKind.MethodSpecification => Member(Md.GetMethodSpecification((MethodSpecificationHandle)handle).Method),
        HandleKind.FieldDefinition => Name(handle) + "." + Md.GetString(Md.GetFieldDefinition((FieldDefinitionHandle)handle).Name),
        _ => "",
    };

    /// <summary>
    /// Keyed by OpCode.Value. A two-byte opcode holds 0xFE in its high byte, which Steps rebuilds
    /// as the same short.
    /// </summary>
    static readonly Dictionary<short, OpCode> OpCodesByValue = typeof(OpCodes).GetFields()
        .Select(f => (OpCode)f.GetValue(null)!).ToDictionary(o => o.Value);

    /// <summary>
    /// A method body's instructions in order, joined by " | ": a call, newobj or field access as
    /// "op Type.Member", a type operand as "op Type", ldstr as "ldstr text", any other as its opcode.
    /// </summary>
    public string Steps(MethodDefinition method)
    {
        var il = pe.GetMethodBody(method.RelativeVirtualAddress).GetILBytes()!;
        var steps = new List<string>();
        for (int i = 0; i < il.Length;)
        {
            // A 0xFE byte prefixes a two-byte opcode: 0xFE 0x01 is looked up as the short 0xFE01
            // (ceq).
            var op = OpCodesByValue[il[i] == 0xFE ? (short)(0xFE00 | il[i + 1]) : il[i]];
            i += op.Size;
            // A switch operand is a four-byte count followed by four bytes per target, so three
            // targets take 4 + 3 × 4 = 16 bytes. Every remaining operand type, including tokens
            // and 32-bit numbers, takes four bytes.
            int size = op.OperandType switch
            {
                OperandType.InlineNone => 0,
                OperandType.ShortInlineBrTarget or OperandType.ShortInlineI or OperandType.ShortInlineVar => 1,
                OperandType.InlineVar => 2,
                OperandType.InlineI8 or OperandType.InlineR => 8,
                OperandType.InlineSwitch => 4 + 4 * BitConverter.ToInt32(il, i),
                _ => 4,
            };
            // Method, field and type tokens are named through Member and Name, and a user-string
            // token's low 24 bits are its offset in the #US heap. For other operands, ldtoken's
            // included, only the opcode name is kept.
            steps.Add(op.OperandType switch
            {
                OperandType.InlineMethod or OperandType.InlineField => op.Name + " " + Member(MetadataTokens.EntityHandle(BitConverter.ToInt32(il, i))),
                OperandType.InlineType => op.Name + " " + Name(MetadataTokens.EntityHandle(BitConverter.ToInt32(il, i))),
                OperandType.InlineString => op.Name + " " + Md.GetUserString(MetadataTokens.UserStringHandle(BitConverter.ToInt32(il, i) & 0xFFFFFF)),
                _ => op.Name!,
            });
            i += size;
        }
        return string.Join(" | ", steps);
    }

    /// <summary>
    /// Whether the steps hold these in order, with at most two loads (ld…, of the next argument)
    /// between one and the next: so each one's result feeds the next.
    /// </summary>
    public static bool Feeds(string steps, params string[] chain) =>
        Regex.IsMatch(steps, string.Join(@" \| (?:ld[^|]* \| ){0,2}", chain.Select(Regex.Escape)));

    public MethodDefinition Method(string ns, string type, string name) =>
        Type(ns, type).GetMethods().Select(Md.GetMethodDefinition).Single(m => Md.GetString(m.Name) == name);

    /// <summary>
    /// The (opcode, token) pairs of a method body whose opcode is one of those given.
    /// </summary>
    public IEnumerable<(byte op, EntityHandle token)> Tokens(MethodDefinition method, params byte[] opcodes)
    {
        if (method.RelativeVirtualAddress == 0)
            yield break;
        var il = pe.GetMethodBody(method.RelativeVirtualAddress).GetILBytes()!;
        // Visits every byte offset instead of decoding whole instructions, and stops where fewer
        // than four bytes follow. A matching byte inside another operand is dropped only by the
        // table and row check below.
        for (int i = 0; i + 4 < il.Length; i++)
        {
            if (!opcodes.Contains(il[i]))
                continue;
            // The token is little-endian: its top byte names the metadata table and its low 24
            // bits the one-based row.
            int token = BitConverter.ToInt32(il, i + 1);
            int row = token & 0xFFFFFF;
            var table = (token >> 24) switch
            {
                0x01 => TableIndex.TypeRef, 0x02 => TableIndex.TypeDef, 0x06 => TableIndex.MethodDef,
                0x0A => TableIndex.MemberRef, 0x2B => TableIndex.MethodSpec, _ => (TableIndex)0xFF,
            };
            // Row 0 is the null row, and rows past the table's count do not exist, so such bytes
            // are not taken as a token.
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
        // A generic call such as OfType<T> is a MethodSpecification. Only the method's name is
        // compared, not its declaring type.
        if (token.Kind != HandleKind.MethodSpecification)
            return null;
        var spec = Md.GetMethodSpecification((MethodSpecificationHandle)token);
        if (spec.Method.Kind != HandleKind.MemberReference ||
            Md.GetString(Md.GetMemberReference((MemberReferenceHandle)spec.Method).Name) != "OfType")
            return null;
        // The instantiation blob holds a header byte, then the argument count, then the type
        // arguments. Only the first argument is read, since OfType has one.
        var blob = Md.GetBlobReader(spec.Signature);
        blob.ReadByte();
        blob.ReadCompressedInteger();
        // Only a plain class or value type gives a name; a generic instance or a type parameter as
        // T gives null.
        return blob.ReadSignatureTypeCode() is SignatureTypeCode.TypeHandle ? Name(blob.ReadTypeHandle()) : null;
    }
}
