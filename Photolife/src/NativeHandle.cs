using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.250+ed8d12c13e.RR")]
internal readonly struct NativeHandle : IEquatable<NativeHandle>
{
	[CompilerGenerated]
	internal unsafe readonly void* Pointer;

	internal unsafe NativeHandle(void* pointer)
	{
		Pointer = pointer;
	}

	internal unsafe NativeHandle(IntPtr value)
		: this((void*)value)
	{
	}

	internal static NativeHandle Empty()
	{
		return default(NativeHandle);
	}

	internal unsafe bool IsNull()
	{
		return (nuint)(nint)Pointer == 0;
	}

	public unsafe static implicit operator void*(NativeHandle value)
	{
		return value.Pointer;
	}

	public unsafe static explicit operator NativeHandle(void* value)
	{
		return new NativeHandle(value);
	}

	public unsafe static bool operator ==(NativeHandle left, NativeHandle right)
	{
		return (nint)left.Pointer == (nint)right.Pointer;
	}

	public static bool operator !=(NativeHandle left, NativeHandle right)
	{
		return !(left == right);
	}

	public unsafe bool Equals(NativeHandle other)
	{
		return (nint)Pointer == (nint)other.Pointer;
	}

	public override bool Equals(object? obj)
	{
		if (obj is NativeHandle other)
		{
			return Equals(other);
		}
		return false;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public unsafe override int GetHashCode()
	{
		return (int)Pointer;
	}

	public unsafe override string ToString()
	{
		return $"0x{(nuint)(nint)Pointer:X}";
	}

	public unsafe static implicit operator IntPtr(NativeHandle value)
	{
		return new IntPtr(value.Pointer);
	}

	public unsafe static explicit operator NativeHandle(IntPtr value)
	{
		return new NativeHandle(value.ToPointer());
	}

	public unsafe static explicit operator NativeHandle(UIntPtr value)
	{
		return new NativeHandle(value.ToPointer());
	}

	public unsafe static implicit operator LibraryHandle(NativeHandle value)
	{
		return new LibraryHandle(value.Pointer);
	}
}
