// Stand-in for Revit's API (Autodesk.Revit.DB): parameters that hold a definition, a storage type and a value.
// Host side: Element.AddParameter puts a parameter on an element, as Revit's families and projects would.
// As in Revit, a parameter read from an element has an InternalDefinition; a shared one carries its GUID itself.
// Revit can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum StorageType { None, Integer, Double, String, ElementId }

    public abstract partial class Definition
    {
        public string Name { get; protected set; }
    }

    public partial class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, BuiltInParameter builtIn) { Name = name; BuiltInParameter = builtIn; }
        public BuiltInParameter BuiltInParameter { get; }
    }

    public partial class Parameter
    {
        private object value;

        internal Parameter(Element element, Definition definition, StorageType storageType, object value, Guid? guid)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            this.value = value;
            SharedGuid = guid;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; set; }
        internal Guid? SharedGuid { get; }
        public bool IsShared => SharedGuid != null;
        public Guid GUID => SharedGuid ?? throw new InvalidOperationException("The parameter is not shared.");
        public ElementId Id => Definition is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID ? new ElementId(d.BuiltInParameter) : new ElementId(-(long)(Definition.Name.GetHashCode() & 0x7fffffff) - 3000000000L);
        public bool HasValue => value != null;

        public double AsDouble() => StorageType == StorageType.Double && value != null ? (double)value : 0;
        public int AsInteger() => StorageType == StorageType.Integer && value != null ? (int)value : 0;
        public string AsString() => StorageType == StorageType.String ? (string)value : null;
        public ElementId AsElementId() => StorageType == StorageType.ElementId ? (ElementId)value ?? ElementId.InvalidElementId : null;

        private bool SetValue(StorageType type, object newValue)
        {
            if (IsReadOnly) throw new InvalidOperationException("The parameter is read-only.");
            if (type != StorageType) return false;
            value = newValue;
            return true;
        }

        public bool Set(double newValue) => SetValue(StorageType.Double, newValue);
        public bool Set(int newValue) => SetValue(StorageType.Integer, newValue);
        public bool Set(string newValue) => SetValue(StorageType.String, newValue);
        public bool Set(ElementId newValue) => SetValue(StorageType.ElementId, newValue);
    }

    public partial class Element
    {
        private readonly List<Parameter> parameters = new List<Parameter>();

        /// <summary>Host side: gives the element a built-in parameter (name taken from the enum unless given).</summary>
        public Parameter AddParameter(BuiltInParameter builtIn, StorageType storageType, object value, string name = null) =>
            AddParameter(new InternalDefinition(name ?? builtIn.ToString(), builtIn), storageType, value);

        /// <summary>Host side: gives the element a project or family parameter of that name.</summary>
        public Parameter AddParameter(string name, StorageType storageType, object value) =>
            AddParameter(new InternalDefinition(name, BuiltInParameter.INVALID), storageType, value);

        /// <summary>Host side: gives the element a shared parameter.</summary>
        public Parameter AddParameter(string name, Guid guid, StorageType storageType, object value) =>
            AddParameter(new InternalDefinition(name, BuiltInParameter.INVALID), storageType, value, guid);

        private Parameter AddParameter(Definition definition, StorageType storageType, object value, Guid? guid = null)
        {
            var p = new Parameter(this, definition, storageType, value, guid);
            parameters.Add(p);
            return p;
        }

        public IList<Parameter> GetOrderedParameters() => parameters.ToList();

        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId && parameterId != BuiltInParameter.INVALID);

        public Parameter get_Parameter(Guid guid) => parameters.FirstOrDefault(p => p.SharedGuid == guid);

        public Parameter get_Parameter(Definition definition) => parameters.FirstOrDefault(p => p.Definition == definition);

        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);
    }
}
