// Stand-in for Revit's API (Autodesk.Revit.Exceptions): the exceptions the project catches. Revit can't be had here.
namespace Autodesk.Revit.Exceptions
{
    public partial class ApplicationException : System.Exception
    {
        public ApplicationException(string message) : base(message) { }
    }

    public partial class ArgumentsInconsistentException : ApplicationException
    {
        public ArgumentsInconsistentException(string message) : base(message) { }
    }
}
