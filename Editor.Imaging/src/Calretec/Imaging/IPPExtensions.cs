/*
 * Extends the IPP wrapper class with a static constructor that records the results of library
 * initialization and the CPU feature query, and with composite pixel conversions built from pairs
 * of lower-level IPP calls. Most helpers allocate a temporary IppImage sized from the ROI and run
 * one step from the source into it. Only when that step returns ippStsOk do they run the second
 * step from the temporary into the destination, and they return whichever status came last. The
 * 4-channel Powx helpers instead treat the image as single-channel with a widened ROI, and
 * SwapChannels_8u16u_C3R works directly in the destination. Temporaries live only inside each
 * call, so callers own just the source and destination buffers.
 */
using System.Collections.Generic;
using System.Windows;

namespace Calretec.Imaging {
    // ――――――――――――――――――――
    // IPP (Intel Integrated Performance Primitives) Wrapper Library
    // ――――――――――――――――――――
    public static partial class IPP {
        #region Static Constructor and Module Loading

        /// <summary>
        /// Runs once, before the first use of any IPP member. The results of Init and
        /// GetCpuFeatures are stored in static fields instead of being acted on here, so a non-OK
        /// status does not by itself stop the class from initializing; whoever reads those fields
        /// must check them.
        /// </summary>
        static IPP() {
            // The module list is created before Init is called, so it already exists while Init
            // runs.
            s_LoadedModules = new List<string>();
            s_InitStatus = Init();

            ulong cpufeatures = 0;
            // GetCpuFeatures reports the feature mask through the out parameter as a raw 64-bit
            // value. Its own return status is kept separately, so callers can tell a failed query
            // apart from an empty mask.
            s_GetCpuFeaturesStatus = GetCpuFeatures(out cpufeatures);
            // The raw mask is cast directly to IppCPUID, with no filtering of its bits.
            s_CpuFeatures = (IppCPUID)cpufeatures;
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Raises every float of a 4-channel image to the power b by treating each pixel row as a
        /// single-channel row four times as wide. This works because the operation acts on each
        /// value independently, so channel boundaries do not matter. The X offset and width are
        /// multiplied by 4, while Y and height stay. The steps pass through unchanged, since a row
        /// still spans the same bytes. Example: roiRect (X=10, Y=5, W=20, H=8) becomes (40, 5, 80,
        /// 8).
        /// </summary>
        public static IppStatus Powx_32f_C4R_A11(
            nint pA, int aStep, float b, nint pDst, int dstStep, Int32Rect roiRect) {
            return Powx_32f_C1R_A11(pA, aStep, b, pDst, dstStep,
                new Int32Rect(roiRect.X * 4, roiRect.Y, roiRect.Width * 4, roiRect.Height));
        }
        /// <summary>
        /// Same widening as Powx_32f_C4R_A11, forwarding to the A21 single-channel variant; only
        /// the callee differs.
        /// </summary>
        public static IppStatus Powx_32f_C4R_A21(
            nint pA, int aStep, float b, nint pDst, int dstStep, Int32Rect roiRect) {
            return Powx_32f_C1R_A21(pA, aStep, b, pDst, dstStep,
                new Int32Rect(roiRect.X * 4, roiRect.Y, roiRect.Width * 4, roiRect.Height));
        }
        /// <summary>
        /// Same widening again, forwarding to the A24 single-channel variant.
        /// </summary>
        public static IppStatus Powx_32f_C4R_A24(
            nint pA, int aStep, float b, nint pDst, int dstStep, Int32Rect roiRect) {
            return Powx_32f_C1R_A24(pA, aStep, b, pDst, dstStep,
                new Int32Rect(roiRect.X * 4, roiRect.Y, roiRect.Width * 4, roiRect.Height));
        }
        /// <summary>
        /// Turns a 3-channel 8u image into a 4-channel 16u image in two passes. Copy_8u_C3AC4R
        /// first lays the three channels out in a 4-channel 8u temporary. Scale_8u16u_C4R then
        /// widens that 4-channel temporary into pDst.
        /// </summary>
        public static IppStatus Scale_8u16u_C3AC4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // The temporary matches the ROI size and the intermediate format. The using block
            // disposes it on every exit path, including when the first step fails and when either
            // call throws.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C4)) {
                IppStatus status = Copy_8u_C3AC4R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                // Any status other than ippStsOk, warnings included, skips the scaling step and is
                // returned unchanged, so pDst is not touched when the copy fails.
                if (status == IppStatus.ippStsOk) {
                    status = Scale_8u16u_C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                // On success this is the status of the second step; otherwise it is the status of
                // the first.
                return status;
            }
        }
        /// <summary>
        /// The order is reversed compared with Scale_8u16u_C3AC4R. The depth reduction happens
        /// first, while the data is still 3-channel, into an 8u C3 temporary. Only then is the
        /// result spread into the 4-channel destination. The hint goes only to Scale_16u8u_C3R and
        /// defaults to ippAlgHintAccurate.
        /// </summary>
        public static IppStatus Scale_16u8u_C3AC4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect,
            IppHintAlgorithm hint = IppHintAlgorithm.ippAlgHintAccurate) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C3)) {
                IppStatus status = Scale_16u8u_C3R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect, hint);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_C3AC4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// Same copy-then-scale shape as Scale_8u16u_C3AC4R, with a 32f destination. vmin and vmax,
        /// defaulting to 0 and 1, are passed only to the scaling step and bound the float range it
        /// uses.
        /// </summary>
        public static IppStatus Scale_8u32f_C3AC4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect,
            float vmin = 0, float vmax = 1) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C4)) {
                IppStatus status = Copy_8u_C3AC4R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_8u32f_C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect, vmin, vmax);
                }
                return status;
            }
        }
        /// <summary>
        /// Reduces the data to 8u while it is still 3-channel, then copies it into the 4-channel
        /// destination; here vmin and vmax give the float range being mapped down to 8 bits. In
        /// this group and the AC4C3 group, the channel copy always runs on the 8u or 16u side of
        /// the conversion, never on the 32f data.
        /// </summary>
        public static IppStatus Scale_32f8u_C3AC4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect,
            float vmin = 0, float vmax = 1) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C3)) {
                IppStatus status = Scale_32f8u_C3R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect, vmin, vmax);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_C3AC4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// 16u form of the copy-then-scale pattern: channels are first laid out in a 16u C4
        /// temporary, then widened to 32f. This helper takes no range arguments.
        /// </summary>
        public static IppStatus Scale_16u32f_C3AC4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C4)) {
                IppStatus status = Copy_16u_C3AC4R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_16u32f_C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// Scales the 3-channel float data down to a 16u C3 temporary, then copies it into the
        /// 4-channel 16u destination.
        /// </summary>
        public static IppStatus Scale_32f16u_C3AC4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C3)) {
                IppStatus status = Scale_32f16u_C3R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_16u_C3AC4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        // ―＞AC4C3
        public static IppStatus Scale_8u16u_AC4C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Works in the opposite direction to the C3AC4R group. Copy_8u_AC4C3R takes three
            // channels of the 4-channel source into an 8u C3 temporary, and only those three are
            // then widened to 16u, so the fourth source channel never reaches pDst.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C3)) {
                IppStatus status = Copy_8u_AC4C3R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_8u16u_C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_16u8u_AC4C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect,
            IppHintAlgorithm hint = IppHintAlgorithm.ippAlgHintAccurate) {
            // Scales all four channels down to 8u first, because the 4-channel scale runs before a
            // channel is dropped. Copy_8u_AC4C3R then writes three channels into pDst. The hint
            // goes to the scaling step only.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C4)) {
                IppStatus status = Scale_16u8u_C4R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect, hint);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_AC4C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_8u32f_AC4C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect,
            float vmin = 0, float vmax = 1) {
            // Drops to three channels at 8u in a C3 temporary, then widens them to 32f with the
            // given vmin and vmax.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C3)) {
                IppStatus status = Copy_8u_AC4C3R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_8u32f_C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect, vmin, vmax);
                }
                return status;
            }
        }
        public static IppStatus Scale_32f8u_AC4C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect,
            float vmin = 0, float vmax = 1) {
            // Converts all four float channels to 8u with vmin and vmax, then keeps three of them
            // when copying into the 3-channel destination.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C4)) {
                IppStatus status = Scale_32f8u_C4R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect, vmin, vmax);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_AC4C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_16u32f_AC4C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Copies three of the four 16u channels into a 16u C3 temporary, then widens them to
            // 32f.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C3)) {
                IppStatus status = Copy_16u_AC4C3R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_16u32f_C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_32f16u_AC4C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Scales four float channels to 16u in a C4 temporary, then copies three of them into
            // pDst.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C4)) {
                IppStatus status = Scale_32f16u_C4R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_16u_AC4C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        // ―＞CxC1
        public static IppStatus Scale_8u16u_C3C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Reduces a 3-channel 8u source to one channel with Copy_8u_C3C1R into an 8u C1
            // temporary, then widens that single plane to 16u in pDst. Which channel is taken is
            // decided by Copy_8u_C3C1R and the pointer it receives, not by this method.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Copy_8u_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_8u16u_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_8u16u_C4C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Same as Scale_8u16u_C3C1R but with a 4-channel source, so srcStep must describe
            // 4-channel rows.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Copy_8u_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_8u16u_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_8u32f_C3C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Extracts one 8u channel, then widens it to 32f. No range is passed here, so
            // Scale_8u32f_C1R applies its own.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Copy_8u_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_8u32f_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_8u32f_C4C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // 4-channel source counterpart of Scale_8u32f_C3C1R.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Copy_8u_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_8u32f_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_16u32f_C3C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Extracts one channel at 16u into a 16u C1 temporary, then widens it to 32f.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Copy_16u_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_16u32f_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_16u32f_C4C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // 4-channel source counterpart of Scale_16u32f_C3C1R.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Copy_16u_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_16u32f_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_16u8u_C3C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Extracts one 16u channel, then narrows it to 8u. Unlike Scale_16u8u_C1C3R, no hint
            // is passed, so the choice of hint is left to Scale_16u8u_C1R.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Copy_16u_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_16u8u_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_16u8u_C4C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // 4-channel source counterpart of Scale_16u8u_C3C1R, again passing no hint.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Copy_16u_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_16u8u_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_32f8u_C3C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // In this group the channel is extracted on the source side, so for float sources the
            // temporary is 32f C1. For a 100 by 50 ROI it holds at least 20000 bytes, four per
            // value, before the plane is narrowed to 8u.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Copy_32f_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_32f8u_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_32f8u_C4C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // 4-channel float source; otherwise the same as Scale_32f8u_C3C1R.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Copy_32f_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_32f8u_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_32f16u_C3C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Extracts one float channel into a 32f C1 temporary, then narrows it to 16u.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Copy_32f_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_32f16u_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_32f16u_C4C1R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // 4-channel source counterpart of Scale_32f16u_C3C1R.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Copy_32f_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Scale_32f16u_C1R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        // C1―＞CxCy
        public static IppStatus Scale_8u16u_C1C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // The reverse of the CxC1 group. The single source plane is first converted to the
            // destination depth in a C1 temporary, and Copy_16u_C1C3R then places it into pDst. In
            // this group the copy always runs at the destination depth.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Scale_8u16u_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_16u_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_8u16u_C1C4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Same, but the converted plane is placed into a 4-channel 16u destination, so dstStep
            // must describe 4-channel rows.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Scale_8u16u_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_16u_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_8u32f_C1C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Widens the 8u plane into a 32f C1 temporary, then copies it into the 3-channel float
            // destination.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Scale_8u32f_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_32f_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_8u32f_C1C4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // 4-channel destination counterpart of Scale_8u32f_C1C3R.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Scale_8u32f_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_32f_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_16u32f_C1C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Widens a 16u plane to 32f, then places it into a 3-channel float destination.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Scale_16u32f_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_32f_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_16u32f_C1C4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // 4-channel destination counterpart of Scale_16u32f_C1C3R.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Scale_16u32f_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_32f_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_16u8u_C1C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Passes ippAlgHintAccurate explicitly. There is no hint parameter, so callers cannot
            // choose a different one.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Scale_16u8u_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect,
                    IppHintAlgorithm.ippAlgHintAccurate);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_16u8u_C1C4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Uses the same fixed ippAlgHintAccurate, with a 4-channel 8u destination.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Scale_16u8u_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect,
                    IppHintAlgorithm.ippAlgHintAccurate);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_32f8u_C1C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Narrows the float plane into an 8u C1 temporary before copying it into the 3-channel
            // destination.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Scale_32f8u_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_32f8u_C1C4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // 4-channel destination counterpart of Scale_32f8u_C1C3R.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Scale_32f8u_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_32f16u_C1C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // Narrows the float plane to 16u, then copies it into a 3-channel 16u destination.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Scale_32f16u_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_16u_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        public static IppStatus Scale_32f16u_C1C4R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            // 4-channel destination counterpart of Scale_32f16u_C1C3R.
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Scale_32f16u_C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_16u_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// Chains a CxC1 helper with a C1-to-C3 copy, so two temporaries are alive at once:
        /// Scale_8u16u_C3C1R allocates its own 8u C1 plane inside, while this method holds a 16u C1
        /// plane for the result. Example: for a 100 by 50 ROI the inner plane holds at least 5000
        /// bytes and the outer at least 10000. The single converted channel, chosen by the inner
        /// extraction, is then copied into the 3-channel 16u destination.
        /// </summary>
        public static IppStatus Scale_8u16u_C3CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Scale_8u16u_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_16u_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// Extracts and widens to 32f through Scale_8u32f_C3C1R, holding the 32f plane here until
        /// it is copied into the 3-channel float destination.
        /// </summary>
        public static IppStatus Scale_8u32f_C3CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Scale_8u32f_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_32f_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// Same chain for 16u to 32f, via Scale_16u32f_C3C1R.
        /// </summary>
        public static IppStatus Scale_16u32f_C3CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Scale_16u32f_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_32f_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// Same chain, narrowing 16u to 8u. No hint can be passed along, because Scale_16u8u_C3C1R
        /// takes none.
        /// </summary>
        public static IppStatus Scale_16u8u_C3CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Scale_16u8u_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// Same chain from float to 8u. The inner helper uses a 32f C1 plane, so this path holds a
        /// float temporary and an 8u temporary at the same time.
        /// </summary>
        public static IppStatus Scale_32f8u_C3CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Scale_32f8u_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// Same chain from float to 16u, ending in Copy_16u_C1C3R.
        /// </summary>
        public static IppStatus Scale_32f16u_C3CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Scale_32f16u_C3C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_16u_C1C3R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// 4-channel form of the chain: Scale_8u16u_C4C1R extracts and widens one channel, and
        /// Copy_16u_C1C4R writes it into the 4-channel destination.
        /// </summary>
        public static IppStatus Scale_8u16u_C4CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Scale_8u16u_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_16u_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// 4-channel chain from 8u to 32f.
        /// </summary>
        public static IppStatus Scale_8u32f_C4CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Scale_8u32f_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_32f_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// 4-channel chain from 16u to 32f.
        /// </summary>
        public static IppStatus Scale_16u32f_C4CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_32f_C1)) {
                IppStatus status = Scale_16u32f_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_32f_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// 4-channel chain from 16u to 8u, again with no hint available.
        /// </summary>
        public static IppStatus Scale_16u8u_C4CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Scale_16u8u_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// 4-channel chain from float to 8u, holding a 32f plane and an 8u plane at once.
        /// </summary>
        public static IppStatus Scale_32f8u_C4CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_8u_C1)) {
                IppStatus status = Scale_32f8u_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_8u_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// 4-channel chain from float to 16u.
        /// </summary>
        public static IppStatus Scale_32f16u_C4CR(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect) {
            using (IppImage tmp = new IppImage(roiRect, IppFormat.ippFormat_16u_C1)) {
                IppStatus status = Scale_32f16u_C4C1R(
                    pSrc, srcStep, tmp, tmp.Stride, roiRect);
                if (status == IppStatus.ippStsOk) {
                    status = Copy_16u_C1C4R(
                        tmp, tmp.Stride, pDst, dstStep, roiRect);
                }
                return status;
            }
        }
        /// <summary>
        /// Needs no temporary: the widened 16u data is written straight into pDst and then
        /// reordered there in place. dstOrder gives, for each destination channel, the index of the
        /// channel to take, so {2, 1, 0} reverses the order of the three channels. If the scaling
        /// succeeds but the swap fails, pDst keeps the scaled but unswapped data, and the swap
        /// status is returned.
        /// </summary>
        public static IppStatus SwapChannels_8u16u_C3R(
            nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect,
            int[] dstOrder) {
            IppStatus status = Scale_8u16u_C3R(
                pSrc, srcStep, pDst, dstStep, roiRect);
            if (status == IppStatus.ippStsOk) {
                // The in-place swap receives only the destination pointer and step, so it must run
                // after the scale has filled pDst.
                status = SwapChannels_16u_C3IR(
                    pDst, dstStep, roiRect, dstOrder);
            }
            return status;
        }
        #endregion
    }
}
