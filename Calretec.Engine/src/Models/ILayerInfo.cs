namespace Calretec.Engine.Models
{
    /// <summary>
    /// A named layer that can be switched on and off.
    /// </summary>
    public interface ILayerInfo
    {
        bool IsActive { get; set; }

        string Name { get; set; }
    }
}
