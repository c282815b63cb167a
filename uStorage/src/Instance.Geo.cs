/*
 * Lists the picture files that are not deleted and carry GPS metadata.
 */
using System.Linq;
using uStorage.Data;
using System.Collections.Generic;

namespace uStorage
{
    public partial class InstanceExecutor
    {
        public List<PictureFile> Geo_GetGPSPhotos()
        {
            return GetPictureFiles_NotDeleted().Where(o => o.HasGPSMetaData).ToList();
        }
    }
}
