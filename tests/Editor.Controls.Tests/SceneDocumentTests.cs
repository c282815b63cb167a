/*
 * Checks that a SceneDocument edit transaction disposed without a commit is dropped, while one
 * created as AutoCommitting is kept as an undo step when disposed.
 */
using Calretec.Core;
using Calretec.DesignSurface.Models;
using Calretec.Documents;
using Xunit;

namespace Editor.Controls.Tests
{
    public class SceneDocumentTests
    {
        private sealed class TestSceneDocument : SceneDocument
        {
            /// <summary>
            /// Null arguments and a null default view are enough to build a document whose
            /// transactions and undo state can be tested.
            /// </summary>
            public TestSceneDocument() : base(null, null, false) { }
            public override IDocumentView CreateDefaultView() => null;
        }

        [Fact]
        public void DisposingAnOpenTransactionCancelsIt_UnlessItAutoCommits()
        {
            var doc = new TestSceneDocument();
            var a = new Holder();
            using (ISceneEditTransaction t = doc.CreateEditTransaction("Dropped"))
            {
                t.AddUndoUnit(a.Change(0, 5));
            }
            // No commit was made, so disposing leaves the held value at 0 and nothing to undo.
            Assert.Equal(0, a.Value);
            Assert.False(doc.CanUndo);

            using (ISceneEditTransaction t = doc.CreateEditTransaction("Kept", false, true, SceneEditTransactionType.AutoCommitting))
            {
                t.AddUndoUnit(a.Change(0, 7));
            }
            Assert.Equal(7, a.Value);
            Assert.Equal("Kept", doc.UndoDescription);
        }
    }
}
