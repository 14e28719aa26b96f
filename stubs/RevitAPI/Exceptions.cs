// Stand-in for Revit's API (Autodesk.Revit.Exceptions): the exceptions that the project catches or that the
// stand-in throws where Revit would. Revit can't be had here.
namespace Autodesk.Revit.Exceptions
{
    public partial class InvalidOperationException : System.InvalidOperationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    public partial class ArgumentOutOfRangeException : System.ArgumentOutOfRangeException { }

    public partial class ArgumentNullException : System.ArgumentNullException { }
}
