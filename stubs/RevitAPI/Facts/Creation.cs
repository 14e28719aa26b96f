// Stand-in for Revit's API (Autodesk.Revit.Creation): family instances placed in a project or a family document,
// in each placement form the project calls. Each one adds a FamilyInstance of the symbol to the document, holding
// its location, level, host and owner view. Revit can't be had here.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private Creation.Document create;
        private Creation.FamilyItemFactory familyCreate;

        public Creation.Document Create => create ??= new Creation.Document(this);
        public Creation.FamilyItemFactory FamilyCreate =>
            IsFamilyDocument ? familyCreate ??= new Creation.FamilyItemFactory(this) : throw new InvalidOperationException("The document is not a family document.");
    }

    public partial class FamilySymbol
    {
        public bool IsActive { get; private set; }
        public void Activate() => IsActive = true;
    }
}

namespace Autodesk.Revit.Creation
{
    public abstract partial class ItemFactoryBase
    {
        private protected readonly Autodesk.Revit.DB.Document document;

        private protected ItemFactoryBase(Autodesk.Revit.DB.Document document) { this.document = document; }

        public FamilyInstance NewFamilyInstance(Face face, Line position, FamilySymbol symbol) => Place(symbol, new LocationCurve(position));
        public FamilyInstance NewFamilyInstance(Line line, FamilySymbol symbol, View specView) => Place(symbol, new LocationCurve(line), view: specView);
        public FamilyInstance NewFamilyInstance(Reference reference, Line position, FamilySymbol symbol) =>
            Place(symbol, new LocationCurve(position), document.GetElement(reference.ElementId));
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) => Place(symbol, new LocationPoint(location));
        public FamilyInstance NewFamilyInstance(XYZ origin, FamilySymbol symbol, View specView) => Place(symbol, new LocationPoint(origin), view: specView);
        /// <summary>
        /// The face and reference direction are ignored here, so the instance gets no host, no
        /// level and no orientation, whereas Revit hosts a face-based instance on the face's
        /// element and turns it to the reference direction.
        /// </summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol) => Place(symbol, new LocationPoint(location));
        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            Place(symbol, new LocationPoint(location), document.GetElement(reference.ElementId));
        /// <summary>
        /// The structural type is ignored by every overload in this stub, while Revit gives the
        /// placed instance that structural type.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            Place(symbol, new LocationPoint(location), level: level);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType) =>
            Place(symbol, new LocationPoint(location), host);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType) =>
            Place(symbol, new LocationPoint(location), host);

        /// <summary>Adds an instance of the symbol; its level is the one given, else its host's; a point-placed one gets the symbol's connectors.</summary>
        private protected FamilyInstance Place(FamilySymbol symbol, Location location, Element host = null, Level level = null, View view = null)
        {
            if (!symbol.IsActive) throw new ArgumentException("The symbol is not active.", nameof(symbol));
            if (symbol.Document != document) throw new ArgumentException("The symbol is not in this document.", nameof(symbol));
            var instance = document.AddElement(new FamilyInstance { Symbol = symbol, Category = symbol.Category, Location = location, Host = host });
            instance.LevelId = level?.Id ?? host?.LevelId ?? ElementId.InvalidElementId;
            instance.OwnerViewId = view?.Id ?? ElementId.InvalidElementId;
            if (symbol.Connectors.Count > 0 && location is LocationPoint at)
            {
                instance.MEPModel = new MEPModel(instance);
                foreach (var c in symbol.Connectors) instance.MEPModel.ConnectorManager.Add(c.CopyMovedBy(at.Point));
            }
            return instance;
        }
    }

    public partial class Document : ItemFactoryBase
    {
        internal Document(Autodesk.Revit.DB.Document document) : base(document) { }

        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            Place(symbol, new LocationCurve(curve), level: level);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType) =>
            Place(symbol, new LocationPoint(location), host, level);
    }

    public partial class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(Autodesk.Revit.DB.Document document) : base(document) { }
    }
}
