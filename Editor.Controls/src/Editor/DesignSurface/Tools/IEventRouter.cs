namespace Editor.DesignSurface.Tools
{
    /// <summary>
    /// This interface is used for routing events from the View to the tools.  This 
    /// is a somewhat metaphysical interface, meaning that it doesn't represent a specific
    /// real-world thing, it is simply an abstraction that allows the different components
    /// to talk to each other without talking directly to each other.
    /// </summary>
    public interface IEventRouter
    {
		/// <summary>
		/// Number of behaviors currently on the behavior stack.
		/// </summary>
		int BehaviorStackCount { get; set; }
        /// <summary>
        /// Pops the last set of behaviors from the behavior stack.
        /// </summary>
        void PopBehavior();

        /// <summary>
        /// Gets the active behavior.
        /// </summary>
        /// <value>The active behavior.</value>
        ToolBehaviorBase ActiveBehavior { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is dragging.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is dragging; otherwise, <c>false</c>.
        /// </value>
        bool IsDragging { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is button down.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is button down; otherwise, <c>false</c>.
        /// </value>
        bool IsButtonDown { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is alt down.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is alt down; otherwise, <c>false</c>.
        /// </value>
        bool IsAltDown { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is shift down.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is shift down; otherwise, <c>false</c>.
        /// </value>
        bool IsShiftDown { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is control down.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is control down; otherwise, <c>false</c>.
        /// </value>
        bool IsControlDown { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is space down.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is space down; otherwise, <c>false</c>.
        /// </value>
        bool IsSpaceDown { get; }

        /// <summary>
        /// Pushes the behavior.
        /// </summary>
        /// <param name="behavior">The behavior.</param>
        void PushBehavior(ToolBehaviorBase behavior);

        /// <summary>
        /// Pops all behaviors from the behavior stack.
        /// </summary>
        void PopAllBehaviors();
    }
}
