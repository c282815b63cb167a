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

namespace Calretec.BusinessLogic
{
    /// <summary>A place of the info panel was chosen (to show or edit); null for the current one.</summary>
    public class PlacesElementSelected
    {
        public object element;
        public object location;
        public PlacesElementSelected(object element, object location) { this.element = element; this.location = location; }
    }
}
