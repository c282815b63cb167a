using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// The program's message bus: pages, menus and the toolbar publish messages, the consumers observe them by type.
    /// </summary>
    public sealed class Messages
    {
        public static Messages Instance { get; } = new Messages();

        private readonly Subject<object> bus = new Subject<object>();

        public void Publish<T>(T message)
        {
            if (message == null)
            {
                return;
            }
            lock (this.bus)
            {
                this.bus.OnNext(message);
            }
        }

        public IObservable<T> Observe<T>()
        {
            return this.bus.OfType<T>();
        }
    }

    public static class MessagesExtensions
    {
        /// <summary>
        /// The scheduler of the UI thread; the host sets it when its UI thread starts.
        /// Unset, each subscription runs on the synchronization context it was made on (if any).
        /// </summary>
        public static IScheduler UIScheduler { get; set; }

        public static IObservable<T> ObserveOnUI<T>(this IObservable<T> source)
        {
            return Observable.Defer(() =>
            {
                IScheduler scheduler = UIScheduler;
                if (scheduler == null && SynchronizationContext.Current != null)
                {
                    scheduler = new SynchronizationContextScheduler(SynchronizationContext.Current);
                }
                return scheduler == null ? source : source.ObserveOn(scheduler);
            });
        }
    }

    /// <summary>The running program's main objects, set by the shell.</summary>
    public sealed class ApplicationModel
    {
        public static ApplicationModel CurrentModel { get; } = new ApplicationModel();

        public object MainViewModel { get; set; }

        public object WpfWindow { get; set; }
    }
}
