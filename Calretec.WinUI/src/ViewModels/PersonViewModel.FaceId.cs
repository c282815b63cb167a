namespace Calretec.WinUI.ViewModels
{
    public partial class PersonViewModel
    {
        /// <summary>The id of the face shown (0 for the placeholder of a new face).</summary>
        public int FaceId => Face?.FaceId ?? 0;
    }
}
