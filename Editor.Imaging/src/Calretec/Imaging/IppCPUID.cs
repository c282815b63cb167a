/*
 * CPU feature bits that combine with OR into one ulong. A feature set is tested with a mask or
 * HasFlag.
 */
using System;

namespace Calretec.Imaging;

/// <summary>
/// Make enums semantics match C++ version
/// </summary>
[Flags]
public enum IppCPUID : ulong
{
	ippCPUID_MMX = 1UL,
	ippCPUID_SSE = 2UL,
	ippCPUID_SSE2 = 4UL,
	ippCPUID_SSE3 = 8UL,
	ippCPUID_SSSE3 = 0x10UL,
	ippCPUID_MOVBE = 0x20UL,
	ippCPUID_SSE41 = 0x40UL,
	ippCPUID_SSE42 = 0x80UL,
	ippCPUID_AVX = 0x100UL,
	/// <summary>
	/// Unlike its neighbours, this name has no CPUID prefix, but it is still a single bit.
	/// </summary>
	ippAVX_ENABLEDBYOS = 0x200UL,
	ippCPUID_AES = 0x400UL,
	ippCPUID_CLMUL = 0x800UL,
	ippCPUID_ABR = 0x1000UL,
	ippCPUID_RDRAND = 0x2000UL,
	ippCPUID_F16C = 0x4000UL,
	ippCPUID_AVX2 = 0x8000UL,
	ippCPUID_ADCOX = 0x10000UL,
	ippCPUID_RDSEED = 0x20000UL,
	ippCPUID_PREFETCHW = 0x40000UL,
	ippCPUID_SHA = 0x80000UL,
	ippCPUID_AVX512F = 0x100000UL,
	ippCPUID_AVX512CD = 0x200000UL,
	ippCPUID_AVX512ER = 0x400000UL,
	ippCPUID_AVX512PF = 0x800000UL,
	ippCPUID_AVX512BW = 0x1000000UL,
	ippCPUID_AVX512DQ = 0x2000000UL,
	ippCPUID_AVX512VL = 0x4000000UL,
	ippCPUID_AVX512VBMI = 0x8000000UL,
	/// <summary>
	/// KNC jumps to bit 31, so bits 28 to 30 have no name.
	/// </summary>
	ippCPUID_KNC = 0x80000000UL
}
