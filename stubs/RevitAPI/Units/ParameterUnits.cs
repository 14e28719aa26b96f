// Stand-in for Revit's API (Autodesk.Revit.DB): the spec of a parameter definition, its visibility and the unit
// of a parameter, read from the units of the element's document. Revit can't be had here.
namespace Autodesk.Revit.DB
{
    public abstract partial class Definition
    {
        private ForgeTypeId dataType = new ForgeTypeId();

        public ForgeTypeId GetDataType() => dataType;

        /// <summary>Host side: the spec of the parameter's values.</summary>
        public void SetDataType(ForgeTypeId spec) => dataType = spec;
    }

    public partial class InternalDefinition
    {
        /// <summary>Whether the user interface shows the parameter (host side: settable).</summary>
        public bool Visible { get; set; } = true;
    }

    public partial class Parameter
    {
        public ForgeTypeId GetUnitTypeId()
        {
            var spec = Definition.GetDataType();
            if (!UnitUtils.IsMeasurableSpec(spec)) throw new Exceptions.InvalidOperationException("The parameter has no measurable spec.");
            return Element.Document.GetUnits().GetFormatOptions(spec).GetUnitTypeId();
        }
    }
}
