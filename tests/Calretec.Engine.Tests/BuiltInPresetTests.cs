using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Calretec.Engine.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The built-in presets as the designer context loads them: PresetManager reads the preset
/// resources of Calretec.Resources (002) and PresetGroup decodes each into the preset text the
/// view model applies (EngineViewModel.ApplyPresets). PresetManager's constructor builds a WPF
/// collection view and Preset's constructor reaches MessageBox, neither of which loads here, so the
/// loader and the decoder are run on instances made without their constructors.
/// </summary>
public class BuiltInPresetTests
{
    [Fact]
    public void TheBuiltInPresetsLoadAndDecodeToSettingsSectionsAtTheirDefaults()
    {
        var manager = (PresetManager)RuntimeHelpers.GetUninitializedObject(typeof(PresetManager));
        Invoke(manager, "LoadBuiltInPresets");
        var groups = Field<List<Tuple<string, object>>>(manager, "_builtInGroups");

        // The groups PresetGroup receives, with 56 presets (Group9Preset2 reads SharedPreset).
        Assert.Equal(10, groups.Count);
        var data = groups.SelectMany(g => ((Dictionary<string, byte[]>)g.Item2).Values).ToList();
        Assert.Equal(56, data.Count);

        // Every preset resource is the one file of defaults (Resources.resx): one is decoded.
        var text = (string)Invoke(RuntimeHelpers.GetUninitializedObject(typeof(PresetGroup)), "convert", data[0])!;
        // ApplyPresets: a JSON object whose keys name Settings sections.
        var json = JObject.Parse(text);
        Assert.NotEmpty(json.Properties());
        foreach (var section in json.Properties())
        {
            var property = typeof(Settings).GetProperty(section.Name);
            Assert.NotNull(property);
            // Each value the preset sets is the setting's default.
            var values = section.Value.ToObject(property!.PropertyType)!;
            var defaults = Activator.CreateInstance(property.PropertyType)!;
            foreach (var value in ((JObject)section.Value).Properties())
            {
                var setting = property.PropertyType.GetProperty(value.Name)!;
                Assert.Equal(setting.GetValue(defaults), setting.GetValue(values));
            }
        }
    }

    [Fact]
    public void AGroupName_TakesOffANumberedPrefixOnly()
    {
        // PresetManager groups the gallery by GroupName; a user folder may hold an underscore.
        Assert.Equal("Portrait", GroupName("3_Portrait"));
        Assert.Equal("My_Presets", GroupName("My_Presets"));
    }

    static string GroupName(string folder)
    {
        var group = (PresetGroup)RuntimeHelpers.GetUninitializedObject(typeof(PresetGroup));
        group.Name = folder;
        var preset = (Preset)RuntimeHelpers.GetUninitializedObject(typeof(Preset));
        typeof(Preset).GetField("_Group", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(preset, group);
        return preset.GroupName;
    }

    static object? Invoke(object target, string method, params object[] args) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(target, args);

    static T Field<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(target)!;
}
