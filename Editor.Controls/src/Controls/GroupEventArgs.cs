/*
 * Event data carrying a group name that is fixed at construction.
 */
using System;

namespace Calretec.Controls;

public class GroupEventArgs : EventArgs
{
	private readonly string groupName;

	public virtual string GroupName => groupName;

	public GroupEventArgs(string groupName)
	{
		this.groupName = groupName;
	}
}
