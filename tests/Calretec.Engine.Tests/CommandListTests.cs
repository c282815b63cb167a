using System;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The window registers the routed commands of each list's AllCommands (CommandWiringTests checks
/// that their names reach the command classes); the lists are WPF objects, so they are read from
/// the engine assembly's metadata.
/// </summary>
public class CommandListTests
{
    static MetadataReader Open(out PEReader pe)
    {
        pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Calretec.Engine.dll")));
        return pe.GetMetadataReader();
    }

    static TypeDefinition Type(MetadataReader md, string name) => md.TypeDefinitions.Select(md.GetTypeDefinition)
        .Single(t => md.GetString(t.Namespace) == "Calretec.Engine.Commands" && md.GetString(t.Name) == name);

    [Theory]
    [InlineData("ImageCommands")]
    [InlineData("ToolCommands")]
    public void EveryCommandOfTheListIsInItsAllCommands(string list)
    {
        var md = Open(out var pe);
        using (pe)
        {
            var type = Type(md, list);
            var getters = type.GetMethods().Select(md.GetMethodDefinition).ToList();
            var allCommands = getters.Single(m => md.GetString(m.Name) == "get_AllCommands");
            var il = pe.GetMethodBody(allCommands.RelativeVirtualAddress).GetILBytes()!;
            // The getters AllCommands calls (call, MethodDef token).
            var listed = Enumerable.Range(0, il.Length - 4)
                .Where(i => il[i] == 0x28 && il[i + 4] == 0x06)
                .Select(i => MetadataTokens.MethodDefinitionHandle(BitConverter.ToInt32(il, i + 1) & 0xFFFFFF))
                .Select(h => md.GetString(md.GetMethodDefinition(h).Name))
                .ToHashSet();
            var commands = type.GetProperties().Select(p => "get_" + md.GetString(md.GetPropertyDefinition(p).Name))
                .Where(n => n != "get_AllCommands")
                .ToList();

            Assert.NotEmpty(commands);
            Assert.Empty(commands.Where(c => !listed.Contains(c)));
        }
    }
}
