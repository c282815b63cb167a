using System.Linq;
using System.Reflection.Metadata;
using System.Text.RegularExpressions;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// The colorize palette's settings and the masked layers reach the picture only through the render
/// chain; the chain is WPF, so what feeds the filters it creates is read from the metadata.
/// </summary>
public class ColorizeRenderTests
{
    [Fact]
    public void TheRenderChainTintsWithTheColorizeSettings()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        var chain = engine.Steps(engine.Method("Calretec.Engine.Models", "RenderingEngineEditorV2", "CreateRenderChain"));

        // The tint takes the chain's source, then the settings' hue, saturation and luminosity
        // flag, and becomes the chain's source.
        Assert.True(EngineAssembly.Feeds(chain, "ldarg.1", "callvirt Settings.get_Colorize", "callvirt ColorizeSettings.get_Hue",
            "callvirt Settings.get_Colorize", "callvirt ColorizeSettings.get_Saturation",
            "callvirt Settings.get_Colorize", "callvirt ColorizeSettings.get_PreserveLuminosity", "newobj ColorizedBitmapSRGB..ctor", "starg.s"));
    }

    [Fact]
    public void TheWhiteBalancePickersKelvinAdaptsTheRenderedWhite()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        using var imaging = new EngineAssembly("Editor.Imaging.dll");
        var chain = engine.Steps(engine.Method("Calretec.Engine.Models", "RenderingEngineEditorV2", "CreateRenderChain"));
        var step = imaging.Type("Calretec.Imaging.BitmapSources", "ExposureAndWhiteBalanceBitmap");
        var constructor = imaging.Steps(step.GetMethods().Select(imaging.Md.GetMethodDefinition).Single(m => imaging.Md.GetString(m.Name) == ".ctor" && m.GetParameters().Count > 0));

        // The picked kelvin (WhiteBalanceBehavior) and the neutral one go into the white balance
        // step, which adapts the white of the one to the white of the other.
        Assert.True(EngineAssembly.Feeds(chain, "callvirt Settings.get_WhiteBalance", "callvirt WhiteBalanceSettings.get_TemperatureKelvin", "ldsfld WhiteBalanceSettings.DefaultTemperature", "newobj ExposureAndWhiteBalanceBitmap..ctor", "starg.s"));
        Assert.True(EngineAssembly.Feeds(constructor, "call ExposureAndWhiteBalanceBitmap.KelvinWhite", "call ExposureAndWhiteBalanceBitmap.KelvinWhite", "ldc.i4.1", "call ColorMatrix.Adaptation"));
        Assert.Contains("call ColorTemperatureBitmap.GetColorWhitePoint", imaging.Steps(imaging.Method("Calretec.Imaging.BitmapSources", "ExposureAndWhiteBalanceBitmap", "KelvinWhite")));
    }

    /// <summary>
    /// The layer type a LayerModelExtensions.ToModel call turns into a model (its first parameter).
    /// </summary>
    static string Layer(EngineAssembly engine, EntityHandle toModel)
    {
        var blob = engine.Md.GetBlobReader(engine.Md.GetMethodDefinition((MethodDefinitionHandle)toModel).Signature);
        blob.ReadSignatureHeader();
        blob.ReadCompressedInteger();
        blob.ReadSignatureTypeCode();
        blob.ReadTypeHandle();
        blob.ReadSignatureTypeCode();
        return engine.Name(blob.ReadTypeHandle());
    }

    [Fact]
    public void GraduatedRadialAndDustLayersReachTheRenderInItsPixels()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        var calls = (from m in engine.Methods(engine.Type("Calretec.Engine.Models", "RenderingEngineEditorV2"))
                     from t in engine.Tokens(m, ToolPaletteTests.Call)
                     where engine.Member(t.token) == "LayerModelExtensions.ToModel"
                     select (layer: Layer(engine, t.token), steps: engine.Steps(m))).ToList();
        var toModel = engine.Type("Calretec.Engine.Models", "LayerModelExtensions").GetMethods().Select(engine.Md.GetMethodDefinition).Select(engine.Steps).ToList();

        // The graduated and radial filters (their tools' and the mask tool's) get the transform of
        // the render's pixels, after the crop; dust, which comes before the crop, the oriented
        // picture's size and diagonal at the render's scale.
        Assert.Equal(2, calls.Count(c => c.layer == "GraduatedFilterInfo" && Regex.IsMatch(c.steps, @"ldfld \S+\.transform \| call LayerModelExtensions\.ToModel")));
        Assert.Equal(2, calls.Count(c => c.layer == "RadialFilterInfo" && Regex.IsMatch(c.steps, @"ldfld \S+\.transform \| call LayerModelExtensions\.ToModel")));
        Assert.Matches(@"ldfld \S+\.destWidth \| conv\.r4 \| ldarg\.0 \| ldfld \S+\.destHeight \| conv\.r4 \| call float3x3\.CreateScaling \| ldarg\.0 \| ldfld \S+\.destDiagonal \| call LayerModelExtensions\.ToModel",
            calls.Single(c => c.layer == "DustInfo").steps);

        // Each point they hold (0..1 of the picture) goes through that transform into the model;
        // the radial radii (of the width and height) as its axes, dust's radius r as 0.1 r² of the diagonal.
        foreach (var layer in new[] { "GraduatedFilterInfo", "RadialFilterInfo", "DustInfo" })
        {
            var steps = toModel.Single(s => s.Contains($"callvirt {layer}.get_"));
            var points = Regex.Matches(steps, $@"callvirt {layer}\.get_(?:StartPoint|EndPoint|Center|Source) \| ([^|]+) \|");
            Assert.NotEmpty(points);
            Assert.All(points, p => Assert.Equal("call float3x3.Transform", p.Groups[1].Value));
        }
        var radial = toModel.Single(s => s.Contains("newobj RadialFilterModel..ctor"));
        Assert.True(EngineAssembly.Feeds(radial, "callvirt RadialFilterInfo.get_RadiusX", "newobj Vector..ctor", "call float3x3.Transform"));
        Assert.True(EngineAssembly.Feeds(radial, "callvirt RadialFilterInfo.get_RadiusY", "newobj Vector..ctor", "call float3x3.Transform"));
        Assert.True(EngineAssembly.Feeds(toModel.Single(s => s.Contains("newobj DustModel..ctor")), "callvirt DustInfo.get_Radius", "mul", "callvirt DustInfo.get_Radius", "mul", "ldarg.2", "mul"));
    }

    [Fact]
    public void TheFramesSidesAreDecodedFromTheirAbsolutePaths()
    {
        using var imaging = new EngineAssembly("Editor.Imaging.dll");
        var side = imaging.Steps(imaging.Method("Calretec.Imaging.BitmapSources", "FrameCore", "GetSideByIndex"));

        // A side's path is the Design folder's joined with it (FrameCore's constructor), so the
        // side the frame step draws is decoded from an absolute URI (UriKind.Absolute is 1).
        Assert.True(EngineAssembly.Feeds(side, "ldc.i4.1", "newobj Uri..ctor", "callvirt BitmapImage.set_UriSource"));
    }
}
