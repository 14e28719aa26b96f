using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.Document
{
    /// <summary>
    /// A transaction group that is linked between multiple documents and uses single class for starting/committing transactions in each document.
    /// </summary>
    public class MultiTransactionGroup : IDisposable
    {
        /// <summary>
        /// Internal collection of Document-TransactionGroup pairs.
        /// </summary>
        private readonly Dictionary<Autodesk.Revit.DB.Document, TransactionGroup> tranGroups;

        /// <summary>
        /// Creates a new <see cref="MultiTransactionGroup"/> for all <see cref="Autodesk.Revit.DB.Document"/> in param <see cref="DocumentSet"/> and sets the name of the instance to empty string.
        /// </summary>
        /// <exception cref="ArgumentNullException">Throws when param <paramref name="documents"/> is NULL.</exception>
        /// <exception cref="ArgumentException">Throws when param <paramref name="documents"/> is empty DocumentSet.</exception>
        /// <param name="documents">The set of Revit Documents for which to create <see cref="TransactionGroup"/>.</param>
        public MultiTransactionGroup(DocumentSet documents)
        {
            if (documents == null) throw new ArgumentNullException(nameof(documents));
            // Keeping the set non-empty lets GetStatus and GetName call First without throwing.
            if (!documents.Cast<Autodesk.Revit.DB.Document>().Any()) throw new ArgumentException("Document set must not be empty");

            this.Documents = documents;
            // Each document gets its own TransactionGroup. ToDictionary throws if the set yields
            // the same document twice.
            this.tranGroups = this.Documents.Cast<Autodesk.Revit.DB.Document>()
                .Select(doc => Tuple.Create(doc, new TransactionGroup(doc)))
                .ToDictionary(tuple => tuple.Item1, tuple => tuple.Item2);
        }

        /// <summary>
        /// Creates a new MultiTransactionGroup for all <see cref="Autodesk.Revit.DB.Document"/> in param <see cref="DocumentSet"/>.
        /// </summary>
        /// <exception cref="ArgumentNullException">Throws when param <paramref name="documents"/> is NULL.</exception>
        /// <exception cref="ArgumentException">Throws when param <paramref name="documents"/> is empty DocumentSet.
        /// Throws when param <paramref name="name"/> is empty string or NULL.</exception>
        /// <param name="documents">The set of Revit Documents for which to create <see cref="TransactionGroup"/>.</param>
        /// <param name="name">The name of the created instance.</param>
        public MultiTransactionGroup(DocumentSet documents, String name)
        {
            if (documents == null) throw new ArgumentNullException(nameof(documents));
            // The name is checked before the set, so an empty name with an empty set reports the
            // name.
            if (String.IsNullOrEmpty(name)) throw new ArgumentException("Name should not be empty, or use another overload.", nameof(name));
            if (!documents.Cast<Autodesk.Revit.DB.Document>().Any()) throw new ArgumentException("Document set must not be empty");

            this.Documents = documents;
            this.tranGroups = this.Documents.Cast<Autodesk.Revit.DB.Document>()
                .Select(doc => Tuple.Create(doc, new TransactionGroup(doc, name)))
                .ToDictionary(tuple => tuple.Item1, tuple => tuple.Item2);
        }


        /// <summary>
        /// The documents corresponding to this <see cref="MultiTransactionGroup"/>.
        /// </summary>
        public DocumentSet Documents { get; }

        /// <summary>
        /// Starts a TransactionGroup that allows the construction of several Transaction objects with Commit and Rollback behaviour.
        /// </summary>
        /// <param name="transGroupName">The name of the <see cref="TransactionGroup"/> that will be seen in Revit's Undo menu.</param>
        /// <returns>The result of starting the <see cref="TransactionGroup"/>. Value will be <see cref="TransactionStatus.Started"/> for successful execution.</returns>
        public TransactionStatus Start(String transGroupName)
        {
            // ToList calls Start on every group before the check. Groups that did start stay
            // started when this throws, so the caller has to roll them back.
            var statuses = this.tranGroups.Values.Select(tg => tg.Start(transGroupName)).ToList();
            if(statuses.All(st => st == TransactionStatus.Started))
            {
                return TransactionStatus.Started;
            }
            else
            {
                throw new InvalidOperationException("Not all transaction groups were started");
            }
        }

        /// <summary>
        /// Starts a TransactionGroup that allows the construction of several Transaction objects with Commit and Rollback behaviour.
        /// </summary>
        /// <returns>The result of starting the <see cref="TransactionGroup"/>. Value will be <see cref="TransactionStatus.Started"/> for successful execution.</returns>
        public TransactionStatus Start()
        {
            // Same as the named overload: every group is started before the check.
            var statuses = this.tranGroups.Values.Select(tg => tg.Start()).ToList();
            if (statuses.All(st => st == TransactionStatus.Started))
            {
                return TransactionStatus.Started;
            }
            else
            {
                throw new InvalidOperationException("Not all transaction groups were started");
            }
        }

        /// <summary>
        /// Commits the <see cref="TransactionGroup"/>.
        /// </summary>
        /// <returns>The result of committing the <see cref="TransactionGroup"/>. Value will be <see cref="TransactionStatus.Committed"/> for successful execution.</returns>
        public TransactionStatus Commit()
        {
            // Every group is committed before the check, so a throw here can leave some documents
            // committed and others not.
            var statuses = this.tranGroups.Values.Select(tg => tg.Commit()).ToList();
            if (statuses.All(st => st == TransactionStatus.Committed))
            {
                return TransactionStatus.Committed;
            }
            else
            {
                throw new InvalidOperationException("Not all transaction groups were committed");
            }
        }


        /// <summary>
        /// Assimilates each <see cref="TransactionGroup"/>.
        /// </summary>
        /// <returns>The result of assimilating the <see cref="TransactionGroup"/>s. Value will be <see cref="TransactionStatus.Committed"/> for successful execution.</returns>
        public TransactionStatus Assimilate()
        {
            // Every group is assimilated before the check. A throw leaves a mix of assimilated and
            // failed groups.
            var statuses = this.tranGroups.Values.Select(tg => tg.Assimilate()).ToList();
            if (statuses.All(st => st == TransactionStatus.Committed))
            {
                return TransactionStatus.Committed;
            }
            else
            {
                throw new InvalidOperationException("Not all transaction groups were assimilated");
            }
        }

        /// <summary>
        /// Rolls back the open Revit transaction group.
        /// </summary>
        /// <returns>The result of rolling back the <see cref="TransactionGroup"/>. Value will be <see cref="TransactionStatus.RolledBack"/> for successful execution.</returns>
        public TransactionStatus RollBack()
        {
            // Every group is rolled back before the check, even if an earlier one failed.
            var statuses = this.tranGroups.Values.Select(tg => tg.RollBack()).ToList();
            if (statuses.All(st => st == TransactionStatus.RolledBack))
            {
                return TransactionStatus.RolledBack;
            }
            else
            {
                throw new InvalidOperationException("Not all transaction groups were rolled back");
            }
        }

        /// <summary>
        /// Returns the status of the transaction.
        /// </summary>
        /// <returns>The status of the first <see cref="TransactionGroup"/>.</returns>
        public TransactionStatus GetStatus()
        {
            //It is assumed that all TransactionGroups have the same status
            return this.tranGroups.Values.First().GetStatus();
        }


        /// <summary>
        /// Checks whether this instance has started for all documents.
        /// </summary>
        /// <returns>True if this instance has started for all documents, otherwise returns false.</returns>
        public bool HasStarted()
        {
            // IsValidObject is checked first, so a group that is no longer valid yields false
            // instead of being queried.
            return this.tranGroups.Values.All(tg => tg.IsValidObject && tg.HasStarted());
        }

        /// <summary>
        /// Checks whether this instance has ended for all documents.
        /// </summary>
        /// <returns>True if this instance has ended for all documents, otherwise returns false.</returns>
        public bool HasEnded()
        {
            // Also false as soon as any one group is invalid or not yet ended.
            return this.tranGroups.Values.All(tg => tg.IsValidObject && tg.HasEnded());
        }

        /// <summary>
        /// Sets the <see cref="TransactionGroup"/> name to each <see cref="TransactionGroup"/>.
        /// </summary>
        /// <param name="name">The new name of the <see cref="TransactionGroup"/>.</param>
        public void SetName(String name)
        {
            // Renames every group, keeping the same-name assumption in GetName true.
            this.tranGroups.Values.ToList().ForEach(tg => tg.SetName(name));
        }

        /// <summary>
        /// Returns the name with which this transaction group instance was constructed.
        /// </summary>
        /// <returns>The name with which this transaction group instance was constructed.</returns>
        public String GetName()
        {
            //It is assumed that all TransactionGroups have the same name
            return this.tranGroups.Values.First().GetName();
        }

        /// <summary>
        /// Disposes all unmanaged recources for each <see cref="TransactionGroup"/>.
        /// </summary>
        public virtual void Dispose()
        {
            // Disposes every group. Revit rolls back a started group that was never ended when it
            // is disposed.
            this.tranGroups.Values.ToList().ForEach(tg => tg.Dispose());
        }
    }
}
