/*
 * Holds a typed metadata value with a description, exposes it boxed through ValueAsObject for
 * IMetadataProperty, and formats it as text with null shown as empty.
 */
using System.ComponentModel;

namespace Calretec.Imaging
{
	public class MetadataProperty<T> : IMetadataProperty
	{
		private T _value;
		public T Value
		{
			get { return this._value; }
			set
			{
				this._value = value;
			}
		}

		private string _desc;
		public string Description
		{
			get { return this._desc; }
			set { this._desc = value; }
		}

		public override string ToString()
		{
			// If Value is null this branch returns an empty string.
			if ((Value as string) == null)
			{
				// Non-string values fall back to their own ToString.
				return this.Value == null ? string.Empty : this.Value.ToString();
			}
			else
			{
				return (this.Value as string);
			}
		}
		/// <summary>
		/// Boxes value-type values on every read.
		/// </summary>
		public object ValueAsObject { get { return this.Value; } }
	}
}
