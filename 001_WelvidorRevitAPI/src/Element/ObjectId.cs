using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace Welvidor.RevitAPI.Element
{
    /// <summary>
    /// Tracking id for the PfM database.
    /// </summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        private readonly string projectId;
        private readonly string uniqueId;
        private readonly ElementId elementId;
        /// <summary>
        /// Zero means the hash is not cached yet. Each struct copy keeps its own cache, and a hash
        /// that is truly 0 is recomputed on every call.
        /// </summary>
        private int hashCodeCache;

        /// <summary>
        /// Initialization predicated on project id and element UID.
        /// </summary>
        /// <param name="projectId">Project id.</param>
        /// <param name="uniqueId">UID.</param>
        public ObjectId(string projectId, string uniqueId)
        {
            // A null project id becomes empty so Scope and ToString treat null and empty alike.
            // The unique id may stay null.
            this.projectId = projectId ?? string.Empty;
            this.uniqueId = uniqueId;
            this.elementId = ElementId.InvalidElementId;
            // Without a project id the scope is always Private.
            this.Scope = string.IsNullOrEmpty(this.projectId) ? ObjectIdScope.Private : ObjectIdScope.Global;

            this.hashCodeCache = 0;
        }

        /// <summary>
        /// Initialization predicated on project id and element UID and scope indicator.
        /// </summary>
        /// <param name="projectId">Project id.</param>
        /// <param name="uniqueId">UID.</param>
        /// <param name="isLocal">Indicator whether this id is shared across projects or not.</param>
        public ObjectId(string projectId, string uniqueId, bool isLocal)
        : this(projectId, uniqueId)
        {
            // This overwrites the scope set by the chained constructor. isLocal only matters when
            // a project id exists.
            this.Scope = string.IsNullOrEmpty(this.projectId) ? ObjectIdScope.Private : isLocal ? ObjectIdScope.Local : ObjectIdScope.Global;
        }

        /// <summary>
        /// Initialization predicated on project id and element UID and element id. Used to include internal element id separate from UID which may or may not be unstable
        /// id.
        /// </summary>
        /// <param name="projectId">Project id.</param>
        /// <param name="uniqueId">UID.</param>
        /// <param name="elemId">Revit element id.</param>
        /// <param name="isLocal">Indicator whether this id is shared across projects or not.</param>
        public ObjectId(string projectId, string uniqueId, ElementId elemId, bool isLocal = false)
        : this(projectId, uniqueId, isLocal)
        {
            // The element id affects ToString, and so equality, only when the unique id is empty.
            this.elementId = elemId;
        }

        /// <summary>
        /// Initialization predicated of internal Revit API element id.
        /// </summary>
        /// <param name="elemId">Element id.</param>
        public ObjectId(ElementId elemId)
        {
            if (elemId is null)
            {
                throw new ArgumentNullException(nameof(elemId));
            }

            // An element-id-only ObjectId must hold a valid id, otherwise it would report IsEmpty.
            if (elemId == ElementId.InvalidElementId)
            {
                throw new ArgumentException("Element id cannot be invalid.", nameof(elemId));
            }

            this.projectId = string.Empty;
            this.uniqueId = string.Empty;
            this.elementId = elemId;
            this.Scope = ObjectIdScope.Private;

            this.hashCodeCache = 0;
        }

        /// <summary>
        /// Empty id indicator.
        /// </summary>
        public static ObjectId Empty
        {
            get
            {
                return new ObjectId(String.Empty, String.Empty);
            }
        }
        /// <summary>
        /// Revit project id.
        /// </summary>
        public string ProjectId
        {
            get
            {
                return this.projectId;
            }
        }
        /// <summary>
        /// Unique revit string identifier.
        /// </summary>
        public string UniqueId
        {
            get
            {
                return this.uniqueId;
            }
        }
        /// <summary>
        /// Revit element id.
        /// </summary>
        public ElementId ElementId
        {
            get
            {
                return this.elementId;
            }
        }
        /// <summary>
        /// Indicates id scope.
        /// </summary>
        public ObjectIdScope Scope
        {
            get;
        }
        /// <summary>
        /// Whether this struct instance is uninitialized or not.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // The project id is ignored here: Parse("P:") gives ProjectId "P" and an empty
                // UniqueId, and IsEmpty is true.
                return (this.elementId is null || this.elementId == ElementId.InvalidElementId) && string.IsNullOrEmpty(this.uniqueId);
            }
        }
        /// <summary>
        /// Parse revit string UID unto ObjectId struct.
        /// </summary>
        /// <param name="idString">Revit element UID.</param>
        /// <returns>Id.</returns>
        public static ObjectId Parse(string idString)
        {
            if (string.IsNullOrEmpty(idString))
            {
                return ObjectId.Empty;
            }

            // Splits at the first colon only. "A:B:C" gives project "A" and unique id "B:C". Parse
            // never sets an element id.
            int colonIndex = idString.IndexOf(":");
            if (colonIndex == -1)
            {
                return new ObjectId(string.Empty, idString);
            }

            return new ObjectId(idString.Substring(0, colonIndex), idString.Substring(colonIndex + 1));
        }
        /// <summary>
        /// Tests equality of ids.
        /// </summary>
        /// <param name="other">Second id to compare.</param>
        /// <returns>True if this id is equal to other id.</returns>
        public bool Equals(ObjectId other)
        {
            // Comparing string forms ignores Scope, and ignores the element id whenever a unique
            // id is present.
            return string.Equals(this.ToString(), other.ToString());
        }
        /// <summary>
        /// Tests equality of object with this id.
        /// </summary>
        /// <param name="obj">Object to test.</param>
        /// <returns>True if this id is equal to other id.</returns>
        public override bool Equals(object obj)
        {
            if (obj is ObjectId)
            {
                return this.Equals((ObjectId)obj);
            }

            // ValueType.Equals returns false for any other type, including null.
            return base.Equals(obj);
        }
        /// <summary>
        /// Hash code of this id.
        /// </summary>
        /// <returns>Hash code of this id.</returns>
        public override int GetHashCode()
        {
            if (this.hashCodeCache == 0)
            {
                this.hashCodeCache = this.ToString().GetHashCode();
            }

            return this.hashCodeCache;
        }
        /// <summary>
        /// To string function.
        /// </summary>
        /// <returns>This id as a string.</returns>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(this.uniqueId))
            {
                // The element id text is used only when there is no unique id.
                return ElemId.ValueToStr(this.elementId);
            }

            // This "project:uid" form is what Parse reads back, so it round-trips only while the
            // project id contains no colon.
            return string.IsNullOrEmpty(this.projectId)
                ? this.uniqueId
                : string.Concat(this.projectId, ":", this.uniqueId);
        }
    }
}
