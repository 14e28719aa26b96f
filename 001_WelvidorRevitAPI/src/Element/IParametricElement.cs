/*
 * A parameter role enumeration whose only member is Area, and a contract that updates parameters
 * for a role and returns a success flag.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Element
{
    public enum ParameterRole
    {
        Area
    }

    public interface IParametricElement
    {
        bool UpdateParameters(ParameterRole role);
    }
}
