// Stand-in for Revit's API (Autodesk.Revit.DB): what a document holds about itself — worksharing (central path,
// worksets, who owns which element), the cloud, family or project document, phases, and its project-level ids.
// Host side: EnableWorksharing, Workset.Create, SetElementOwner and the setters stand where Revit would act itself.
// Revit can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private readonly Dictionary<long, string> owners = new Dictionary<long, string>();
        private readonly Guid projectGuid = Guid.NewGuid();
        private WorksetTable worksetTable;
        private string centralPathName;
        private ModelPath cloudModelPath;

        public bool IsWorkshared => worksetTable != null;
        public bool IsFamilyDocument { get; set; }
        /// <summary>Host side: whether the model is kept in the cloud (its PathName is then the cloud path).</summary>
        public bool IsModelInCloud { get; set; }
        /// <summary>Host side: the user working on the document, who owns what they borrow.</summary>
        public string UserName { get; set; } = "user";

        // A workshared document saved as the central model, or as a local copy of it (read through reflection).
        private bool IsCentralModel => IsWorkshared && centralPathName != "" && PathName == centralPathName;
        private bool IsLocalModel => IsWorkshared && centralPathName != "" && PathName != centralPathName;

        /// <summary>Makes the document workshared with two user worksets; its present path becomes the central path.</summary>
        public void EnableWorksharing(string worksetNameGridLevel, string worksetName)
        {
            if (IsWorkshared) throw new InvalidOperationException("The document is already workshared.");
            worksetTable = new WorksetTable();
            centralPathName = PathName;
            Workset.Create(this, worksetNameGridLevel);
            worksetTable.SetActiveWorksetId(Workset.Create(this, worksetName).Id);
        }

        public ModelPath GetWorksharingCentralModelPath() =>
            IsWorkshared ? new ModelPath(centralPathName) : throw new InvalidOperationException("The document is not workshared.");

        /// <summary>A cloud model's path, with the project and model GUIDs it gets when first asked.</summary>
        public ModelPath GetCloudModelPath() =>
            IsModelInCloud ? cloudModelPath ??= new ModelPath(PathName, Guid.NewGuid(), Guid.NewGuid()) : throw new InvalidOperationException("The document is not a cloud model.");

        public WorksetTable GetWorksetTable() => worksetTable ?? throw new InvalidOperationException("The document is not workshared.");

        /// <summary>Host side: an element borrowed by a user (null or empty gives it back).</summary>
        public void SetElementOwner(ElementId id, string userName) => owners[id.Value] = userName ?? string.Empty;

        internal string GetElementOwner(ElementId id) => owners.TryGetValue(id.Value, out var user) ? user : string.Empty;

        public PhaseArray Phases => new PhaseArray(Elements.OfType<Phase>().OrderBy(p => p.SequenceNumber));

        public Guid GetGBXMLDocumentId() => projectGuid;
    }

    public partial class ModelPath
    {
        private readonly string path;

        internal ModelPath(string path) { this.path = path ?? string.Empty; }

        public bool Empty => path.Length == 0;

        public int Compare(ModelPath other) => string.Compare(path, other?.path, StringComparison.OrdinalIgnoreCase);
    }

    public static partial class ModelPathUtils
    {
        public static ModelPath ConvertUserVisiblePathToModelPath(string path) => new ModelPath(path);
    }

    public enum WorksetKind { UserWorkset }

    public partial class WorksetId : IEquatable<WorksetId>
    {
        public WorksetId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }

        public bool Equals(WorksetId other) => other is not null && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => obj is WorksetId id && Equals(id);
        public override int GetHashCode() => IntegerValue;
        public static bool operator ==(WorksetId a, WorksetId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(WorksetId a, WorksetId b) => !(a == b);
    }

    public partial class Workset
    {
        private Workset(WorksetId id, string name) { Id = id; Name = name; }

        public WorksetId Id { get; }
        public string Name { get; }
        public WorksetKind Kind => WorksetKind.UserWorkset;
        /// <summary>Host side: whether the workset is open in this session.</summary>
        public bool IsOpen { get; set; } = true;

        public static Workset Create(Document document, string name)
        {
            var table = document.GetWorksetTable();
            if (table.Worksets.Any(w => w.Name == name)) throw new ArgumentException("The workset name is already in use.", nameof(name));
            var workset = new Workset(new WorksetId(table.Worksets.Count + 1), name);
            table.Worksets.Add(workset);
            return workset;
        }
    }

    public partial class WorksetTable
    {
        private WorksetId activeId;

        internal List<Workset> Worksets { get; } = new List<Workset>();

        public WorksetId GetActiveWorksetId() => activeId;

        public void SetActiveWorksetId(WorksetId worksetId) =>
            activeId = Worksets.Any(w => w.Id == worksetId) ? worksetId : throw new ArgumentException("No such workset.", nameof(worksetId));
    }

    public partial class FilteredWorksetCollector : IEnumerable<Workset>
    {
        private IEnumerable<Workset> worksets;

        public FilteredWorksetCollector(Document document) { worksets = document.GetWorksetTable().Worksets; }

        public FilteredWorksetCollector OfKind(WorksetKind worksetKind)
        {
            worksets = worksets.Where(w => w.Kind == worksetKind).ToList();
            return this;
        }

        public IEnumerator<Workset> GetEnumerator() => worksets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum CheckoutStatus { OwnedByCurrentUser, OwnedByOtherUser, NotOwned }

    public static partial class WorksharingUtils
    {
        public static CheckoutStatus GetCheckoutStatus(Document document, ElementId elementId, out string owner)
        {
            owner = document.GetElementOwner(elementId);
            return owner.Length == 0 ? CheckoutStatus.NotOwned
                : owner == document.UserName ? CheckoutStatus.OwnedByCurrentUser : CheckoutStatus.OwnedByOtherUser;
        }
    }

    public partial class Phase
    {
        /// <summary>Host side: the phase's place in the project's sequence of phases, as Revit's Phases dialog sets it;
        /// phases of equal number follow in the order they were added.</summary>
        public int SequenceNumber { get; set; }
    }

    /// <summary>The phases of a document, in the order of the project.</summary>
    public partial class PhaseArray : IEnumerable
    {
        private readonly List<Phase> phases;

        internal PhaseArray(IEnumerable<Phase> phases) { this.phases = phases.ToList(); }

        public IEnumerator GetEnumerator() => phases.GetEnumerator();
    }
}

namespace Autodesk.Revit.DB.IFC
{
    public enum IFCProjectLevelGUIDType { Project, Site, Building }

    public static partial class ExporterIFCUtils
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        /// <summary>The IFC GUID (22 characters) of the project, site or building, made from the document's own GUID.</summary>
        public static string CreateProjectLevelGUID(Document document, IFCProjectLevelGUIDType guidType)
        {
            byte[] bytes = document.GetGBXMLDocumentId().ToByteArray();
            bytes[15] ^= (byte)(guidType + 1);
            // the 128 bits of the GUID's written form, 6 bits a character, the first character taking the top 2 bits
            string hex = new Guid(bytes).ToString("N");
            var chars = new char[22];
            ulong high = Convert.ToUInt64(hex.Substring(0, 16), 16), low = Convert.ToUInt64(hex.Substring(16), 16);
            for (int i = 21; i >= 0; i--)
            {
                chars[i] = Digits[(int)(low & 63)];
                low = (low >> 6) | ((high & 63) << 58);
                high >>= 6;
            }
            return new string(chars);
        }
    }
}
