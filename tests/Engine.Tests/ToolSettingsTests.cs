using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// A mask tool's behaviour finds its settings group as the property of Settings of that type
/// (MaskBaseBehavior.Settings, whose First throws when there is none), so each group a mask
/// behaviour is written against must be a Settings property. Both are read from the metadata.
/// </summary>
public class ToolSettingsTests
{
    /// <summary>
    /// The TSettings of a base type MaskBaseBehavior&lt;TModel, TViewModel, TSettings&gt; (or its
    /// AdjustmentsMaskBaseBehavior form) given as a concrete type; null for any other base.
    /// </summary>
    static string? SettingsGroup(EngineAssembly engine, EntityHandle baseType)
    {
        if (baseType.Kind != HandleKind.TypeSpecification)
            return null;
        var blob = engine.Md.GetBlobReader(engine.Md.GetTypeSpecification((TypeSpecificationHandle)baseType).Signature);
        if (blob.ReadSignatureTypeCode() != SignatureTypeCode.GenericTypeInstance || blob.ReadSignatureTypeCode() != SignatureTypeCode.TypeHandle)
            return null;
        if (engine.Name(blob.ReadTypeHandle()) is not ("MaskBaseBehavior`3" or "AdjustmentsMaskBaseBehavior`3"))
            return null;
        string? group = null;
        for (int count = blob.ReadCompressedInteger(); count > 0; count--)
        {
            var code = blob.ReadSignatureTypeCode();
            group = code == SignatureTypeCode.TypeHandle ? engine.Name(blob.ReadTypeHandle()) : null;
            if (code == SignatureTypeCode.GenericTypeParameter)
                blob.ReadCompressedInteger();
        }
        return group;
    }

    [Fact]
    public void EverySettingsGroupAMaskToolReadsIsASettingsProperty()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        var md = engine.Md;

        var groups = md.TypeDefinitions.Select(md.GetTypeDefinition)
            .Select(t => SettingsGroup(engine, t.BaseType))
            .OfType<string>()
            .ToHashSet();
        // Public ones only, as the behaviour's reflection (Type.GetProperties) sees them.
        var properties = engine.Type("Calretec.Engine.Models", "Settings").GetProperties()
            .Select(md.GetPropertyDefinition)
            .Where(p => (md.GetMethodDefinition(p.GetAccessors().Getter).Attributes & MethodAttributes.MemberAccessMask) == MethodAttributes.Public)
            .Select(p => md.GetBlobReader(p.Signature))
            .Select(blob =>
            {
                blob.ReadSignatureHeader();
                blob.ReadCompressedInteger();
                return blob.ReadSignatureTypeCode() == SignatureTypeCode.TypeHandle ? engine.Name(blob.ReadTypeHandle()) : "";
            })
            .ToHashSet();

        Assert.Contains("GeometryFilterSettings", groups);
        Assert.Empty(groups.Except(properties));
    }

    static string[] Attributes(EngineAssembly engine, CustomAttributeHandleCollection attributes) =>
        attributes.Select(a => engine.Name(engine.Md.GetCustomAttribute(a).Constructor)).ToArray();

    /// <summary>
    /// The export, the batch export and the preset previews render JSON copies of the whole
    /// Settings (JsonConvert); the Settings types cannot load here, so what the serializer writes
    /// and calls back is read from their attributes.
    /// </summary>
    [Fact]
    public void TheJsonCopiesOfTheSettingsKeepDeblurAndRebuildItsKernel()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        var md = engine.Md;
        string[] PropertyAttributes(string type, string name) => Attributes(engine, engine.Type("Calretec.Engine.Models", type).GetProperties()
            .Select(md.GetPropertyDefinition).Single(p => md.GetString(p.Name) == name).GetCustomAttributes());

        // The group and its trace and radius are written; its kernel bitmap is not ...
        Assert.DoesNotContain("JsonIgnoreAttribute", PropertyAttributes("Settings", "Deblur"));
        Assert.DoesNotContain("JsonIgnoreAttribute", PropertyAttributes("DeblurSettings", "Points"));
        Assert.DoesNotContain("JsonIgnoreAttribute", PropertyAttributes("DeblurSettings", "Radius"));
        Assert.Contains("JsonIgnoreAttribute", PropertyAttributes("DeblurSettings", "Kernel"));
        // ... and is traced again from them when a copy is read back.
        var readBack = engine.Type("Calretec.Engine.Models", "DeblurSettings").GetMethods().Select(md.GetMethodDefinition)
            .Single(m => Attributes(engine, m.GetCustomAttributes()).Contains("OnDeserializedAttribute"));
        Assert.Matches(@"call DeblurSettings\.get_Points .* call DeblurSettings\.UpdateKernel", engine.Steps(readBack));
    }
}
