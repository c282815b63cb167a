using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.250+ed8d12c13e.RR")]
internal readonly struct NativeBool : IEquatable<NativeBool>
{
	[CompilerGenerated]
	internal readonly int Value;

	internal NativeBool(int value)
	{
		Value = value;
	}

	internal NativeBool(bool value)
	{
		Value = ((value ? 1 : 0) != 0 ? 1 : 0);
	}

	public static implicit operator int(NativeBool value)
	{
		return value.Value;
	}

	public static explicit operator NativeBool(int value)
	{
		return new NativeBool(value);
	}

	public static bool operator ==(NativeBool left, NativeBool right)
	{
		return left.Value == right.Value;
	}

	public static bool operator !=(NativeBool left, NativeBool right)
	{
		return !(left == right);
	}

	public bool Equals(NativeBool other)
	{
		return Value == other.Value;
	}

	public override bool Equals(object? obj)
	{
		if (obj is NativeBool other)
		{
			return Equals(other);
		}
		return false;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public override int GetHashCode()
	{
		return Value.GetHashCode();
	}

	public override string ToString()
	{
		return $"0x{Value:X}";
	}

	public static implicit operator bool(NativeBool value)
	{
		return value.Value != 0;
	}

	public static implicit operator NativeBool(bool value)
	{
		return new NativeBool(value);
	}
}
