using uCoreServices.TreeView;

namespace Calretec.Models
{
    // The fixed sections of the library tree and the navigation bar; each stands for one kind
    // of view of the library.

    /// <summary>All photos.</summary>
    public class Node_Photos : Node_Base { }

    /// <summary>Photos by years.</summary>
    public class Node_Years : Node_Base { }

    /// <summary>Photos by months.</summary>
    public class Node_Months : Node_Base { }

    /// <summary>Photos by days.</summary>
    public class Node_Photos_ByDays : Node_Base { }

    /// <summary>Photos by holidays.</summary>
    public class Node_Photos_ByHolidays : Node_Base { }

    /// <summary>Events.</summary>
    public class Node_Events : Node_Base { }

    /// <summary>Places: the photos with a GPS position, on the map.</summary>
    public class Node_Places : Node_Base { }

    /// <summary>People.</summary>
    public class Node_Faces : Node_Base { }

    /// <summary>Folders on disk.</summary>
    public class Node_FilesBase : Node_Base { }

    public class Node_Trash : Node_Base { }

    public class Node_Protected : Node_Base { }

    /// <summary>The web albums of one service.</summary>
    public class Node_WebAlbums : Node_Base { }

    public class Node_Duplicates : Node_Base { }

    /// <summary>The import browser (folders of this PC).</summary>
    public class Node_ImportBrowser : Node_Base { }
}
