/*
 * Exposes 46 read-only strings, each fetched once from StringTable.Get with an integer key while
 * this class's static initializer runs. Static field initializers run in textual order on the
 * first access to any member, so reading one field performs all 46 lookups. StringTable's static
 * constructor completes before Get runs, so its cache exists before the first lookup.
 */
using Calretec.Core.Imaging.Helpers.Optimizer;

namespace Calretec.Plus.Helpers.Native;

internal static class NativeStrings
{
	/// <summary>
	/// The keys follow no fixed step, so a key must be copied exactly. Each key stays with its own
	/// field, so renaming or reordering fields does not change which string each field receives.
	/// </summary>
	public static readonly string Text01 = StringTable.Get(1699767118);

	public static readonly string Text02 = StringTable.Get(1699767164);

	public static readonly string Text03 = StringTable.Get(1699767045);

	public static readonly string Text04 = StringTable.Get(1699767086);

	public static readonly string Text05 = StringTable.Get(1699767009);

	public static readonly string Text06 = StringTable.Get(1699766962);

	public static readonly string Text07 = StringTable.Get(1699766879);

	public static readonly string Text08 = StringTable.Get(1699766887);

	public static readonly string Text09 = StringTable.Get(1699766799);

	public static readonly string Text10 = StringTable.Get(1699766741);

	public static readonly string Text11 = StringTable.Get(1699766720);

	public static readonly string Text12 = StringTable.Get(1699766674);

	public static readonly string Text13 = StringTable.Get(1699766692);

	public static readonly string Text14 = StringTable.Get(1699766655);

	public static readonly string Text15 = StringTable.Get(1699766540);

	public static readonly string Text16 = StringTable.Get(1699766487);

	public static readonly string Text17 = StringTable.Get(1699766518);

	public static readonly string Text18 = StringTable.Get(1699766415);

	public static readonly string Text19 = StringTable.Get(1699766361);

	public static readonly string Text20 = StringTable.Get(1699766303);

	public static readonly string Text21 = StringTable.Get(1699766318);

	public static readonly string Text22 = StringTable.Get(1699766215);

	public static readonly string Text23 = StringTable.Get(1699766164);

	public static readonly string Text24 = StringTable.Get(1699766157);

	public static readonly string Text25 = StringTable.Get(1699766176);

	public static readonly string Text26 = StringTable.Get(1699766082);

	public static readonly string Text27 = StringTable.Get(1699766036);

	public static readonly string Text28 = StringTable.Get(1699766070);

	public static readonly string Text29 = StringTable.Get(1699766059);

	public static readonly string Text30 = StringTable.Get(1699765965);

	public static readonly string Text31 = StringTable.Get(1699765890);

	public static readonly string Text32 = StringTable.Get(1699765839);

	public static readonly string Text33 = StringTable.Get(1699765814);

	public static readonly string Text34 = StringTable.Get(1699765711);

	public static readonly string Text35 = StringTable.Get(1699765636);

	public static readonly string Text36 = StringTable.Get(1699765587);

	public static readonly string Text37 = StringTable.Get(1699765614);

	public static readonly string Text38 = StringTable.Get(1699765561);

	public static readonly string Text39 = StringTable.Get(1699765446);

	public static readonly string Text40 = StringTable.Get(1699765481);

	public static readonly string Text41 = StringTable.Get(1699765431);

	public static readonly string Text42 = StringTable.Get(1699765417);

	public static readonly string Text43 = StringTable.Get(1699765362);

	public static readonly string Text44 = StringTable.Get(1699765279);

	public static readonly string Text45 = StringTable.Get(1699765202);

	/// <summary>
	/// If any lookup throws, the runtime wraps the error in a TypeInitializationException, and
	/// every later access to any field of this class throws again. One failing key therefore makes
	/// all 46 strings unavailable.
	/// </summary>
	public static readonly string Text46 = StringTable.Get(1699765229);
}
