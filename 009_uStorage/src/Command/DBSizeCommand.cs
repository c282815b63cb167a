using System.Linq;

namespace uStorage.Command
{
    /// <summary>
    /// Total library size in bytes-like units, the sum of four stores' ok values.
    /// </summary>
    public class DBSizeCommand : CommandWithReturnValue<ulong>
    {
        public DBSizeCommand() : base(null)
        {
        }
        internal override void ExecuteCore()
        {
            // Each Sum is computed in the source numeric type and only then cast to ulong, so a
            // negative or overflowing sum is not caught by the cast.
            var filesize = (ulong)executor.Library.yp.ir.Sum(f => f.Value.ok); // Реальные данные
            var cachesize = (ulong)executor.Library.yp.jb.Sum(f => f.Value.ok);
            var peoplesize = (ulong)executor.Library.yp.jc.Sum(f => f.Value.ok);
            var otherSize = (ulong)executor.Library.yf.Sum(c => c.Value.ok);
            returnValue = filesize + cachesize + peoplesize + otherSize;
        }
    }
}
