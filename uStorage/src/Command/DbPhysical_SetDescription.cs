/*
 * Sets the description of a physical object. The constructor records whether the object is a
 * PictureFile, so ExecuteCore picks the executor method from that flag without checking the type
 * again.
 */
using uStorage.Data;

namespace uStorage.Command
{
    public class DbPhysical_SetDescription : BaseCommand
    {
        public DbPhysical_SetDescription(DbPhysical obj, string description) : base(null)
        {
            // Slots are ID, description text and the picture-file flag; ExecuteCore reads them by
            // the same indices.
            args = new System.Collections.Generic.List<object>() { obj.ObjID, description, (obj is PictureFile) };
        }
        internal override void ExecuteCore()
        {
            if ((bool)args[2])
            {
                // Picture files take a dedicated description path; other physical objects go
                // through the generic InstanceExecutor.DbPhysical_SetDescription.
                executor.PictureFile_SetDescription(GetPictureFile(args[0]), args[1] as string);
            }
            else
            {
                var obj = GetDbPhysical(args[0]);
                executor.DbPhysical_SetDescription(obj, args[1] as string);
            }
        }
    }
}
