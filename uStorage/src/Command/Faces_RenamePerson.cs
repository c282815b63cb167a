/*
 * Renames a person through the executor, passing allowMerge along, and returns the executor's pair
 * of flags as the command's result.
 */
using System;
using uStorage.Data;

namespace uStorage.Command
{
    public class Faces_RenamePerson : CommandWithReturnValue<Tuple<bool, bool>>
    {
        public Faces_RenamePerson(Person person, string newName, bool allowMerge) : base(null)
        {
            args = new System.Collections.Generic.List<object>() { person.ObjID, newName, allowMerge };
        }

        internal override void ExecuteCore()
        {
            var person = (Person)executor.Obj((int)args[0]);
            // The stored name is read with ToString, so a null name throws NullReferenceException
            // here.
            string name = args[1].ToString();
            returnValue = executor.Faces_RenamePerson(person, name, (bool)args[2]);
        }
    }
}
