using System.Runtime.Versioning;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

namespace Welvidor.RevitAPI.Parameter
{
    /// <summary>
    /// The ParameterExtensions class adds extension methods to the Parameter class.
    /// </summary>
    public static class ParameterExtensions
    {
        /// <summary>
        /// Returns a unique string identifying the parameter within a document.
        /// 
        /// It uses the Parameter GUID for shared parameters, the Parameter
        /// BuiltInParameter ID for built-in parameters and the Parameter name for
        /// other parameters.
        /// </summary>
        /// <param name="p">Parameter</param>
        /// <returns>Parameter Id string</returns>
        public static string Identifier(this Autodesk.Revit.DB.Parameter p)
        {
            // Shared is checked first, so a shared parameter is identified by its GUID even before
            // the built-in check runs.
            if (p.IsShared)
            {
                return p.GUID.ToString();
            }

            if (p.IsBuiltIn())
            {
                // The "D" format gives the enum's integer value, not its member name.
                return ((InternalDefinition)p.Definition).BuiltInParameter.ToString(
                    "D");
            }

            // Two non-shared, non-built-in parameters with the same name get the same identifier.
            return p.Definition.Name;
        }

        /// <summary>
        /// Checks if the parameter is a built-in parameter
        /// </summary>
        /// <param name="p">Parameter</param>
        /// <returns>True if the parameter is a built-in paremeter or false otherwise</returns>
        public static bool IsBuiltIn(this Autodesk.Revit.DB.Parameter p)
        {
            // A hard cast: a definition that is not an InternalDefinition throws
            // InvalidCastException, and a null Definition throws NullReferenceException.
            return ((InternalDefinition)p.Definition).BuiltInParameter !=
                BuiltInParameter.INVALID;
        }

        /// <summary>
        /// Checks if the parameter is visible using the user interface. Built-in
        /// parameters are always visible by definition. Internal parameters are
        /// visible only if their Visible property is set to true.
        /// </summary>
        /// <param name="p">Parameter</param>
        /// <returns>True if the parameter is visible or false otherwise</returns>
        public static bool IsVisible(this Autodesk.Revit.DB.Parameter p)
        {
            // Definitions that are not internal count as visible, and so does a null Definition,
            // because the type pattern then fails.
            return !(p.Definition is InternalDefinition definition) ||
                definition.Visible;
        }

        /// <summary>
        /// Returns the parameter value as a ParameterValue object.
        /// </summary>
        /// <param name="p">Parameter</param>
        /// <returns>Parameter value as a ParameterValue object</returns>
        public static ParameterValue GetValue(this Autodesk.Revit.DB.Parameter p)
        {
            // Doubles are returned in internal units, without a unit.
            return p.GetValue(false);
        }

        /// <summary>
        /// Returns the parameter value as a ParameterValue object.
        /// 
        /// UseDisplayUnitType determines if the unit should be included in the
        /// parameter value. See the Element.AsValueString() and
        /// Element.AsDouble() methods.
        /// </summary>
        /// <param name="p">Parameter</param>
        /// <param name="useDisplayUnitType">Include unit in the value</param>
        /// <returns>Parameter value as a ParameterValue</returns>
        public static ParameterValue GetValue(
            this Autodesk.Revit.DB.Parameter p, bool useDisplayUnitType)
        {
            switch (p.StorageType)
            {
                case StorageType.Integer:
                    return new ParameterValue(p.AsInteger());

                case StorageType.Double:
                    if (!useDisplayUnitType)
                    {
                        return new ParameterValue(p.AsDouble());
                    }
                    ForgeTypeId? unit = null;
                    // GetUnitTypeId throws for parameters that have no unit. The value is then
                    // returned without a unit instead of failing.
                    try
                    {
                        unit = p.GetUnitTypeId();
                    }
                    catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                    {
                        unit = null;
                    }
                    return unit == null
                        ? new ParameterValue(p.AsDouble())
                        : new ParameterValue(p.AsDouble(), unit);

                case StorageType.String:
                    return new ParameterValue(p.AsString());

                case StorageType.ElementId:
                    return new ParameterValue(p.AsElementId());
            }

            // Any other storage type, such as None, yields an empty ParameterValue.
            return new ParameterValue();
        }
    }
}
