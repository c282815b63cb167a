/*
 * Converts pixel buffers between 8-bit unsigned, 16-bit unsigned and 32-bit float channel depths
 * while reordering or picking out channels, by chaining lower-level routines of this partial
 * class. Each SwapChannels wrapper first runs a Scale routine from source to destination and, only
 * when that returns ippStsNoErr, reorders the destination's channels in place, so pDst and dstStep
 * must already describe a buffer of the destination depth and channel count. The
 * three-to-four-channel wrappers may also fill the added fourth channel and clamp dstOrder[3]
 * before the swap. ConvertSingle moves one selected channel between formats, choosing a Copy or
 * Scale routine by channel counts and bytes per channel.
 */
namespace Calretec.Imaging;

using System;
using System.Windows;

public static partial class IPP
{
    #region SwapChannels

    /// <summary>
    /// Scales three 16-bit channels down to 8 bits into pDst with the accurate-algorithm hint, then
    /// reorders the three 8-bit channels of pDst in place; the swap sees channels in the order the
    /// scale step left them, which is the source order.
    /// </summary>
    public static IppStatus SwapChannels_16u8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        IppStatus status = Scale_16u8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
        // On a failed scale its status is returned as is and no swap is attempted, so pDst holds
        // whatever the scale step wrote, possibly partial data.
        if (status == IppStatus.ippStsNoErr)
        {
            // In-place swap: pDst and dstStep serve as both input and output, so no second buffer
            // is needed and the swap works on the already converted depth.
            status = SwapChannels_8u_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    /// <summary>
    /// 8-bit to float: 0 and 1 are passed as the float bounds to the scale step, then the float
    /// channels are swapped in place.
    /// </summary>
    public static IppStatus SwapChannels_8u32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        IppStatus status = Scale_8u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_32f_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_32f8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        // Uses the same 0 and 1 bounds as the 8-bit-to-float wrapper, so both directions of the
        // 8-bit/float pair are scaled against one range before the 8-bit swap.
        IppStatus status = Scale_32f8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_8u_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_16u32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        // The 16-bit/float scale calls take no bound arguments here, unlike the 8-bit/float ones.
        IppStatus status = Scale_16u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_32f_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    /// <summary>
    /// Float to 16-bit, then an in-place 16-bit swap; like every wrapper here it returns the first
    /// status that is not ippStsNoErr, or the swap's status.
    /// </summary>
    public static IppStatus SwapChannels_32f16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        IppStatus status = Scale_32f16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_16u_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    /// <summary>
    /// Four-channel wrappers follow the same scale-then-swap order; dstOrder is passed unchanged to
    /// the four-channel in-place swap and is not read by this method.
    /// </summary>
    public static IppStatus SwapChannels_8u16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        IppStatus status = Scale_8u16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_16u_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_16u8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        // The 16-bit-to-8-bit scales, three- or four-channel, are the only ones that receive the
        // accurate-algorithm hint.
        IppStatus status = Scale_16u8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_8u_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_8u32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        // Four-channel 8-bit to float with the same 0 and 1 bounds as the three-channel version,
        // then a four-channel float swap in place.
        IppStatus status = Scale_8u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_32f_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_32f8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        IppStatus status = Scale_32f8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_8u_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_16u32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        IppStatus status = Scale_16u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_32f_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_32f16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        IppStatus status = Scale_32f16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_16u_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    /// <summary>
    /// Widens three 8-bit channels into a four-channel 16-bit destination through the AC4 scale
    /// variant, may fill the fourth channel with val (default 65535), then reorders all four in
    /// place. dstOrder is indexed at 3, so it needs at least four elements; a shorter array throws
    /// IndexOutOfRangeException after scaling has already written pDst.
    /// </summary>
    public static IppStatus SwapChannels_8u16u_C3C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder, ushort val = 65535)
    {
        IppStatus status = Scale_8u16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            // Only an exact 3 triggers the fill: the pointer moves 6 bytes, three channels of 2
            // bytes, so Set_16u_C4CR is called with val, a pointer to the fourth channel of the
            // first pixel, and the full row step. For dstOrder {2,1,0,3} the fill runs before the
            // swap.
            if (dstOrder[3] == 3)
            {
                Set_16u_C4CR(val, pDst + 6, dstStep, roiRect);
            }
            // Any value of 3 or more is rewritten to 3 in the caller's own array, which stays
            // changed after return. Tracing {2,1,0,4}: 4 is not 3, so no fill; element 3 becomes 3
            // and the swap receives {2,1,0,3}, leaving the fourth channel with what the scale step
            // wrote. Values below 3 reach the swap unchanged.
            if (dstOrder[3] >= 3)
            {
                dstOrder[3] = 3;
            }
            // The swap runs after the fill, so the filled fourth channel takes part in the
            // reordering like the other three.
            status = SwapChannels_16u_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    /// <summary>
    /// 8-bit destination: the fourth channel sits 3 bytes into each pixel, hence pDst + 3, and the
    /// default val is 255.
    /// </summary>
    public static IppStatus SwapChannels_16u8u_C3C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder, byte val = 255)
    {
        IppStatus status = Scale_16u8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
        if (status == IppStatus.ippStsNoErr)
        {
            if (dstOrder[3] == 3)
            {
                Set_8u_C4CR(val, pDst + 3, dstStep, roiRect);
            }
            if (dstOrder[3] >= 3)
            {
                dstOrder[3] = 3;
            }
            status = SwapChannels_8u_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    /// <summary>
    /// Float destination: the fourth channel starts 12 bytes in (3 channels × 4 bytes), the default
    /// val is 1, and the scale step gets bounds 0 and 1.
    /// </summary>
    public static IppStatus SwapChannels_8u32f_C3C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder, float val = 1)
    {
        IppStatus status = Scale_8u32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        if (status == IppStatus.ippStsNoErr)
        {
            if (dstOrder[3] == 3)
            {
                Set_32f_C4CR(val, pDst + 12, dstStep, roiRect);
            }
            if (dstOrder[3] >= 3)
            {
                dstOrder[3] = 3;
            }
            status = SwapChannels_32f_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    /// <summary>
    /// Float to 8-bit with four output channels; the same 3-byte offset and clamp of dstOrder[3] as
    /// the 16-bit-to-8-bit version apply.
    /// </summary>
    public static IppStatus SwapChannels_32f8u_C3C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder, byte val = 255)
    {
        IppStatus status = Scale_32f8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        if (status == IppStatus.ippStsNoErr)
        {
            if (dstOrder[3] == 3)
            {
                Set_8u_C4CR(val, pDst + 3, dstStep, roiRect);
            }
            if (dstOrder[3] >= 3)
            {
                dstOrder[3] = 3;
            }
            status = SwapChannels_8u_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    /// <summary>
    /// 16-bit to float with four output channels: 12-byte fill offset, default 1, no bounds passed
    /// to the scale step.
    /// </summary>
    public static IppStatus SwapChannels_16u32f_C3C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder, float val = 1)
    {
        IppStatus status = Scale_16u32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            if (dstOrder[3] == 3)
            {
                Set_32f_C4CR(val, pDst + 12, dstStep, roiRect);
            }
            if (dstOrder[3] >= 3)
            {
                dstOrder[3] = 3;
            }
            status = SwapChannels_32f_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    /// <summary>
    /// Float to 16-bit with four output channels: 6-byte fill offset, default 65535; dstOrder is
    /// mutated as in the other three-to-four wrappers.
    /// </summary>
    public static IppStatus SwapChannels_32f16u_C3C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder, ushort val = 65535)
    {
        IppStatus status = Scale_32f16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            if (dstOrder[3] == 3)
            {
                Set_16u_C4CR(val, pDst + 6, dstStep, roiRect);
            }
            if (dstOrder[3] >= 3)
            {
                dstOrder[3] = 3;
            }
            status = SwapChannels_16u_C4IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    /// <summary>
    /// Four-to-three wrappers scale through the AC4C3 variant into a three-channel destination,
    /// then swap those three channels in place; unlike the three-to-four wrappers they neither read
    /// nor change dstOrder here and fill nothing.
    /// </summary>
    public static IppStatus SwapChannels_8u16u_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        IppStatus status = Scale_8u16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_16u_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_16u8u_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        // Same accurate-algorithm hint as the other 16-bit-to-8-bit scales.
        IppStatus status = Scale_16u8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_8u_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_8u32f_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        // 0 and 1 are again the float bounds for the 8-bit-to-float step.
        IppStatus status = Scale_8u32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_32f_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_32f8u_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        IppStatus status = Scale_32f8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_8u_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_16u32f_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        // 16-bit to float four-to-three; the three-channel float swap runs only after a successful
        // scale.
        IppStatus status = Scale_16u32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_32f_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    public static IppStatus SwapChannels_32f16u_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
    {
        IppStatus status = Scale_32f16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
        if (status == IppStatus.ippStsNoErr)
        {
            status = SwapChannels_16u_C3IR(pDst, dstStep, roiRect, dstOrder);
        }
        return status;
    }

    #endregion SwapChannels

    #region ConvertSingle

    /// <summary>
    /// Moves one channel, chosen by srcChannelIndex and dstChannelIndex, between buffers of one,
    /// three or four channels, changing depth on the way. Counts and bytes per channel come from
    /// GetChannelCount and GetBytesPerChannel; bytes per channel of 1, 2 and 4 are handled, with
    /// Copy used when both sides match and Scale otherwise.
    /// </summary>
    public static IppStatus ConvertSingle(IntPtr pSrc, int srcStep, IppFormat srcFormat, int srcChannelIndex, IntPtr pDst, int dstStep, IppFormat dstFormat, int dstChannelIndex, Int32Rect roiRect)
    {
        // Simple cases
        int srcChannelCount = GetChannelCount(srcFormat);
        int dstChannelCount = GetChannelCount(dstFormat);
        // With a single channel on both sides the indices are ignored and the whole-image Convert
        // handles it, with false as its final argument.
        if (srcChannelCount == 1 && dstChannelCount == 1)
            return Convert(pSrc, srcStep, srcFormat, pDst, dstStep, dstFormat, roiRect, false);

        // Generic conversion with parametric channels
        int srcBytesPerChannel = GetBytesPerChannel(srcFormat);
        int dstBytesPerChannel = GetBytesPerChannel(dstFormat);
        // Advances each pointer to the chosen channel: a 16-bit source with index 2 moves 2 × 2 =
        // 4 bytes, a float destination with index 3 moves 3 × 4 = 12. The offset is applied even
        // to a one-channel side, where index 0 leaves the pointer unchanged.
        pSrc += srcChannelIndex * srcBytesPerChannel;
        pDst += dstChannelIndex * dstBytesPerChannel;
        // Starts as success, so a pairing no branch matches, such as three source channels to four
        // destination channels or a bytes-per-channel value other than 1, 2 or 4, returns
        // ippStsNoErr without calling any routine.
        IppStatus status = IppStatus.ippStsNoErr;

        // 3 channels.
        if (srcChannelCount == 3 && dstChannelCount == 3)
        {
            // Same count on both sides: each branch gets pointers already advanced to the chosen
            // channel together with the full row steps, so only that channel position is addressed
            // in each pixel.
            switch (srcBytesPerChannel)
            {
                case 1:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Copy_8u_C3CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            // Unlike the SwapChannels wrappers, these channel-wise Scale calls
                            // take no bounds or algorithm hint.
                            status = Scale_8u16u_C3CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_8u32f_C3CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 2:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_16u8u_C3CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Copy_16u_C3CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_16u32f_C3CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 4:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_32f8u_C3CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Scale_32f16u_C3CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Copy_32f_C3CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
            }
        }

        // 4 channels.
        else if (srcChannelCount == 4 && dstChannelCount == 4)
        {
            // Four-to-four mirrors the three-channel table; an index of 3 reaches the fourth
            // channel, e.g. 24 extra bytes are never added since the largest offset is 3 × 4 = 12.
            switch (srcBytesPerChannel)
            {
                case 1:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Copy_8u_C4CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Scale_8u16u_C4CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_8u32f_C4CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 2:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_16u8u_C4CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Copy_16u_C4CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_16u32f_C4CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 4:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_32f8u_C4CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Scale_32f16u_C4CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Copy_32f_C4CR(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
            }
        }

        // 3 to 1 channels.
        else if (srcChannelCount == 3 && dstChannelCount == 1)
        {
            // Three-to-one: the source pointer selects which channel to extract and the
            // destination is a single-channel image; the inner switch picks Copy for equal depths
            // and Scale otherwise.
            switch (srcBytesPerChannel)
            {
                case 1:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Copy_8u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Scale_8u16u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_8u32f_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 2:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_16u8u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Copy_16u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_16u32f_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 4:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_32f8u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect); break;
                        case 2:
                            status = Scale_32f16u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect); break;
                        case 4:
                            status = Copy_32f_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect); break;
                    }
                    break;
            }
        }

        // 4 to 1 channels.
        else if (srcChannelCount == 4 && dstChannelCount == 1)
        {
            // Four-to-one follows the same table, letting index 3 extract the fourth source
            // channel into a one-channel destination.
            switch (srcBytesPerChannel)
            {
                case 1:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Copy_8u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Scale_8u16u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_8u32f_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 2:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_16u8u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Copy_16u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_16u32f_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 4:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_32f8u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Scale_32f16u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Copy_32f_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
            }
        }

        // 1 to 3 channels.
        else if (srcChannelCount == 1 && dstChannelCount == 3)
        {
            // One-to-three: the single source channel is written into the destination channel
            // chosen by dstChannelIndex; this method itself writes nothing to the other
            // destination channels.
            switch (srcBytesPerChannel)
            {
                case 1:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Copy_8u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Scale_8u16u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_8u32f_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 2:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_16u8u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Copy_16u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_16u32f_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 4:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_32f8u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Scale_32f16u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Copy_32f_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
            }
        }

        // 1 to 4 channels.
        else if (srcChannelCount == 1 && dstChannelCount == 4)
        {
            // One-to-four: same as one-to-three, with dstChannelIndex able to reach the fourth
            // destination channel.
            switch (srcBytesPerChannel)
            {
                case 1:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Copy_8u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Scale_8u16u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_8u32f_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 2:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_16u8u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Copy_16u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_16u32f_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
                case 4:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            status = Scale_32f8u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            status = Scale_32f16u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Copy_32f_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }
                    break;
            }
        }

        // Status of the single routine that ran, or ippStsNoErr when no branch matched.
        return status;
    }

    #endregion ConvertSingle
}
