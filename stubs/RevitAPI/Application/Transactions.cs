// Stand-in for Revit's API (Autodesk.Revit.DB): transactions and transaction groups that keep a real status.
// A document allows one open transaction at a time; rolling back restores the document's elements and parameter
// values as they were at the start. Revit can't be had here.
using System;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

    public partial class Transaction : IDisposable
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private Action restore;

        public Transaction(Document document, string name = "") { this.document = document; this.name = name; }

        public string GetName() => name;
        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start(string name) { this.name = name; return Start(); }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started) throw new InvalidOperationException("The transaction has already been started.");
            document.CheckNoOpenTransaction();
            document.OpenTransaction = this;
            restore = document.Snapshot();
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() { End(); return status = TransactionStatus.Committed; }

        public TransactionStatus RollBack() { End(); restore(); return status = TransactionStatus.RolledBack; }

        private void End()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
            document.OpenTransaction = null;
        }

        /// <summary>A transaction still open when disposed is rolled back.</summary>
        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public partial class TransactionGroup : IDisposable
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private Action restore;
        private bool disposed;

        public TransactionGroup(Document document, string name = "") { this.document = document; this.name = name; }

        public bool IsValidObject => !disposed;
        public string GetName() => name;
        public void SetName(string name) => this.name = name;
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status != TransactionStatus.Uninitialized;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;

        public TransactionStatus Start(string name) { this.name = name; return Start(); }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started) throw new InvalidOperationException("The transaction group has already been started.");
            document.CheckNoOpenTransaction();
            restore = document.Snapshot();
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() { End(); return status = TransactionStatus.Committed; }

        /// <summary>Commits the group merged into one change (the stand-in keeps no undo list).</summary>
        public TransactionStatus Assimilate() => Commit();

        public TransactionStatus RollBack() { End(); restore(); return status = TransactionStatus.RolledBack; }

        private void End()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction group has not been started.");
            if (document.OpenTransaction != null) throw new InvalidOperationException("A transaction is still open in the document.");
        }

        /// <summary>A group still open when disposed is rolled back.</summary>
        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
            disposed = true;
        }
    }

    public partial class Document
    {
        private bool closed;

        internal Transaction OpenTransaction { get; set; }

        internal void CheckNoOpenTransaction()
        {
            if (closed) throw new InvalidOperationException("The document is closed.");
            if (OpenTransaction != null) throw new InvalidOperationException("A transaction is already open in the document.");
        }

        /// <summary>Keeps the element table and every parameter value; the action returned puts them back.</summary>
        internal Action Snapshot()
        {
            var kept = elements.Values.ToList();
            var values = kept.SelectMany(e => e.GetOrderedParameters()).Select(p => (Parameter: p, Value: p.Value)).ToList();
            return () =>
            {
                elements.Clear();
                kept.ForEach(e => elements.Add(e.Id.Value, e));
                values.ForEach(v => v.Parameter.Value = v.Value);
            };
        }

        /// <summary>Closes the document: it starts no transactions any more. Nothing is saved by the stand-in.</summary>
        public bool Close(bool saveModified)
        {
            closed = true;
            return true;
        }
    }

    public partial class Parameter
    {
        internal object Value { get => value; set => this.value = value; }
    }
}
