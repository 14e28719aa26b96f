// Stand-in for Revit's API (Autodesk.Revit.DB): a set of open documents and a cloud model's path.
// Revit can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class DocumentSet : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();

        public bool Insert(Document document)
        {
            if (documents.Contains(document)) return false;
            documents.Add(document);
            return true;
        }

        public IEnumerator GetEnumerator() => documents.GetEnumerator();
    }

    public partial class ModelPath
    {
        private readonly Guid projectGuid, modelGuid;

        /// <summary>The path of a model in the cloud, by its project's and its own GUID.</summary>
        internal ModelPath(string path, Guid projectGuid, Guid modelGuid) : this(path) { this.projectGuid = projectGuid; this.modelGuid = modelGuid; }

        public Guid GetProjectGUID() => projectGuid;
        public Guid GetModelGUID() => modelGuid;
    }
}
