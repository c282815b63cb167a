using Xunit;

namespace Engine.Tests;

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
        using var engine = new EngineAssembly("Calretec.Engine.dll");

        Assert.True(EngineAssembly.Feeds(engine.Steps(engine.Method("Calretec.Engine", "DesignerContext", ".ctor")),
            "call AppUtil.get_AppDirectory", "ldstr Assets", "ldstr Lensfun", "call Path.Combine", "call LensfunDatabase.Init"));
    }
}
