/*
 * Converts a rectangular region of pixels between channel layouts and sample depths, and
 * translates between WPF pixel formats and IppFormat codes. Convert reads the channel count and
 * bytes per channel of both formats through GetChannelCount and GetBytesPerChannel. It then picks
 * one routine from the channel pair, the swapChannels flag and the two depths, and that routine
 * writes into the destination buffer. For three-to-four conversions, IsAC4 on the destination
 * decides whether the fourth channel is filled with the depth's maximum or left as it was. The
 * remaining helpers describe a code's depth, channel count, pixel size and alpha, and three
 * read-only properties expose stored status values.
 */
using System;
using System.Buffers;
using System.Numerics;
using System.Windows;

namespace Calretec.Imaging;

public static partial class IPP
{
    /// <summary>
    /// Converts the roiRect region from one layout and depth to another, dispatching on channel
    /// count and then on bytes per channel of both formats. Supported layouts are 1 to 1, 3 or 4 to
    /// 3 or 4, with depths of 1, 2 and 4 bytes per channel. Any other pairing of channel counts,
    /// including two-channel formats and 1 to 3 or 4, throws NotImplementedException.
    /// </summary>
    public static IppStatus Convert(nint pSrc, int srcStep, IppFormat srcFormat, nint pDst, int dstStep,
        IppFormat dstFormat,
        Int32Rect roiRect, bool swapChannels)
    {
        // Stays ippStsNoErr when no inner case matches, so a depth outside 1, 2 or 4 returns
        // success without writing anything.
        var status = IppStatus.ippStsNoErr;

        srcFormat.GetBytesPerPixel();
        // GetChannelCount gives 0 for Invalid and 4 for every AC4 code. An Invalid format on
        // either side therefore matches no branch below and ends in NotImplementedException, while
        // AC4 formats are handled by the four-channel cases.
        var srcChannelCount = srcFormat.GetChannelCount();
        // Bytes per channel is the only depth test: 1 selects the 8u routines, 2 the 16u routines
        // and 4 the 32f routines.
        var srcBytesPerChannel = srcFormat.GetBytesPerChannel();
        dstFormat.GetBytesPerPixel();
        // A count of 4 covers both plain C4 and AC4, so the alpha role of the destination's fourth
        // channel has to be read separately through IsAC4.
        var dstChannelCount = dstFormat.GetChannelCount();
        // The destination depth picks the inner case. For example, Gray8 to Gray32Float gives a
        // source depth of 1 and a destination depth of 4, which reaches Scale_8u32f_C1R.
        var dstBytesPerChannel = dstFormat.GetBytesPerChannel();
        // Decides whether the fourth destination channel is alpha that must be filled, or is left
        // as the copy or swap writes it.
        var dstIsAC4 = dstFormat.IsAC4();

        // Single-channel conversions ignore swapChannels, since there is no channel order to
        // reverse.
        if (srcChannelCount == 1 && dstChannelCount == 1)
            switch (srcBytesPerChannel)
            {
                case 1:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            // Equal depths need no value change, so a copy that takes separate
                            // source and destination steps is enough.
                            status = Copy_8u_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 2:
                            // No range arguments are passed from 8-bit to 16-bit, unlike the float
                            // cases, because both integer ranges are fixed by their types.
                            status = Scale_8u16u_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            // Float output uses the range 0 to 1, so 8-bit 255 becomes 1.0 and 0
                            // stays 0.
                            status = Scale_8u32f_C1R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                            break;
                    }

                    break;
                // A Gray16 source reaches this case, since GetIppFormat maps it to 16u_C1 with 2
                // bytes per channel.
                case 2:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            // ippAlgHintAccurate asks the library for its accurate variant when
                            // narrowing 16-bit values to 8-bit, rather than the faster one.
                            status = Scale_16u8u_C1R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
                            break;
                        case 2:
                            status = Copy_16u_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            status = Scale_16u32f_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }

                    break;
                // A depth of 4 is handled as float here. Gray32Float maps to 32f_C1, which reports
                // 4 bytes per channel.
                case 4:
                    switch (dstBytesPerChannel)
                    {
                        case 1:
                            // Float input is mapped from the range 0 to 1 onto 0 to 255, so 0.5
                            // lands near 128.
                            status = Scale_32f8u_C1R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                            break;
                        case 2:
                            status = Scale_32f16u_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                        case 4:
                            // Float to float is a plain copy, so values outside 0 to 1 pass
                            // through unchanged.
                            status = Copy_32f_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                            break;
                    }

                    break;
            }

        else if (swapChannels)
        {
            // Order [2, 1, 0] reverses red and blue and keeps green, turning RGB into BGR and
            // back.
            if (srcChannelCount == 3 && dstChannelCount == 3)
                switch (srcBytesPerChannel)
                {
                    // Each depth pair has its own swap routine that reorders the channels and
                    // converts the depth in a single call, so Convert needs no intermediate
                    // buffer.
                    case 1:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                // With the order [2, 1, 0], destination channel 0 takes source
                                // channel 2, so a pixel stored as (10, 20, 30) comes out as (30,
                                // 20, 10).
                                status = SwapChannels_8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 2:
                                status = SwapChannels_8u16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 4:
                                // The order array is repeated literally in each of the nine calls,
                                // so changing the channel order means editing every call in this
                                // group.
                                status = SwapChannels_8u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                        }

                        break;
                    // For Rgb48 to Bgr24 with swapChannels set, the source depth is 2 and the
                    // destination depth is 1, which selects SwapChannels_16u8u_C3R.
                    case 2:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = SwapChannels_16u8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 2:
                                status = SwapChannels_16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 4:
                                status = SwapChannels_16u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                        }

                        break;
                    case 4:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = SwapChannels_32f8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 2:
                                status = SwapChannels_32f16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 4:
                                status = SwapChannels_32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                        }

                        break;
                }

            else if (srcChannelCount == 4 && dstChannelCount == 4)
                switch (srcBytesPerChannel)
                {
                    // Any mix of C4 and AC4 on either side lands here, because both report four
                    // channels. dstIsAC4 is not consulted on this path.
                    case 1:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                // The fourth entry 3 keeps alpha in place while only the colour
                                // channels are reversed.
                                status = SwapChannels_8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0, 3]);
                                break;
                            case 2:
                                // A pixel (10, 20, 30, 40) under the order [2, 1, 0, 3] becomes
                                // (30, 20, 10, 40) before depth conversion.
                                status = SwapChannels_8u16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0, 3]);
                                break;
                            case 4:
                                status = SwapChannels_8u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0, 3]);
                                break;
                        }

                        break;
                    // For Rgba64 to Bgra32 with swapping, 16u_AC4 and 8u_AC4 both report four
                    // channels, so this case selects SwapChannels_16u8u_C4R.
                    case 2:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = SwapChannels_16u8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0, 3]);
                                break;
                            case 2:
                                status = SwapChannels_16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0, 3]);
                                break;
                            case 4:
                                status = SwapChannels_16u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0, 3]);
                                break;
                        }

                        break;
                    case 4:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = SwapChannels_32f8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0, 3]);
                                break;
                            case 2:
                                status = SwapChannels_32f16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0, 3]);
                                break;
                            case 4:
                                status = SwapChannels_32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0, 3]);
                                break;
                        }

                        break;
                }

            else if (srcChannelCount == 3 && dstChannelCount == 4)
            {
                // The fourth map entry picks what goes into destination channel 4. With the IPP
                // three-to-four swap, 3 writes the fill value passed last, which is opaque alpha
                // here. A value above 3 leaves that channel as it was, which is used when the
                // destination is plain C4.
                var map = new[] { 2, 1, 0, dstIsAC4 ? 3 : 4 };
                // The same map is passed to all nine depth pairs, and only the fill value changes
                // with destination depth. A Bgra32 destination (8u_AC4) gives [2, 1, 0, 3], while
                // Bgr32 (8u_C4) gives [2, 1, 0, 4].
                switch (srcBytesPerChannel)
                {
                    // For Rgb24 to Bgra32 with swapping, both depths are 1 and dstIsAC4 is true. A
                    // source pixel (10, 20, 30) therefore becomes (30, 20, 10, 255).
                    case 1:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                // The fill value is the maximum of the destination depth, so alpha
                                // is fully opaque: 255 for 8-bit, 65535 for 16-bit and 1.0 for
                                // float.
                                status = SwapChannels_8u_C3C4R(pSrc, srcStep, pDst, dstStep, roiRect, map, 255);
                                break;
                            case 2:
                                status = SwapChannels_8u16u_C3C4R(pSrc, srcStep, pDst, dstStep, roiRect, map, 65535);
                                break;
                            case 4:
                                status = SwapChannels_8u32f_C3C4R(pSrc, srcStep, pDst, dstStep, roiRect, map, 1.0f);
                                break;
                        }

                        break;
                    case 2:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = SwapChannels_16u8u_C3C4R(pSrc, srcStep, pDst, dstStep, roiRect, map, 255);
                                break;
                            case 2:
                                status = SwapChannels_16u_C3C4R(pSrc, srcStep, pDst, dstStep, roiRect, map, 65535);
                                break;
                            case 4:
                                status = SwapChannels_16u32f_C3C4R(pSrc, srcStep, pDst, dstStep, roiRect, map, 1.0f);
                                break;
                        }

                        break;
                    case 4:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                // Destination depth sets the fill value, not source depth, so
                                // float input into 8-bit output still fills with 255.
                                status = SwapChannels_32f8u_C3C4R(pSrc, srcStep, pDst, dstStep, roiRect, map, 255);
                                break;
                            case 2:
                                status = SwapChannels_32f16u_C3C4R(pSrc, srcStep, pDst, dstStep, roiRect, map, 65535);
                                break;
                            case 4:
                                status = SwapChannels_32f_C3C4R(pSrc, srcStep, pDst, dstStep, roiRect, map, 1.0f);
                                break;
                        }

                        break;
                }
            }

            else if (srcChannelCount == 4 && dstChannelCount == 3)
                switch (srcBytesPerChannel)
                {
                    // Four to three passes no fill value. The three-entry order reads source
                    // channels 2, 1 and 0, so (10, 20, 30, 40) becomes (30, 20, 10).
                    case 1:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                // Only the first three source channels are read through the map,
                                // so source alpha is dropped.
                                status = SwapChannels_8u_C4C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 2:
                                status = SwapChannels_8u16u_C4C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 4:
                                status = SwapChannels_8u32f_C4C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                        }

                        break;
                    case 2:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = SwapChannels_16u8u_C4C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 2:
                                status = SwapChannels_16u_C4C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 4:
                                status = SwapChannels_16u32f_C4C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                        }

                        break;
                    case 4:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = SwapChannels_32f8u_C4C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 2:
                                status = SwapChannels_32f16u_C4C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                            case 4:
                                status = SwapChannels_32f_C4C3R(pSrc, srcStep, pDst, dstStep, roiRect, [2, 1, 0]);
                                break;
                        }

                        break;
                }

            else
                throw new NotImplementedException();
        }
        else
        {
            // Without swapping, channel order passes through unchanged.
            if (srcChannelCount == 3 && dstChannelCount == 3)
                switch (srcBytesPerChannel)
                {
                    // The no-swap path mirrors the depth grid of the swap path. It uses Copy when
                    // the two depths match and Scale when they differ.
                    case 1:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = Copy_8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 2:
                                status = Scale_8u16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 4:
                                // The 0 and 1 arguments set the float range, so an 8-bit value of
                                // 128 becomes about 0.502, which is 128 divided by 255.
                                status = Scale_8u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                                break;
                        }

                        break;
                    case 2:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = Scale_16u8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
                                break;
                            case 2:
                                status = Copy_16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 4:
                                status = Scale_16u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                        }

                        break;
                    // From a float source, 8-bit and 16-bit outputs are reached by scaling, and
                    // float output by copying.
                    case 4:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = Scale_32f8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                                break;
                            case 2:
                                status = Scale_32f16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 4:
                                status = Copy_32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                        }

                        break;
                }

            else if (srcChannelCount == 4 && dstChannelCount == 4)
                switch (srcBytesPerChannel)
                {
                    // The four-channel copy moves all four channels. The fourth value of an AC4
                    // source therefore reaches a C4 destination unchanged, and the reverse also
                    // holds.
                    case 1:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = Copy_8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 2:
                                status = Scale_8u16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 4:
                                status = Scale_8u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                                break;
                        }

                        break;
                    case 2:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = Scale_16u8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
                                break;
                            case 2:
                                status = Copy_16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 4:
                                status = Scale_16u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                        }

                        break;
                    case 4:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = Scale_32f8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                                break;
                            case 2:
                                status = Scale_32f16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 4:
                                status = Copy_32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                        }

                        break;
                }

            else if (srcChannelCount == 3 && dstChannelCount == 4)
                switch (srcBytesPerChannel)
                {
                    // The C3AC4 routines run whether the destination is AC4 or plain C4, so
                    // dstIsAC4 affects only the fill that follows each call.
                    case 1:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                // The AC4 copy writes only the three colour channels and leaves
                                // the fourth untouched, so alpha is filled afterwards and only for
                                // AC4 destinations.
                                status = Copy_8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                // The offset is the byte position of the fourth channel, three
                                // times bytes per channel: 3 × 1 = 3 here.
                                if (dstIsAC4) Set_8u_C4CR(255, pDst + 3, dstStep, roiRect);
                                break;
                            case 2:
                                status = Scale_8u16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                // 3 channels × 2 bytes = 6 bytes to the alpha channel.
                                if (dstIsAC4) Set_16u_C4CR(65535, pDst + 6, dstStep, roiRect);
                                break;
                            case 4:
                                status = Scale_8u32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                                // 3 channels × 4 bytes = 12 bytes to the alpha channel.
                                if (dstIsAC4) Set_32f_C4CR(1.0f, pDst + 12, dstStep, roiRect);
                                break;
                        }

                        break;
                    case 2:
                        switch (dstBytesPerChannel)
                        {
                            // The fill offset follows destination depth only: 3, 6 or 12 bytes,
                            // whatever the source depth. Here 16-bit input with 8-bit output still
                            // fills at pDst + 3, with the same roiRect and dstStep as the
                            // conversion, so each fill lands on the pixels just written.
                            case 1:
                                status = Scale_16u8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
                                if (dstIsAC4) Set_8u_C4CR(255, pDst + 3, dstStep, roiRect);
                                break;
                            case 2:
                                status = Copy_16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                if (dstIsAC4) Set_16u_C4CR(65535, pDst + 6, dstStep, roiRect);
                                break;
                            case 4:
                                status = Scale_16u32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                if (dstIsAC4) Set_32f_C4CR(1.0f, pDst + 12, dstStep, roiRect);
                                break;
                        }

                        break;
                    case 4:
                        switch (dstBytesPerChannel)
                        {
                            // Float input is scaled from 0 to 1, and the AC4 fill then sets alpha
                            // to 255, so the resulting 8-bit pixel is fully opaque.
                            case 1:
                                status = Scale_32f8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                                if (dstIsAC4) Set_8u_C4CR(255, pDst + 3, dstStep, roiRect);
                                break;
                            case 2:
                                status = Scale_32f16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                if (dstIsAC4) Set_16u_C4CR(65535, pDst + 6, dstStep, roiRect);
                                break;
                            case 4:
                                status = Copy_32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                                if (dstIsAC4) Set_32f_C4CR(1.0f, pDst + 12, dstStep, roiRect);
                                break;
                        }

                        break;
                }

            else if (srcChannelCount == 4 && dstChannelCount == 3)
                switch (srcBytesPerChannel)
                {
                    // Without swapping, a Bgra32 source pixel (10, 20, 30, 40) copied to three
                    // 8-bit channels gives (10, 20, 30), in the same order.
                    case 1:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                // The AC4 source form skips the fourth channel, so alpha is
                                // dropped rather than folded into the colour values.
                                status = Copy_8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 2:
                                status = Scale_8u16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 4:
                                status = Scale_8u32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                                break;
                        }

                        break;
                    case 2:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                status = Scale_16u8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
                                break;
                            case 2:
                                // Rgba64 to Rgb48 lands here. Both formats are 16-bit, so the
                                // AC4-to-C3 copy keeps the first three values of each pixel and
                                // drops the fourth.
                                status = Copy_16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 4:
                                status = Scale_16u32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                        }

                        break;
                    case 4:
                        switch (dstBytesPerChannel)
                        {
                            case 1:
                                // The range 0 to 1 matches each other float-to-8-bit Scale call in
                                // Convert.
                                status = Scale_32f8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                                break;
                            case 2:
                                status = Scale_32f16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                            case 4:
                                status = Copy_32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                                break;
                        }

                        break;
                }

            else
                throw new NotImplementedException();
        }

        // An IppStatus failure from the chosen routine is returned rather than thrown, so callers
        // have to check the result themselves.
        return status;
    }

    /// <summary>
    /// Each read returns whatever s_InitStatus holds at that moment, and no initialization runs on
    /// access.
    /// </summary>
    public static IppStatus InitStatus => s_InitStatus;

    public static IppStatus GetCpuFeaturesStatus => s_GetCpuFeaturesStatus;

    /// <summary>
    /// Returns the IppCPUID value held in s_CpuFeatures, and no detection runs when it is read.
    /// </summary>
    public static IppCPUID CPUID => s_CpuFeatures;

    /// <summary>
    /// Maps a WPF pixel format to a format code. Formats not listed return IppFormat_Invalid, which
    /// has zero channels, so Convert throws for it.
    /// </summary>
    public static IppFormat GetIppFormat(this System.Windows.Media.PixelFormat pixelFormat)
    {
        // Each test uses the PixelFormat equality operator and the first match wins. Formats such
        // as Indexed8 or Bgr565 match nothing and reach the final return.
        if (pixelFormat == System.Windows.Media.PixelFormats.Gray8) return IppFormat.ippFormat_8u_C1;
        // Bgr24 and Rgb24 share one code, so channel order is lost here and callers must pass
        // swapChannels to Convert themselves.
        if (pixelFormat == System.Windows.Media.PixelFormats.Bgr24 ||
            pixelFormat == System.Windows.Media.PixelFormats.Rgb24) return IppFormat.ippFormat_8u_C3;
        // Bgr32 maps to plain C4, so Convert does not fill its fourth byte when converting from
        // three channels.
        if (pixelFormat == System.Windows.Media.PixelFormats.Bgr32) return IppFormat.ippFormat_8u_C4;
        // Premultiplied and straight alpha share one code, and Convert does not undo
        // premultiplication.
        if (pixelFormat == System.Windows.Media.PixelFormats.Bgra32 ||
            pixelFormat == System.Windows.Media.PixelFormats.Pbgra32) return IppFormat.ippFormat_8u_AC4;

        if (pixelFormat == System.Windows.Media.PixelFormats.Gray16) return IppFormat.ippFormat_16u_C1;
        // Rgb48 becomes 16u_C3, a three-channel code. Converting it to Rgba64 (16u_AC4) therefore
        // takes Convert's three-to-four path, which copies the colour and fills alpha with 65535
        // at byte offset 6.
        if (pixelFormat == System.Windows.Media.PixelFormats.Rgb48) return IppFormat.ippFormat_16u_C3;
        // Premultiplied and straight 16-bit alpha share 16u_AC4, in the same way as the 8-bit
        // alpha pair above.
        if (pixelFormat == System.Windows.Media.PixelFormats.Prgba64 || pixelFormat == System.Windows.Media.PixelFormats.Rgba64) return IppFormat.ippFormat_16u_AC4;

        if (pixelFormat == System.Windows.Media.PixelFormats.Gray32Float) return IppFormat.ippFormat_32f_C1;
        // Rgb128Float maps to C4, not AC4, so its fourth float is not treated as alpha.
        if (pixelFormat == System.Windows.Media.PixelFormats.Rgb128Float) return IppFormat.ippFormat_32f_C4;
        // Both float alpha formats become 32f_AC4, so Convert fills their fourth float with 1.0
        // when the source has three channels.
        if (pixelFormat == System.Windows.Media.PixelFormats.Prgba128Float || pixelFormat == System.Windows.Media.PixelFormats.Rgba128Float) return IppFormat.ippFormat_32f_AC4;

        // GetBytesPerChannel, GetChannelCount and GetBytesPerPixel each return 0 for this value,
        // and GetPixelFormat throws NotSupportedException for it.
        return IppFormat.IppFormat_Invalid;
    }

    /// <summary>
    /// Not the inverse of GetIppFormat. 8u_C4 returns Bgra32, which maps back to 8u_AC4, and 8u_C3
    /// always returns Rgb24. 16u_C4 and 16u_AC4 both return Rgba64. Formats not listed, including
    /// Invalid, throw NotSupportedException.
    /// </summary>
    public static System.Windows.Media.PixelFormat GetPixelFormat(this IppFormat pixelFormat)
    {
        // Only 8u, 16u and 32f codes are listed, in one, three or four channels, with 32f_C3 left
        // out. Codes for 16s, 32s, complex and two-channel formats, and 32f_C3, throw.
        switch (pixelFormat)
        {
            case IppFormat.ippFormat_8u_C1: return System.Windows.Media.PixelFormats.Gray8;
            case IppFormat.ippFormat_16u_C1: return System.Windows.Media.PixelFormats.Gray16;
            case IppFormat.ippFormat_32f_C1: return System.Windows.Media.PixelFormats.Gray32Float;
            // A round trip through GetIppFormat therefore turns Bgr24 into Rgb24 without
            // reordering any bytes.
            case IppFormat.ippFormat_8u_C3: return System.Windows.Media.PixelFormats.Rgb24;
            case IppFormat.ippFormat_16u_C3: return System.Windows.Media.PixelFormats.Rgb48;
            case IppFormat.ippFormat_8u_C4: return System.Windows.Media.PixelFormats.Bgra32;
            case IppFormat.ippFormat_16u_C4: return System.Windows.Media.PixelFormats.Rgba64;
            // Rgb128Float is the one four-channel WPF format returned here without alpha, which
            // matches how GetIppFormat maps it to plain C4.
            case IppFormat.ippFormat_32f_C4: return System.Windows.Media.PixelFormats.Rgb128Float;
            case IppFormat.ippFormat_8u_AC4: return System.Windows.Media.PixelFormats.Bgra32;
            case IppFormat.ippFormat_16u_AC4: return System.Windows.Media.PixelFormats.Rgba64;
            case IppFormat.ippFormat_32f_AC4: return System.Windows.Media.PixelFormats.Rgba128Float;
            // The exception message is the literal text "pixelFormat", not the value that failed
            // to match.
            default: throw new NotSupportedException("pixelFormat");
        }
    }

    /// <summary>
    /// Invalid gives 0. Any code not listed falls to 4, the same as the 32-bit cases.
    /// </summary>
    public static int GetBytesPerChannel(this IppFormat format)
    {
        // 8u codes give 1, 16u and 16s codes give 2, and the 32-bit cases give 4. Rgb48 (16u_C3)
        // therefore goes to Convert's 16-bit cases.
        switch (format)
        {
            case IppFormat.IppFormat_Invalid: return 0;
            case IppFormat.ippFormat_8u_C1:
            case IppFormat.ippFormat_8u_C2:
            case IppFormat.ippFormat_8u_C3:
            case IppFormat.ippFormat_8u_C4:
            case IppFormat.ippFormat_8u_AC4: return 1;
            case IppFormat.ippFormat_16u_C1:
            case IppFormat.ippFormat_16s_C1:
            case IppFormat.ippFormat_16u_C2:
            case IppFormat.ippFormat_16s_C2:
            case IppFormat.ippFormat_16u_C3:
            case IppFormat.ippFormat_16s_C3:
            case IppFormat.ippFormat_16u_C4:
            case IppFormat.ippFormat_16s_C4:
            case IppFormat.ippFormat_16u_AC4:
            case IppFormat.ippFormat_16s_AC4: return 2;
            case IppFormat.ippFormat_32s_C1:
            case IppFormat.ippFormat_32f_C1:
            case IppFormat.ippFormat_32sc_C1:
            case IppFormat.ippFormat_32fc_C1:
            case IppFormat.ippFormat_32s_C2:
            case IppFormat.ippFormat_32f_C2:
            case IppFormat.ippFormat_32sc_C2:
            case IppFormat.ippFormat_32fc_C2:
            case IppFormat.ippFormat_32s_C3:
            case IppFormat.ippFormat_32f_C3:
            case IppFormat.ippFormat_32sc_C3:
            case IppFormat.ippFormat_32fc_C3:
            case IppFormat.ippFormat_32s_C4:
            case IppFormat.ippFormat_32f_C4:
            case IppFormat.ippFormat_32sc_C4:
            case IppFormat.ippFormat_32fc_C4:
            case IppFormat.ippFormat_32s_AC4:
            case IppFormat.ippFormat_32f_AC4:
            case IppFormat.ippFormat_32sc_AC4:
            case IppFormat.ippFormat_32fc_AC4: return 4;
            default: return 4;
        }
    }

    /// <summary>
    /// Only the 8u, 16u, 16s and 32f alpha forms count here. HasAlpha also accepts 32s, 32sc and
    /// 32fc AC4, so the two can disagree.
    /// </summary>
    public static bool IsAC4(this IppFormat format)
    {
        // Convert reads this through dstIsAC4. A true result selects map entry 3 and the alpha
        // fill, and a false result leaves the fourth channel as the copy or swap wrote it.
        return format == IppFormat.ippFormat_8u_AC4 ||
               format == IppFormat.ippFormat_16u_AC4 ||
               format == IppFormat.ippFormat_16s_AC4 ||
               format == IppFormat.ippFormat_32f_AC4;
    }

    /// <summary>
    /// Returns the single-channel format of the same depth and type. Complex 32sc and 32fc formats,
    /// and Invalid, give IppFormat_Invalid.
    /// </summary>
    public static IppFormat GetChannelFormat(this IppFormat format)
    {
        // The depth and signedness prefix is kept and only the channel suffix drops to C1. For
        // example, 16s_AC4 gives 16s_C1 and 32f_C3 gives 32f_C1.
        switch (format)
        {
            case IppFormat.ippFormat_8u_C1:
            case IppFormat.ippFormat_8u_C2:
            case IppFormat.ippFormat_8u_C3:
            case IppFormat.ippFormat_8u_C4:
            case IppFormat.ippFormat_8u_AC4: return IppFormat.ippFormat_8u_C1;
            case IppFormat.ippFormat_16u_C1:
            case IppFormat.ippFormat_16u_C2:
            case IppFormat.ippFormat_16u_C3:
            case IppFormat.ippFormat_16u_C4:
            case IppFormat.ippFormat_16u_AC4: return IppFormat.ippFormat_16u_C1;
            case IppFormat.ippFormat_16s_C1:
            case IppFormat.ippFormat_16s_C2:
            case IppFormat.ippFormat_16s_C3:
            case IppFormat.ippFormat_16s_C4:
            case IppFormat.ippFormat_16s_AC4: return IppFormat.ippFormat_16s_C1;
            case IppFormat.ippFormat_32s_C1:
            case IppFormat.ippFormat_32s_C2:
            case IppFormat.ippFormat_32s_C3:
            case IppFormat.ippFormat_32s_C4:
            case IppFormat.ippFormat_32s_AC4: return IppFormat.ippFormat_32s_C1;
            case IppFormat.ippFormat_32f_C1:
            case IppFormat.ippFormat_32f_C2:
            case IppFormat.ippFormat_32f_C3:
            case IppFormat.ippFormat_32f_C4:
            case IppFormat.ippFormat_32f_AC4: return IppFormat.ippFormat_32f_C1;
            default: return IppFormat.IppFormat_Invalid;
        }
    }

    /// <summary>
    /// Invalid gives 0. Every AC4 code and any code not listed falls to 4, since AC4 buffers store
    /// four channels.
    /// </summary>
    public static int GetChannelCount(this IppFormat format)
    {
        // Bgra32 (8u_AC4) gives 4 here, which is why Convert handles Bgra32 to Rgb24 as a
        // four-to-three conversion.
        switch (format)
        {
            case IppFormat.IppFormat_Invalid: return 0;
            case IppFormat.ippFormat_8u_C1:
            case IppFormat.ippFormat_16u_C1:
            case IppFormat.ippFormat_16s_C1:
            case IppFormat.ippFormat_32s_C1:
            case IppFormat.ippFormat_32f_C1:
            case IppFormat.ippFormat_32sc_C1:
            case IppFormat.ippFormat_32fc_C1: return 1;
            case IppFormat.ippFormat_8u_C2:
            case IppFormat.ippFormat_16u_C2:
            case IppFormat.ippFormat_16s_C2:
            case IppFormat.ippFormat_32s_C2:
            case IppFormat.ippFormat_32f_C2:
            case IppFormat.ippFormat_32sc_C2:
            case IppFormat.ippFormat_32fc_C2: return 2;
            case IppFormat.ippFormat_8u_C3:
            case IppFormat.ippFormat_16u_C3:
            case IppFormat.ippFormat_16s_C3:
            case IppFormat.ippFormat_32s_C3:
            case IppFormat.ippFormat_32f_C3:
            case IppFormat.ippFormat_32sc_C3:
            case IppFormat.ippFormat_32fc_C3: return 3;
            default: return 4;
        }
    }

    /// <summary>
    /// Equals channel count times bytes per channel, for example 16u_C3 is 3 × 2 = 6. AC4 counts
    /// the unused fourth channel, so 8u_AC4 is 4. Invalid and unlisted codes give 0.
    /// </summary>
    public static int GetBytesPerPixel(this IppFormat format)
    {
        // Each size is written out by hand rather than computed from GetChannelCount and
        // GetBytesPerChannel, so a change to either of those must be repeated here. Codes that are
        // not listed give 0 here but 4 from those two helpers.
        switch (format)
        {
            case IppFormat.ippFormat_8u_C1: return 1;
            case IppFormat.ippFormat_16u_C1: return 2;
            case IppFormat.ippFormat_16s_C1: return 2;
            case IppFormat.ippFormat_32s_C1: return 4;
            case IppFormat.ippFormat_32f_C1: return 4;
            case IppFormat.ippFormat_32sc_C1: return 4;
            case IppFormat.ippFormat_32fc_C1: return 4;
            case IppFormat.ippFormat_8u_C2: return 2;
            case IppFormat.ippFormat_16u_C2: return 4;
            case IppFormat.ippFormat_16s_C2: return 4;
            case IppFormat.ippFormat_32s_C2: return 8;
            case IppFormat.ippFormat_32f_C2: return 8;
            case IppFormat.ippFormat_32sc_C2: return 8;
            case IppFormat.ippFormat_32fc_C2: return 8;
            // 8u_C3 gives 3, so a Bgr24 row 100 pixels wide needs a step of at least 300 bytes.
            case IppFormat.ippFormat_8u_C3: return 3;
            case IppFormat.ippFormat_16u_C3: return 6;
            case IppFormat.ippFormat_16s_C3: return 6;
            case IppFormat.ippFormat_32s_C3: return 12;
            case IppFormat.ippFormat_32f_C3: return 12;
            case IppFormat.ippFormat_32sc_C3: return 12;
            case IppFormat.ippFormat_32fc_C3: return 12;
            case IppFormat.ippFormat_8u_C4: return 4;
            case IppFormat.ippFormat_16u_C4: return 8;
            case IppFormat.ippFormat_16s_C4: return 8;
            case IppFormat.ippFormat_32s_C4: return 16;
            case IppFormat.ippFormat_32f_C4: return 16;
            case IppFormat.ippFormat_32sc_C4: return 16;
            case IppFormat.ippFormat_32fc_C4: return 16;
            // 8u_AC4 gives 4, the same as 8u_C4, so Bgra32 and Bgr32 pixels take the same number
            // of bytes.
            case IppFormat.ippFormat_8u_AC4: return 4;
            case IppFormat.ippFormat_16u_AC4: return 8;
            case IppFormat.ippFormat_16s_AC4: return 8;
            case IppFormat.ippFormat_32s_AC4: return 16;
            case IppFormat.ippFormat_32f_AC4: return 16;
            case IppFormat.ippFormat_32sc_AC4: return 16;
            case IppFormat.ippFormat_32fc_AC4: return 16;
            default: return 0;
        }
    }

    /// <summary>
    /// True for each AC4 code, including the 32s and complex ones that IsAC4 leaves out. Convert
    /// does not call this method and relies on IsAC4 alone.
    /// </summary>
    public static bool HasAlpha(this IppFormat format)
    {
        return format is IppFormat.ippFormat_8u_AC4 or IppFormat.ippFormat_16u_AC4 or
            IppFormat.ippFormat_16s_AC4 or IppFormat.ippFormat_32s_AC4 or IppFormat.ippFormat_32f_AC4 or
            IppFormat.ippFormat_32sc_AC4 or IppFormat.ippFormat_32fc_AC4;
    }

    public static string GetString(this IppFormat format)
    {
        // Strips the prefix for display, for example "ippFormat_16u_C3" becomes "16u_C3". The
        // match is case-sensitive, so "IppFormat_Invalid" is returned whole.
        return format.ToString().Replace("ippFormat_", string.Empty);
    }
}
