using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Engine.Tests;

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

        Assert.Contains("HSLTool", Registered(engine));
        // These two need RenderingEngineCutter8, an engine the editor never creates.
        Assert.DoesNotContain("PhotoMontageTool", Registered(engine));
        Assert.DoesNotContain("GrabCutTool", Registered(engine));
        Assert.Empty(Registered(engine).Except(reached));
    }
}
