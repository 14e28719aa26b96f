/*
 * Ties a Document's lifetime to a using block: disposing it closes the document without saving and
 * records that it is closed. Transaction is a plain slot that the caller sets and reads, and
 * Dispose leaves it untouched.
 */
using Autodesk.Revit.DB;

using System;

namespace Welvidor.RevitAPI.Common
{
    using Document = Autodesk.Revit.DB.Document;

    public class DocumentWrapper : IDisposable
    {
        Document doc;
        bool isDocumentClosed;
        Transaction transaction;

        public DocumentWrapper(Document doc)
        {
            this.Document = doc;
            this.IsDocumentClosed = false;
            // Transaction starts empty, and nothing in this class starts or commits it.
            this.Transaction = null;
        }
        public bool IsDocumentClosed 
        { 
            get
            {
                return isDocumentClosed;
            }
            private set
            {
                isDocumentClosed = value;
            }
        }
        public Document Document 
        { 
            get
            {
                return doc;
            }
            private set
            {
                doc = value;
            }
        }
        public Transaction Transaction 
        { 
            get
            {
                return transaction;
            }
            set
            {
                transaction = value;
            }
        }
        public void Dispose()
        {
            // Close(false) discards unsaved changes. Document is null afterwards, so Dispose must
            // run only once.
            Document.Close(false);
            Document = null;
            IsDocumentClosed = true;
        }
    }
}
