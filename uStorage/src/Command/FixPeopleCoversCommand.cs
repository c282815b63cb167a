/*
 * Walks every person from Faces_GetPersons and asks the executor to ensure a cover for each,
 * always passing 0 as the second argument.
 */
namespace uStorage.Command
{
    public class FixPeopleCoversCommand : BaseCommand
    {
        public FixPeopleCoversCommand():base(null)
        {
            args = null;
        }

        internal override void ExecuteCore()
        {
            foreach (var person in executor.Faces_GetPersons())
            {
                executor.Faces_PersonEnsureCover(person, 0);
            }
        }
    }
}
