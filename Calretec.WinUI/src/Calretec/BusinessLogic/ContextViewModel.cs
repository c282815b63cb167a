using System.Reactive.Disposables;
using CommunityToolkit.Mvvm.ComponentModel;
using uCoreServices;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// Base of the view models of the bars and panels around a page: the view, the state it
    /// shows and the bus subscriptions made in Attach and ended in Dispose.
    /// </summary>
    public class ContextViewModel : ObservableObject, IDisposable
    {
        public object View { get; set; }

        public uState State { get; set; }

        public CompositeDisposable Subscriptions { get; } = new CompositeDisposable();

        public virtual void Attach()
        {
        }

        /// <summary>Ends the subscriptions; Attach can make them again.</summary>
        public void Dispose()
        {
            Subscriptions.Clear();
        }
    }
}
