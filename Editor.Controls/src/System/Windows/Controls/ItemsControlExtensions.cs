using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    /// <summary>
    /// ItemsControl Extensions
    /// </summary>
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// Safe Container From Index
        /// </summary>
        /// <param name="itemsControl"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static DependencyObject SafeContainerFromIndex(this ItemsControl itemsControl, int index)
        {
            IItemContainerGenerator generator = itemsControl.ItemContainerGenerator;

            // Try to get the container already generated
            var container = itemsControl.ItemContainerGenerator.ContainerFromIndex(index);

            // If not found, force generation
            if (container == null)
            {
                bool newlyRealized;
                var generatorPosition = generator.GeneratorPositionFromIndex(index);
                // Passing true allows starting at an already realized position. Disposing ends the
                // generation batch.
                using (generator.StartAt(generatorPosition, GeneratorDirection.Forward, true))
                {
                    container = generator.GenerateNext(out newlyRealized);
                }

                // Prepare the container so it behaves like a normal item container
                if (newlyRealized)
                {
                    // Only newly realized containers need preparing. Preparing applies the
                    // container style and template and links the item.
                    generator.PrepareItemContainer(container);
                }
            }

            return container;
        }
    }
}
