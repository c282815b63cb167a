/*
 * Wraps an undo transaction so that a montage behavior hears about each stage of an edit. Creating
 * one reports a new edit to the owner; Commit and Cancel each end the underlying transaction,
 * clear it so later calls do nothing, and notify the owner. Disposing cancels any transaction
 * still open.
 */
using Calretec.Core;
using Calretec.Core.Undo;

namespace Calretec.Engine.Tools.Behaviors;

/// <summary>
/// Provides an edit transaction for a <see cref="PhotoMontageBehavior"/>.
/// </summary>
public class MontageEditTransaction : DisposableObject, ISceneEditTransaction
{
    #region Private Fields

    private PhotoMontageBehavior _owner;
    private IUndoTransaction _transaction;

    #endregion
    #region Constructors

    internal MontageEditTransaction(PhotoMontageBehavior owner, IUndoTransaction transaction)
    {
        _owner = owner;
        _transaction = transaction;

        owner.OnCreateNewEditTransaction(true, this);
    }

    #endregion
    #region Public Methods

    public IUndoUnitContainer Container
    {
        get
        {
            if(_transaction == null)
                return null;

            return _transaction.Container;
        }
    }
    /// <summary>
    /// The owner is told once before the commit, while the transaction is still open, and once
    /// after it has been cleared.
    /// </summary>
    public void Commit(bool notifyDocument = true)
    {
        if(_transaction == null)
            return;

        _owner.OnCompletingEditTransaction(notifyDocument, this);

        _transaction.Commit();
        _transaction = null;

        _owner.OnCompletedEditTransaction(notifyDocument, this);
    }
    public void Cancel(bool notifyDocument = true)
    {
        if(_transaction == null)
            return;

        _transaction.Cancel();
        _transaction = null;

        _owner.OnCanceledEditTransaction(notifyDocument, this);
    }
    public void Update()
    {
        _owner.OnUpdatedEditTransaction();
    }
    /// <summary>
    /// Units go to the owner rather than straight into this transaction's container.
    /// </summary>
    public void AddUndoUnit(IUndoUnit undoUnit) 
    {
        _owner.AddMontageUndoUnit(undoUnit);
    }

    #endregion
    #region DisposableObject

    protected override void DisposeManagedResources()
    {
        if(_transaction != null)
            Cancel();

        base.DisposeManagedResources();
    }

    #endregion
}
