/*
 * Event data carrying one property name, fixed when the object is constructed.
 */
using System;

namespace Calretec.Controls
{
	public class ContentChangingEventArgs(string propertyName) : EventArgs
	{
		public string PropertyName { get; private set; } = propertyName;
	}
}
