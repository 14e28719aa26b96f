/*
 * Runs a predicate over the documents of a DocumentSet, optionally inside a transaction per
 * document, and combines the results. Execute calls it on all documents and ANDs the results,
 * ExecuteUntil stops at the first false, and ExecuteAnySuccess ORs them. The transactional forms
 * go through ExecuteForDoc, which commits only when the predicate returns true. Find returns an
 * open document matched by file path or by cloud identifiers.
 */
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;
using System;
using System.Linq;

namespace Welvidor.RevitAPI.Document
{
    public static class DocumentSetExtension
    {
        public static bool Execute(this DocumentSet docSet, Func<Autodesk.Revit.DB.Document, bool> func)
        {
            var res = true;
            var lDocs = docSet.Cast<Autodesk.Revit.DB.Document>().ToList();
            // &= on bool does not short-circuit, so func runs on every document even after one
            // fails; an empty set returns true.
            lDocs.ForEach(doc => res &= func(doc));

            return res;
        }

        public static bool Execute(this DocumentSet docSet, Func<Autodesk.Revit.DB.Document, bool> func, String transactionText)
        {
            var res = true;

            var lDocs = docSet.Cast<Autodesk.Revit.DB.Document>().ToList();
            lDocs.ForEach(doc => res &= DocumentSetExtension.ExecuteForDoc(doc, func, transactionText));

            return res;
        }

        public static bool ExecuteUntil(this DocumentSet docSet, Func<Autodesk.Revit.DB.Document, bool> func, String transactionText)
        {
            // Any stops at the first document whose func returns false or whose commit fails;
            // later documents are never touched, while earlier ones stay committed.
            Boolean anyFailed = docSet.Cast<Autodesk.Revit.DB.Document>().ToList().Any(doc => DocumentSetExtension.ExecuteForDoc(doc, func, transactionText) == false);

            return !anyFailed;
        }

        public static bool Execute<T>(this DocumentSet docSet, Func<Autodesk.Revit.DB.Document, T, bool> func, T val)
        {
            var res = true;
            var lDocs = docSet.Cast<Autodesk.Revit.DB.Document>().ToList();
            lDocs.ForEach(doc => res &= func(doc, val));

            return res;
        }

        public static bool ExecuteUntil<T>(this DocumentSet docSet, Func<Autodesk.Revit.DB.Document, T, bool> func, T val)
        {
            Boolean anyFailed = docSet.Cast<Autodesk.Revit.DB.Document>().ToList().Any(doc => func(doc, val) == false);

            return !anyFailed;
        }

        public static bool Execute<T>(this DocumentSet docSet, Func<Autodesk.Revit.DB.Document, T, bool> func, T val, String transactionText)
        {
            var res = true;

            var lDocs = docSet.Cast<Autodesk.Revit.DB.Document>().ToList();
            lDocs.ForEach(doc => res &= DocumentSetExtension.ExecuteForDoc<T>(doc, func, val, transactionText));

            return res;
        }

        public static bool ExecuteUntil<T>(this DocumentSet docSet, Func<Autodesk.Revit.DB.Document, T, bool> func, T val, String transactionText)
        {
            Boolean anyFailed = docSet.Cast<Autodesk.Revit.DB.Document>().ToList().Any(doc => DocumentSetExtension.ExecuteForDoc<T>(doc, func, val, transactionText) == false);

            return !anyFailed;
        }

        /// <summary>
        /// Every document is processed; the result is true if any document committed, and false for
        /// an empty set.
        /// </summary>
        public static bool ExecuteAnySuccess<T>(this DocumentSet docSet, Func<Autodesk.Revit.DB.Document, T, bool> func, T val, String transactionText)
        {
            var res = false;

            var lDocs = docSet.Cast<Autodesk.Revit.DB.Document>().ToList();
            lDocs.ForEach(doc => res |= DocumentSetExtension.ExecuteForDoc<T>(doc, func, val, transactionText));

            return res;
        }

        /// <summary>
        /// A path match is checked first. Otherwise a cloud document matches only when both its
        /// model GUID and project GUID equal those of cloudModelPath; null is returned when no
        /// document matches.
        /// </summary>
        public static Autodesk.Revit.DB.Document Find(this DocumentSet docSet, String filePathName, ModelPath cloudModelPath)
        {
            foreach (Autodesk.Revit.DB.Document currentDoc in docSet)
            {
                // Exact, case-sensitive comparison of the full path text.
                if (currentDoc.PathName.Equals(filePathName))
                {
                    return currentDoc;
                }

                if (cloudModelPath is not null && currentDoc.IsModelInCloudSafe())
                {
                    var current = currentDoc.GetCloudModelPathSafe();
                    if (current is not null && cloudModelPath.GetModelGUID() == current.GetModelGUID() && cloudModelPath.GetProjectGUID() == current.GetProjectGUID())
                    {
                        return currentDoc;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Starts a named transaction, runs func and commits only on true. A false result or an
        /// exception leaves the transaction uncommitted, so disposing it rolls the changes back.
        /// The method returns true only when Commit reports Committed.
        /// </summary>
        private static Boolean ExecuteForDoc(Autodesk.Revit.DB.Document doc, Func<Autodesk.Revit.DB.Document, bool> func, String transactionText)
        {
            Boolean res = false;
            using (Transaction t = new Transaction(doc, transactionText))
            {
                t.Start();
                //If transaction uncommitted and if user choose to close revit - everything is ok without error
                //if func == false then Rollback 
                res = func(doc);
                if (res)
                {
                    res = t.Commit() == TransactionStatus.Committed;
                }
            }

            return res;
        }

        /// <summary>
        /// Same flow as the non-generic overload, passing val through to func.
        /// </summary>
        private static Boolean ExecuteForDoc<T>(Autodesk.Revit.DB.Document doc, Func<Autodesk.Revit.DB.Document, T, bool> func, T val, String transactionText)
        {
            Boolean res = false;
            using (Transaction t = new Transaction(doc, transactionText))
            {
                t.Start();
                //If transaction uncommitted and if user choose to close revit - everything is ok without error
                //if func == false then Rollback 
                res = func(doc, val);
                if (res)
                {
                    res = t.Commit() == TransactionStatus.Committed;
                }
            }

            return res;
        }
    }
}
