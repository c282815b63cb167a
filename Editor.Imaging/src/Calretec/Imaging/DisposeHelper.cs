/*
 * Disposes objects through a ref parameter and then sets the caller's variable to null, so a
 * second call on the same variable finds null and returns without disposing again.
 */
using System;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace Calretec.Imaging
{
    public static class DisposeHelper
    {
        /// <summary>
        /// 타입이 생각나지 않을 때 사용
        /// </summary>
        public static void SafeDispose(ref object obj)
        {
            if (obj == null || !(obj is IDisposable))
                return;
            ((IDisposable)obj).Dispose();
            obj = null;
        }

        public static void SafeDispose<T>(ref T obj) where T : class, IDisposable
        {
            if (obj == null)
                return;
            obj.Dispose();
            obj = null;
        }

        public static void SafeDispose<T>(Lazy<T> obj) where T : class, IDisposable
        {
            // Reading Value on an uncreated Lazy would construct the object only to dispose it, so
            // an uncreated Lazy is left untouched.
            if (!obj.IsValueCreated)
                return;
            obj.Value.Dispose();
        }
    }
}
