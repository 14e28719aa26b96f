/*
 * Scope levels for object ids, and a contract that identifies a connector by integer id, direction
 * and location.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace Welvidor.RevitAPI.Element
{
    public enum ObjectIdScope
    {
        Private,
        Local,
        Global
    }

    public interface IConnectorIdentifier
    {
        int Id { get; }

        XYZ Direction { get; }

        XYZ Location { get; }
    }
}
