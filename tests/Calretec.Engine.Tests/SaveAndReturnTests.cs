using Calretec.Core;
using Calretec.Engine.Models;
using Xunit;

namespace Calretec.Engine.Tests;

/// <summary>
/// The changed state Save-and-return rests on. The editor's shell view model answers
/// IsProjectDirty from the document (EngineDocument.IsDirty) and from the active view model's
/// ModifiedSinceLastExport. The shell view model (WPF menu items), EngineViewModel (WPF value
/// fields) and the document's save (it renders through the view model) cannot load here, so the
/// document's part is tested.
/// </summary>
public class SaveAndReturnTests
{
    [Fact]
    public void ACopyOpenedAsChangedIsDirty_EditsInTheUndoHistoryAreLeftToTheViewModel()
    {
        var document = new EngineDocument(null);

        // A settings edit is an undo unit; the view model counts it, the document does not.
        using (ISceneEditTransaction edit = document.CreateEditTransaction("Exposure"))
        {
            edit.AddUndoUnit(new EditUnit());
            edit.Commit();
        }
        Assert.True(document.CanUndo);
        Assert.False(document.IsDirty);

        // MainWindow's "-dirty": the handed-over copy is marked changed after opening.
        document.SourceChanged();
        Assert.True(document.IsDirty);
    }

    sealed class EditUnit : Calretec.Core.Undo.UndoUnit
    {
    }
}
