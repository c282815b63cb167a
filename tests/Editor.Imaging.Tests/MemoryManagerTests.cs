/*
 * Checks that a MemoryManager counts the buffer it allocates in TotalAllocated, and that Free
 * brings the count back to zero and disposes that buffer.
 */
using System;
using Calretec.Imaging.Memory;
using Xunit;

namespace Editor.Imaging.Tests;

public class MemoryManagerTests
{
    [Fact]
    public void MemoryManagerHandsOutTheBufferItTracksAndFreesIt()
    {
        var manager = new MemoryManager();

        BitmapBufferBase buffer = manager.Alloc(4, 3, 4, 16);

        Assert.NotEqual(IntPtr.Zero, buffer.Buffer);
        Assert.Equal(0, buffer.Buffer % 16);
        // With only this buffer live, the total equals its size.
        Assert.Equal(buffer.BufferSize, manager.TotalAllocated);
        manager.Free(buffer);
        Assert.Equal(0, manager.TotalAllocated);
        Assert.True(buffer.IsDisposed);
    }
}
