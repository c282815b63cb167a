/*
 * Owns a 64-byte-aligned native buffer of Count + 2 four-float entries that sample four scalar
 * functions, or four 1D tables, at x = index/Count, one per channel. Initialize fills every entry,
 * or bisects recursively and fills smooth stretches linearly. Interpolate reads one entry pair for
 * all channels, or a separate pair per channel. The last entry repeats entry Count, so a lookup at
 * 1.0 can read index + 1. Releasing the handle frees the buffer.
 */
using Microsoft.Win32.SafeHandles;
namespace Calretec.Imaging;
public class dng_4d_table : SafeHandleZeroOrMinusOneIsInvalid {
	public const int kMinTableSize = 0x200;
	readonly int fCount;
	public dng_4d_table(int count = 4096) : base(ownsHandle: true) {
		fCount = count;
		// Count must be a power of two and at least kMinTableSize, which keeps the bisection
		// midpoints in Refine integral.
		if (count < kMinTableSize) {
			throw new ArgumentException(bb.mr(1699755916), bb.mr(1699755952));
		}
		if ((count & count - 1) != 0) {
			throw new ArgumentException(bb.mr(1699755916), bb.mr(1699755845));
		}

		var size = (fCount + 2) * 4 * 4;
		var memory = AlignedNative.Alloc(size, 64);
		AlignedNative.Clear(memory, (nuint)size);
		this.SetHandle(memory);
	}
	public dng_4d_table(dng_1d_table t1, dng_1d_table t2, dng_1d_table t3, dng_1d_table t4) : base(ownsHandle: true) {
		fCount = t1.Count;
		if (t1.Count < kMinTableSize) {
			throw new ArgumentException(bb.mr(1699755916), bb.mr(1699755952));
		}
		if ((t1.Count & t1.Count - 1) != 0) {
			throw new ArgumentException(bb.mr(1699755916), bb.mr(1699755845));
		}
		if (t1.Count != t2.Count || t1.Count != t3.Count || t1.Count != t4.Count) {
			throw new ArgumentException(bb.mr(1699755878), bb.mr(1699755881));
		}

		var memory = AlignedNative.Alloc((fCount + 2) * 4 * 4, 64);
		this.SetHandle(memory);
		// This reads entries 0 through Count of each 1D table.
		for (var index = 0; index <= fCount; index++) {
			this[index] = new(t1[index], t2[index], t3[index], t4[index]);
		}

		this[fCount + 1] = this[fCount];
	}
	protected override bool ReleaseHandle() {
		AlignedNative.Free(this.handle);
		return true;
	}
	public int Count => fCount;
	public unsafe void Initialize(dng_1d_function f1, dng_1d_function f2, dng_1d_function f3, dng_1d_function f4, bool subSample = false) {
		var table = (float4 *)this.handle;
		if (subSample) {
			*table = new((float)f1.Evaluate(0d), (float)f2.Evaluate(0d), (float)f3.Evaluate(0d), (float)f4.Evaluate(0d));
			table[fCount] = new((float)f1.Evaluate(1d), (float)f2.Evaluate(1d), (float)f3.Evaluate(1d), (float)f4.Evaluate(1d));
			var delta = table[fCount] - *table;
			delta = delta.Abs();
			// Only the X component sets the tolerance, and that tolerance is used for all four
			// channels.
			var tolerance = (delta.Max(1f) / 256f);
			Refine(f1, f2, f3, f4, 0, fCount, tolerance.X);
		} else {
			for (var index = 0; index <= fCount; index++) {
				var t = index / (double)fCount;
				var v1 = (float)f1.Evaluate(t);
				var v2 = (float)f2.Evaluate(t);
				var v3 = (float)f3.Evaluate(t);
				var v4 = (float)f4.Evaluate(t);
				table[index] = new(v1, v2, v3, v4);
			}
		}

		table[fCount + 1] = table[fCount];
	}
	public unsafe float4 Interpolate(float x) {
		var table = (float4 *)this.handle;
		// x must lie in [0, 1]. With Count 4096, x = 0.5 reads entries 2048 and 2049 at fraction
		// 0.
		var position = (double)x * fCount;
		var index = (int)position;
		var fraction = (float)(position - index);
		return table[index].Lerp(table[index + 1], fraction);
	}
	public unsafe float4 Interpolate(float x, float y, float z, float w) {
		var table = (float *)this.handle;
		int ix, iy, iz, iw;
		var scaledX = x * fCount;
		var scaledY = y * fCount;
		var scaledZ = z * fCount;
		var scaledW = (double)w * fCount;
		ix = (int)scaledX;
		iy = (int)scaledY;
		iz = (int)scaledZ;
		iw = (int)scaledW;
		var fx = scaledX - ix;
		var fy = scaledY - iy;
		var fz = scaledZ - iz;
		var fw = (float)scaledW - iw;
		// Channel k of entry i sits at float offset 4·i + k. The expression ix + 1 << 2 parses as
		// (ix + 1) << 2 because + binds tighter than <<.
		double t0 = MathHelper.Lerp(table[ix << 2], table[ix + 1 << 2], fx);
		var t1 = MathHelper.Lerp(table[(iy << 2) + 1], table[(iy + 1 << 2) + 1], fy);
		var t2 = MathHelper.Lerp(table[(iz << 2) + 2], table[(iz + 1 << 2) + 2], fz);
		var t3 = MathHelper.Lerp(table[(iw << 2) + 3], table[(iw + 1 << 2) + 3], fw);
		double b = t1, c = t2, d = t3;
		return new((float)t0, (float)b, (float)c, (float)d);
	}
	public nint Table => this.handle;

	public unsafe float4 this[int index] { get => ((float4 *)this.handle)[index]; set => ((float4 *)this.handle)[index] = value; }

	private unsafe void Refine(dng_1d_function f1, dng_1d_function f2, dng_1d_function f3, dng_1d_function f4, int i0, int i, float tolerance) {
		var table = (float4 *)this.handle;
		var span = i - i0;
		// Spans wider than Count/256 (16 for 4096) are always split. Narrower ones split only if
		// some channel changes by more than the tolerance between the ends; otherwise the interior
		// is filled linearly.
		var split = span > fCount >> 8;
		if (!split) {
			var dr = (table [i] - table [i0]).Abs();
			if (dr.X > tolerance || dr.Y > tolerance || dr.Z	> tolerance || dr.W	> tolerance) {
				split = true;
			}
		}

		if (split) {
			var im = i0 + i >> 1;
			var t = im / (double)fCount;
			table [im] = new((float)f1.Evaluate(t), (float)f2.Evaluate(t), (float)f3.Evaluate(t), (float)f4.Evaluate(t));
			// At span 2 the midpoint is the only interior entry, so recursion stops once it is
			// evaluated.
			if (span <= 2) {
				return;
			}

			Refine(f1, f2, f3, f4, i0, im, tolerance);
			Refine(f1, f2, f3, f4, im, i, tolerance);
		} else {
			var value = table [i0];
			var slope = (table [i] - value) / span;
			for (var j = i0 + 1; j < i; j++) {
				value += slope;
				table [j] = value;
			}
		}
	}
}
