/*
 * Merges a list of persons into one: the target and the others are kept as ObjIDs and turned back
 * into Person objects when the command executes.
 */
using System.Collections.Generic;
using System.Linq;
using uStorage.Data;

namespace uStorage.Command
{
    public class Faces_PersonMerge : BaseCommand
    {
        public Faces_PersonMerge(Person person, List<Person> other) : base(null)
        {
            args = new List<object>() { person.ObjID, other.Select(p => p.ObjID).ToList() };
        }

        internal override void ExecuteCore()
        {
            var person = executor.Obj((int)args[0]) as Person;
            // A non-Person ID becomes null in the list instead of throwing.
            var others = (args[1] as List<int>).Select(IDToPerson).ToList();
            executor.MergePersons(person, others);
        }

        /// <summary>
        /// Looks up a single ID through executor; ExecuteCore uses it to project the whole list.
        /// </summary>
        Person IDToPerson(int id)
        {
            return executor.Obj(id) as Person;
        }
    }
}
