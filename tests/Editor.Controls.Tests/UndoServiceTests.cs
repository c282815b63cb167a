/*
 * Exercises UndoService with Holder objects whose Value is set by PropertyChangeUndoUnit. A unit
 * takes effect as soon as it is added to an open transaction. Committing makes the transaction one
 * container on the undo stack, and disposing without a commit rolls its units back. The tests
 * cover undo and redo, merging of units, nested and cancelled transactions, undoing down to a
 * chosen container, and the dirty flag.
 */
using System.Collections.Generic;
using System.Linq;
using Calretec.Core.Undo;
using Calretec.Engine.Models.UndoUnits;
using Xunit;

namespace Editor.Controls.Tests
{
    /// <summary>
    /// A value the engine's property unit (003's PropertyChangeUndoUnit) sets, as it does a node's property.
    /// </summary>
    internal sealed class Holder
    {
        public int Value { get; set; }

        /// <summary>
        /// The unit holds the holder, the property name and both values; undoing sets Value to
        /// oldValue and redoing sets it to newValue.
        /// </summary>
        public PropertyChangeUndoUnit Change(int oldValue, int newValue) => new PropertyChangeUndoUnit(this, nameof(Value), oldValue, newValue);
    }

    public class UndoServiceTests
    {
        /// <summary>
        /// Wraps one change as a committed step of its own. The old value is read from the holder
        /// at call time, so successive calls chain, for example 0→1 and then 1→2. Disposing after
        /// Commit keeps the step.
        /// </summary>
        private static void Set(UndoService service, Holder holder, int value, string description)
        {
            using (IUndoTransaction t = service.CreateUndo(description, false))
            {
                service.Add(holder.Change(holder.Value, value));
                t.Commit();
            }
        }

        [Fact]
        public void UndoAndRedoRestoreTheValues()
        {
            var service = new UndoService();
            var a = new Holder();
            var b = new Holder();
            Set(service, a, 5, "A");
            Set(service, b, 7, "B");

            Assert.True(service.CanUndo);
            Assert.Equal("B", service.UndoDescription);
            service.Undo();
            Assert.Equal(0, b.Value);
            Assert.Equal(5, a.Value);
            // Undo moved only the last step, B, to the redo side, and A's value of 5 stays.
            Assert.Equal("B", service.RedoDescription);
            service.Redo();
            Assert.Equal(7, b.Value);
        }

        [Fact]
        public void ConsecutiveChangesOfOneValueMergeIntoOneStep()
        {
            var service = new UndoService();
            var a = new Holder();
            Set(service, a, 1, "A");
            Set(service, a, 2, "A");
            Set(service, a, 3, "A");

            // Three commits to the same holder's Value under one description end as one container
            // spanning 0→3. Undo returns to the first old value and redo to the last new one.
            Assert.Single(service.UndoStack);
            service.Undo();
            Assert.Equal(0, a.Value);
            Assert.False(service.CanUndo);
            service.Redo();
            Assert.Equal(3, a.Value);
        }

        [Fact]
        public void AChangeBackToTheStartCancelsOut()
        {
            var service = new UndoService();
            var a = new Holder();
            var b = new Holder();
            Set(service, b, 9, "B");
            Set(service, a, 4, "A");
            Set(service, a, 0, "A");

            // The 4→0 step merges with 0→4 into a change with no net effect, and no step for A
            // remains, so only B is left on the stack.
            Assert.Equal(0, a.Value);
            Assert.Equal(new[] { "B" }, service.UndoStack.Select(c => c.Description));
        }

        [Fact]
        public void UnitsInOneTransactionMergeAndUndoTogether()
        {
            var service = new UndoService();
            var a = new Holder();
            var b = new Holder();
            using (IUndoTransaction t = service.CreateUndo("Both", false))
            {
                service.Add(a.Change(0, 1));
                service.Add(b.Change(0, 2));
                // Two units for a and one for b inside one transaction still give a single step.
                // Undoing it resets both holders to 0, even though a was changed twice.
                service.Add(a.Change(1, 3));
                t.Commit();
            }

            Assert.Single(service.UndoStack);
            service.Undo();
            Assert.Equal(0, a.Value);
            Assert.Equal(0, b.Value);
        }

        [Fact]
        public void ACancelledTransactionRollsBackAndLeavesNoStep()
        {
            var service = new UndoService();
            var a = new Holder();
            IUndoTransaction t = service.CreateUndo("A", false);
            service.Add(a.Change(0, 8));
            // The value is already 8 while the transaction is open, yet nothing can be undone
            // until it is committed.
            Assert.Equal(8, a.Value);
            Assert.True(service.HasOpenTransaction);
            Assert.False(service.CanUndo);
            // Disposing without Commit rolls the unit back and closes the transaction.
            t.Dispose();

            Assert.Equal(0, a.Value);
            Assert.False(service.HasOpenTransaction);
            Assert.Empty(service.UndoStack);
        }

        [Fact]
        public void ANestedTransactionBecomesPartOfItsOuterStep()
        {
            var service = new UndoService();
            var a = new Holder();
            var b = new Holder();
            using (IUndoTransaction outer = service.CreateUndo("Outer", false))
            {
                service.Add(a.Change(0, 1));
                using (IUndoTransaction inner = service.CreateUndo("Inner", false))
                {
                    service.Add(b.Change(0, 2));
                    // The inner commit adds no step of its own; its unit ends up inside the outer
                    // container, so one undo reverses both.
                    inner.Commit();
                }
                outer.Commit();
            }

            Assert.Equal(new[] { "Outer" }, service.UndoStack.Select(c => c.Description));
            service.Undo();
            Assert.Equal(0, a.Value);
            Assert.Equal(0, b.Value);
        }

        [Fact]
        public void UndoToAContainerUndoesEveryStepAboveIt_AndANewStepDropsTheRedoStack()
        {
            var service = new UndoService();
            var a = new Holder();
            var b = new Holder();
            var c = new Holder();
            Set(service, a, 1, "A");
            Set(service, b, 2, "B");
            Set(service, c, 3, "C");
            IUndoUnitContainer target = service.UndoStack.Single(x => x.Description == "B");

            // Undoing down to B reverses C and B and leaves A applied. The redo stack then lists B
            // before C.
            service.Undo(target);
            Assert.Equal(new[] { 1, 0, 0 }, new[] { a.Value, b.Value, c.Value });
            Assert.Equal(new[] { "B", "C" }, service.RedoStack.Select(x => x.Description));

            var changes = new List<UndoStackChangeType>();
            // The handler is attached only now, so the list records just what the new step does to
            // the redo stack: a single clear.
            service.RedoStackChanged += (s, e) => changes.Add(e.ChangeType);
            Set(service, c, 5, "C2");
            Assert.False(service.CanRedo);
            Assert.Equal(new[] { UndoStackChangeType.StackCleared }, changes);
        }

        [Fact]
        public void TheServiceIsDirtyUntilSetCleanAndAgainAfterUndo()
        {
            var service = new UndoService();
            var a = new Holder();
            Assert.False(service.IsDirty);
            Set(service, a, 1, "A");
            Assert.True(service.IsDirty);
            service.SetClean();
            Assert.False(service.IsDirty);
            // SetClean marks the current position. Undoing moves away from it and makes the
            // service dirty, and redoing back to it clears the flag again.
            service.Undo();
            Assert.True(service.IsDirty);
            service.Redo();
            Assert.False(service.IsDirty);
        }
    }
}
