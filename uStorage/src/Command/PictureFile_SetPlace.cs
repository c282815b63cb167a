using System.Collections.Generic;
using GraphicProcessor;
using uStorage.Data;

namespace uStorage.Command
{
    /// <summary>
    /// Gives the pictures a place (their IPTC place fields) and files them under its location; an
    /// empty place leaves them filed only by their GPS position, if they have one.
    /// </summary>
    public class PictureFile_SetPlace : BaseCommand
    {
        public PictureFile_SetPlace(List<PictureFile> files, MetaData_IPTC place) : base(null)
        {
            args = new List<object>() { ToIDs(files), place };
        }

        internal override void ExecuteCore()
        {
            var place = (MetaData_IPTC)args[1];
            foreach (int id in (List<int>)args[0])
            {
                if (executor.Obj(id) is PictureFile file)
                {
                    executor.Geo_RemoveLocations(new[] { file });
                    file.MetaDataArray.IPTC = new MetaData_IPTC { City = place.City, Country = place.Country, ProvinceState = place.ProvinceState, SubLocation = place.SubLocation };
                    executor.Add_Ndx_FileLocationChanges(file);
                }
            }
        }
    }
}
