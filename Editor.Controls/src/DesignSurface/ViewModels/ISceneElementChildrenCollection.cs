using System.Collections;
using System.ComponentModel;
using Calretec.Collections.Specialized;

namespace Calretec.DesignSurface.ViewModels
{
    /// <summary>
    /// The child elements of a scene element, with change notification.
    /// </summary>
    public interface ISceneElementChildrenCollection : IList<SceneElement>, INotifyPropertyChanged, INotifyCollectionChanged, IEnumerable
    {
    }
}
