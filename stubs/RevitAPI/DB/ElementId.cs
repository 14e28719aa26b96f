// Stand-in for Revit's API (Autodesk.Revit.DB): element ids (64-bit values). Revit can't be had here.
using System;

namespace Autodesk.Revit.DB
{
    public partial class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInCategory category) : this((long)category) { }
        public ElementId(BuiltInParameter parameter) : this((long)parameter) { }

        public long Value { get; }

        public static ElementId InvalidElementId { get; } = new ElementId(-1L);

        public bool Equals(ElementId other) => other is not null && other.Value == Value;
        public override bool Equals(object obj) => obj is ElementId id && Equals(id);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(ElementId other) => Value.CompareTo(other.Value);
        public override string ToString() => Value.ToString();

        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public static bool operator <(ElementId a, ElementId b) => a.CompareTo(b) < 0;
        public static bool operator >(ElementId a, ElementId b) => a.CompareTo(b) > 0;
    }
}
