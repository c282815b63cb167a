/*
 * Wraps executor.DeletePerson as a command; the Person object goes into args unchanged and is read
 * back with an as cast at execution.
 */
using uStorage.Data;

namespace uStorage.Command
{
    public class Face_DeletePerson : BaseCommand
    {
        public Face_DeletePerson(Person p) : base(null)
        {
            args = new System.Collections.Generic.List<object>() { p };
        }

        internal override void ExecuteCore()
        {
            var person = args[0] as Person;
            // Deletes the person passed by reference.
            executor.DeletePerson(person);
        }
    }
}
