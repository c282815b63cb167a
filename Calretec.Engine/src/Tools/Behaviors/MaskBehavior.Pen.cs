namespace Calretec.Engine.Tools.Behaviors
{
    public partial class MaskBehavior
    {
        /// <summary>The pen's editing state, which the mask overlay draws.</summary>
        public PathEditor PathEditor { get; } = new PathEditor();
    }
}
