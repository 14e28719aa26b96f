/*
 * Arguments for a task: the UI document it targets and an untyped argument.
 */
using Autodesk.Revit.UI;

namespace Welvidor.RevitAPI.Communication.Interfaces
{
    public interface ITaskArgs
    {
        UIDocument UiDocument { get; set; }

        object Argument { get; set; }
    }
}
