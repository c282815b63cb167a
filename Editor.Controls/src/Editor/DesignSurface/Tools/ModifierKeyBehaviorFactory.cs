/*
 * Decides from the held modifier keys whether to create a tool behavior for a given context.
 */
using Editor.DesignSurface.Tools;
using System;
using System.Windows;

namespace Calretec.Engine.Views
{
    [Flags]
    public enum ExtendedModifierKeys
    {
        None = 0x00,
        Alt = 0x01,
        Control = 0x02,
        Shift = 0x04,
        Windows = 0x08,
        /// <summary>
        /// Apple shares 0x08 with Windows, so a value cannot tell the two apart.
        /// </summary>
        Apple = 0x08,
        Space = 0x10
    }

    public interface IModifierKeyBehaviorFactory
    {
        ToolBehaviorBase CreateInstance(ToolBehaviorContext context);

        bool ShouldActivate(ExtendedModifierKeys modifiers);
    }
}
