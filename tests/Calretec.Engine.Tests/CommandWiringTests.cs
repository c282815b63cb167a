using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using Calretec.Engine.Commands;
using Engine.Tests;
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

    static IEnumerable<TypeDefinition> Types(EngineAssembly engine, string ns) =>
        engine.Md.TypeDefinitions.Select(engine.Md.GetTypeDefinition).Where(t => engine.Md.GetString(t.Namespace) == ns);

    [Fact]
    public void EveryCommandNameResolvesToItsClass()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        var names = Types(engine, "Calretec.Engine.Commands")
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
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        var activated = Types(engine, "Calretec.Engine.Commands")
            .SelectMany(engine.Methods)
            .SelectMany(m => engine.Tokens(m, 0x28, 0x6F))
            .Select(c => engine.OfTypeArgument(c.token))
            .Where(n => n is not null && n.EndsWith("Tool", StringComparison.Ordinal))
            .ToHashSet();

        var designer = engine.Type("Calretec.Engine", "DesignerService");
        var constructor = designer.GetMethods().Select(engine.Md.GetMethodDefinition).Single(m => engine.Md.GetString(m.Name) == ".ctor");
        var registered = engine.Tokens(constructor, 0x73)
            .Select(c => engine.Name(c.token))
            .ToHashSet();

        Assert.Contains("CropTool", activated);
        Assert.Empty(activated.Where(tool => !registered.Contains(tool)));
    }
}
