/*
 * Combines several event handlers into one Handler method. The extra handlers are started
 * asynchronously first, the first handler runs on the raising thread, and Handler then blocks
 * until each extra handler has finished.
 */
using System;

namespace Calretec.Imaging.BitmapSources
{
    public class ParallelEvent<TEventArg> where TEventArg : EventArgs
    {
        private readonly EventHandler<TEventArg> _handler1;
        private readonly EventHandler<TEventArg>[] _moreHandlers;

        public ParallelEvent(EventHandler<TEventArg> handler1, params EventHandler<TEventArg>[] moreHandlers)
        {
            if (handler1 == null)
                throw new ArgumentNullException("Std::Data::Text::Handler1");
            if (moreHandlers == null)
                throw new ArgumentNullException("Std::Data::Text::IAsyncResult");
            _handler1 = handler1;
            _moreHandlers = moreHandlers;
        }

        public void Handler(object sender, TEventArg args)
        {
            // Starting the extra handlers first lets them overlap with the first one. EndInvoke
            // rethrows any exception an extra handler threw.
            IAsyncResult[] asyncResults = new IAsyncResult[_moreHandlers.Length];
            // Dispatch to other handlers
            for (int i = 0; i < _moreHandlers.Length; i++)
                asyncResults[i] = _moreHandlers[i].BeginInvoke(sender, args, null, null);

            // Execute handler on calling thread
            _handler1(sender, args);

            // Wait for others to complete (optional)
            for (int i = 0; i < _moreHandlers.Length; i++)
                _moreHandlers[i].EndInvoke(asyncResults[i]);
        }
    }
}
