/*
 * Sets a person's cover face; the person and the face are stored by ObjID and resolved with as
 * casts at execution, then handed to Faces_PersonEnsureCover.
 */
using uStorage.Data;

namespace uStorage.Command
{
    public class Faces_PersonSetCover : BaseCommand
    {
        public Faces_PersonSetCover(Person person, Face cover) : base(null)
        {
            args = new System.Collections.Generic.List<object>() { person.ObjID, cover.ObjID };
        }

        internal override void ExecuteCore()
        {
            var person = executor.Obj((int)args[0]) as Person;
            var cover = executor.Obj((int)args[1]) as Face;
            // Passes the face's ID as the chosen cover.
            executor.Faces_PersonEnsureCover(person, cover.ID);
        }
    }
}
