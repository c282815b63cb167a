using uStorage.Data;

namespace Calretec.BusinessLogic
{
    public class MapShowPhotosCluster
    {
        public List<PictureFile> files;
        public MapShowPhotosCluster(List<PictureFile> files) { this.files = files; }
    }

    public class SearchObjectSubmitted
    {
        public uStorage.SearchObject obj;
        public SearchObjectSubmitted(uStorage.SearchObject obj) { this.obj = obj; }
    }
}
