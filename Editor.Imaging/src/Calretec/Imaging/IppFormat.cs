/*
 * Image formats are numbered in blocks of seven, one block per channel layout in the order C1, C2,
 * C3, C4, AC4. Within each block the depths run 8u, 16u, 16s, 32s, 32f, 32sc, 32fc. So 32f_C4 is 3
 * × 7 + 4 + 1 = 26.
 */
namespace Calretec.Imaging;

/// <summary>
/// Make enums semantics match C++ version
/// </summary>
public enum IppFormat : uint
{
	IppFormat_Invalid = 0u,
	ippFormat_8u_C1 = 1u,
	ippFormat_16u_C1 = 2u,
	ippFormat_16s_C1 = 3u,
	ippFormat_32s_C1 = 4u,
	ippFormat_32f_C1 = 5u,
	ippFormat_32sc_C1 = 6u,
	ippFormat_32fc_C1 = 7u,
	ippFormat_8u_C2 = 8u,
	ippFormat_16u_C2 = 9u,
	ippFormat_16s_C2 = 10u,
	ippFormat_32s_C2 = 11u,
	ippFormat_32f_C2 = 12u,
	ippFormat_32sc_C2 = 13u,
	ippFormat_32fc_C2 = 14u,
	ippFormat_8u_C3 = 15u,
	ippFormat_16u_C3 = 16u,
	ippFormat_16s_C3 = 17u,
	ippFormat_32s_C3 = 18u,
	ippFormat_32f_C3 = 19u,
	ippFormat_32sc_C3 = 20u,
	ippFormat_32fc_C3 = 21u,
	ippFormat_8u_C4 = 22u,
	ippFormat_16u_C4 = 23u,
	ippFormat_16s_C4 = 24u,
	ippFormat_32s_C4 = 25u,
	ippFormat_32f_C4 = 26u,
	ippFormat_32sc_C4 = 27u,
	ippFormat_32fc_C4 = 28u,
	ippFormat_8u_AC4 = 29u,
	ippFormat_16u_AC4 = 30u,
	ippFormat_16s_AC4 = 31u,
	ippFormat_32s_AC4 = 32u,
	ippFormat_32f_AC4 = 33u,
	ippFormat_32sc_AC4 = 34u,
	ippFormat_32fc_AC4 = 35u,
	Gray = ippFormat_8u_C1,
	Ipp8u = ippFormat_8u_C1,
	Gray32F = ippFormat_32f_C1,
	/// <summary>
	/// Ipp32f equals 19, the three-channel 32f value, not the one-channel value.
	/// </summary>
	Ipp32f = ippFormat_32f_C3,
	Float4 = ippFormat_32f_C4,
	RgbAFloat = ippFormat_32f_C4,
}
