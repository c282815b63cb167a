/*
 * Provides a base for INotifyPropertyChanged view models. Subclasses assign backing fields through
 * SetAndRaisePropertyChanged, which raises PropertyChanged only when the value actually changes
 * and reports whether it did. All notifications pass through the virtual single-name
 * RaisePropertyChanged, so an override there sees every raise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Calretec.Controls;

public abstract class BindableBase : INotifyPropertyChanged
{
	protected BindableBase()
	{
	}

	public event PropertyChangedEventHandler? PropertyChanged;

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected virtual void RaisePropertyChanged(string propertyName)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	/// <summary>
	/// Raises one notification per name, in array order. A null array throws, while an empty array
	/// raises nothing.
	/// </summary>
	protected void RaisePropertyChanged(params string[] propertyNames)
	{
		if (propertyNames == null)
		{
			throw new ArgumentNullException(nameof(propertyNames));
		}

		foreach (var propertyName in propertyNames)
		{
			RaisePropertyChanged(propertyName);
		}
	}

	private void InvokePropertyChangedOnChangesInCollectionOfNames
		<TKey, TValue>
		(
			Dictionary<TKey, TValue> dictionary,
			TKey key,
			string[] newValue)
		where TValue : IEnumerable<string>
	{
		if (!dictionary.TryGetValue(key, out var currentValue))
		{
			return;
		}

		foreach (var name in currentValue.Except(newValue))
		{
			RaisePropertyChanged(name);
		}
	}

	/// <summary>
	/// All overloads follow the same steps: compare, and only on a difference assign the field,
	/// raise the event for propertyName and return true. Because the field is assigned before the
	/// raise, handlers read the new value.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected bool
		SetAndRaisePropertyChanged(ref bool propertyDataField, bool value, string propertyName)
	{
		if (propertyDataField == value)
		{
			return false;
		}

		propertyDataField = value;
		RaisePropertyChanged(propertyName);
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected bool
		SetAndRaisePropertyChanged(ref int propertyDataField, int value, string propertyName)
	{
		if (propertyDataField == value)
		{
			return false;
		}

		propertyDataField = value;
		RaisePropertyChanged(propertyName);
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected bool
		SetAndRaisePropertyChanged(ref string propertyDataField, string value, string propertyName)
	{
		// Uses an ordinal, case-sensitive comparison, so "Name" and "name" count as a change. Two
		// nulls count as equal.
		if (string.Equals(propertyDataField, value, StringComparison.Ordinal))
		{
			return false;
		}

		propertyDataField = value;
		RaisePropertyChanged(propertyName);
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected bool SetAndRaisePropertyChanged<T>(ref T propertyDataField, T value, string propertyName)
	{
		// A value implementing IEquatable<T> uses its Equals. Otherwise, including when value is
		// null, reference equality decides: null set over null is no change. A struct without
		// IEquatable<T> is boxed on each side, so every set counts as a change.
		bool equals = value is IEquatable<T> equatable ? equatable.Equals(propertyDataField) : ReferenceEquals(value, propertyDataField);
		if (!equals)
		{
			propertyDataField = value;
			RaisePropertyChanged(propertyName);
		}
		return !equals;
	}
}
