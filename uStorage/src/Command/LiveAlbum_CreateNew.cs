using uStorage.Data;

namespace uStorage.Command
{
    public class LiveAlbum_CreateNew : CommandWithReturnValue<LiveAlbum>
    {
        public LiveAlbum_CreateNew(string name) : base(null)
        {
            args = new System.Collections.Generic.List<object>() { name };
        }

        internal override void ExecuteCore()
        {
            // A new live album is named, then its conditions are reset before it is returned.
            var target = (LiveAlbum)Fabric.ConstructLiveAlbum().SetName(args[0] as string);
            target.SetConditions();
            returnValue = target;
        }
    }
}
