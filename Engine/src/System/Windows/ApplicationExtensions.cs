/*
 * Queues an action on an application's dispatcher without waiting; a null application does
 * nothing.
 */
using System;
using System.Windows.Threading;

namespace System.Windows;

public static class ApplicationExtensions
{
    public static void BeginInvoke(this Application app, Action method)
    {
        (app as DispatcherObject)?.Dispatcher.BeginInvoke(method, []);
    }
}
