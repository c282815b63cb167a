/*
 * Runs the executor's nested-face removal and returns its List<int> result unchanged.
 */
using System.Collections.Generic;

namespace uStorage.Command
{
    public class Face_RemoveNestedFaces : CommandWithReturnValue<List<int>>
    {
        public Face_RemoveNestedFaces() : base(null) { }
        internal override void ExecuteCore()
        {
            returnValue = executor.Faces_RemoveNestedFaces();
        }
    }
}
