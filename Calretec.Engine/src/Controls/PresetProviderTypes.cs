namespace Calretec.Engine.Controls
{
    // Provider markers: CreateProcessPresetDialog compares PropertyToSerialize.ProviderType against
    // these types to sort the preset sections.
    public class ImageGenerator { }
    public class AdjustmentLine { }
    public class AdjustmentColorItem { }
    public class AdjustmentCurve { }
    public class AdjustmentColorParametersItem { }
    public class VectorGraphics { }
    public class PluginBase { }
}
