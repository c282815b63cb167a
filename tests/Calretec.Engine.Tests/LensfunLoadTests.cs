using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The designer context (made by DesignerService when the editor starts) builds WPF objects, so
/// what its constructor does is read from the engine assembly's IL: it must load the lens
/// database from the program's Assets\Lensfun folder, or the lens corrections list no maker.
/// </summary>
public class LensfunLoadTests
{
    [Fact]
    public void TheDesignerContextLoadsTheLensDatabaseFromAssetsLensfun()
    {
        using var pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Calretec.Engine.dll")));
        MetadataReader md = pe.GetMetadataReader();
        TypeDefinition context = md.TypeDefinitions.Select(md.GetTypeDefinition)
            .Single(t => md.GetString(t.Namespace) == "Calretec.Engine" && md.GetString(t.Name) == "DesignerContext");
        MethodDefinition constructor = context.GetMethods().Select(md.GetMethodDefinition).Single(m => md.GetString(m.Name) == ".ctor");
        byte[] il = pe.GetMethodBody(constructor.RelativeVirtualAddress).GetILBytes()!;

        var calls = new List<string>();
        var strings = new List<string>();
        for (int i = 0; i + 4 < il.Length; i++)
        {
            int token = BitConverter.ToInt32(il, i + 1);
            if (il[i] == 0x72 && token >> 24 == 0x70)
                strings.Add(md.GetUserString(MetadataTokens.UserStringHandle(token & 0xFFFFFF)));
            else if (il[i] == 0x28 && token >> 24 == 0x0A && (token & 0xFFFFFF) <= md.GetTableRowCount(TableIndex.MemberRef))
            {
                MemberReference member = md.GetMemberReference(MetadataTokens.MemberReferenceHandle(token & 0xFFFFFF));
                if (member.Parent.Kind == HandleKind.TypeReference)
                    calls.Add(md.GetString(md.GetTypeReference((TypeReferenceHandle)member.Parent).Name) + "." + md.GetString(member.Name));
            }
        }

        Assert.Contains("LensfunDatabase.Init", calls);
        Assert.Contains("Assets", strings);
        Assert.Contains("Lensfun", strings);
    }
}
