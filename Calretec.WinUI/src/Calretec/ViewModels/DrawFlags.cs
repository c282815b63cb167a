/*
 * A plain bag of public boolean drawing switches with no logic; each defaults to false until set.
 */
namespace Calretec.ViewModels;

using uPhoto.Controls;

using uStorage.Data;

public class DrawFlags
{
    public bool TrashMode;

    public bool Groups_AlwaysShowIfOne;
    public bool Groups_HideFirstAlways;

    public bool ShowFaces;
    public bool FacesSelection;
    public bool Faces_ShowFullPhotos;

	public bool SquareMode;
}
