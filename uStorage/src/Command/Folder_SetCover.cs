using uStorage.Data;

namespace uStorage.Command
{
    public class Folder_SetCover : BaseCommand
    {
        private Folder targetFolder;
        private PictureFile coverImage;

        public Folder_SetCover(Folder target, PictureFile cover) : base(null)
        {
            targetFolder = target;
            coverImage = cover;
        }

        internal override void ExecuteCore()
        {
            // Stores the picture's ID as the cover; it runs directly on the held references.
            targetFolder._CoverFileId = coverImage.ID;
        }

        public void Execute()
        {
            ExecuteCore();
        }
    }
}
