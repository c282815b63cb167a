/*
 * Carries a montage edit transaction and a flag, passed in as designerShouldListen and exposed as
 * DesignSurfaceAware; both are set once in the constructor and are read-only to callers.
 */
using System;

namespace Calretec.Engine.Tools.Behaviors;

public class MontageEditTransactionEventArgs : EventArgs
{
    private MontageEditTransaction _transaction;
    private bool _designSurfaceAware;

    public MontageEditTransactionEventArgs(MontageEditTransaction transaction, bool designerShouldListen)
    {
        Transaction = transaction;
        DesignSurfaceAware = designerShouldListen;
    }

    public MontageEditTransaction Transaction
    {
        get => _transaction;
        private set => _transaction = value;
    }

    public bool DesignSurfaceAware
    {
        get => _designSurfaceAware;
        private set => _designSurfaceAware = value;
    }
}
