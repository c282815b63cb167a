/*
 * Checks that every routed command of the three lists gets, through its list's private static
 * lookup, a text present in the engine's invariant string table. The branch below only gathers
 * names and a matching lookup delegate. For ViewCommands the names are the members of its nested
 * non-public Command enum. For the other two lists they are the property names read from the
 * assembly metadata. The final assertion lists every name whose lookup fails.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Calretec.Engine.Commands;
using Calretec.Engine.Properties;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// Each routed command takes its text from the engine's string table through its list's own
/// lookup (ImageCommands/ToolCommands.GetName, ViewCommands.GetDescription). The commands are WPF
/// objects, so their names are read from the assembly's metadata and the lookups are called alone.
/// </summary>
public class CommandTextTests
{
    [Theory]
    [InlineData(typeof(ImageCommands))]
    [InlineData(typeof(ToolCommands))]
    [InlineData(typeof(ViewCommands))]
    public void EveryCommandOfTheListFindsItsTextInTheStringTable(Type list)
    {
        string[] names;
        Func<string, object?> lookup;
        if (list == typeof(ViewCommands))
        {
            var command = list.GetNestedType("Command", BindingFlags.NonPublic)!;
            // Every enum member except Last is checked as a command name.
            names = Enum.GetNames(command).Where(n => n != "Last").ToArray();
            var getDescription = list.GetMethod("GetDescription", BindingFlags.NonPublic | BindingFlags.Static)!;
            lookup = n => getDescription.Invoke(null, new[] { Enum.Parse(command, n) });
        }
        else
        {
            // The reader is disposed when this block ends, so the names are copied out with
            // ToArray before that.
            using var pe = new PEReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Calretec.Engine.dll")));
            var md = pe.GetMetadataReader();
            var type = md.TypeDefinitions.Select(md.GetTypeDefinition)
                .Single(t => md.GetString(t.Namespace) == list.Namespace && md.GetString(t.Name) == list.Name);
            names = type.GetProperties().Select(p => md.GetString(md.GetPropertyDefinition(p).Name))
                .Where(n => n != "AllCommands").ToArray();
            var getName = list.GetMethod("GetName", BindingFlags.NonPublic | BindingFlags.Static)!;
            lookup = n => getName.Invoke(null, new object[] { n });
        }
        // Only the values are kept, not the keys, so a lookup passes only when it returns the text
        // itself.
        var texts = StringTable.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true)!
            .Cast<DictionaryEntry>().Select(e => e.Value).ToHashSet();

        // Without this, a list with no names found would pass the check below without testing
        // anything.
        Assert.NotEmpty(names);
        // The type pattern also rejects a lookup that returns null.
        Assert.Empty(names.Where(n => lookup(n) is not string text || !texts.Contains(text)));
    }
}
