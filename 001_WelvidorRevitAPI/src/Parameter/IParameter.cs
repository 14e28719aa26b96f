/*
 * Contract for a parameter described by its name and by shared and instance flags, extending an
 * identifier contract that exposes one identifying string.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Parameter
{
    public interface IParameter : IParameterIdentifier
    {
        string Name { get; set; }

        bool IsShared { get; set; }

        bool IsInstance { get; set; }
    }

    public interface IParameterIdentifier
    {
        string IdentifierString { get; }
    }
}
