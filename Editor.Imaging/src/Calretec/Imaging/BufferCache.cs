/*
 * Keeps up to height line buffers of stride bytes in one unmanaged block and maps line numbers to
 * slots. When every slot is taken, the least recently used line is evicted. recentSlots lists the
 * most recent slot first. Dispose must be called to free the block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Calretec.Imaging;
public class BufferCache : IDisposable
{
    private IntPtr buffer;
    private int stride;
    private readonly Dictionary<int, int> slotsByLine = new Dictionary<int, int>();
    private readonly Stack<int> freeSlots = new Stack<int>();
    private readonly List<int> recentSlots = new List<int>();

    public BufferCache(int stride, int height)
    {
        Stride = stride;
        Buffer = Marshal.AllocHGlobal(stride * height);
        for (int index = 0; index < height; ++index)
            freeSlots.Push(index);
    }

    public void Dispose() => Marshal.FreeHGlobal(Buffer);

    public IntPtr Buffer
    {
        get => buffer;
        set => buffer = value;
    }

    public int Stride
    {
        get => stride;
        set => stride = value;
    }

    public bool TryGetLineBuffer(int y, out IntPtr buffer)
    {
        int slot;
        if (slotsByLine.TryGetValue(y, out slot))
        {
            buffer = IntPtr.Add(Buffer, slot * Stride);
            // A hit also moves the slot to the front, so lines read often survive eviction.
            recentSlots.Remove(slot);
            recentSlots.Insert(0, slot);
            return true;
        }
        buffer = IntPtr.Zero;
        return false;
    }

    public IntPtr AllocBuffer(int y)
    {
        if (slotsByLine.ContainsKey(y))
            throw new InvalidOperationException(Class.Runtime.GetString(1699772333));
        if (freeSlots.Count == 0)
        {
            // The last entry is the least recently used slot. Its old line leaves the map, and any
            // pointer still held for that line now sees the new line's data.
            int key = recentSlots.Last();
            slotsByLine.Remove(slotsByLine.First(pair => pair.Value == key).Key);
            recentSlots.Remove(key);
            freeSlots.Push(key);
        }
        int slot = freeSlots.Pop();
        slotsByLine.Add(y, slot);
        recentSlots.Insert(0, slot);
        IntPtr buffer;
        TryGetLineBuffer(y, out buffer);
        return buffer;
    }
}
