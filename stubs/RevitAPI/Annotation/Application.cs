// Stand-in for Revit's API: the document's application and its tolerance, which line styles and markers read.
// As in Revit, a document is one of its application's open documents.
// Revit can't be had here.
namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private Autodesk.Revit.ApplicationServices.Application application;

        public Autodesk.Revit.ApplicationServices.Application Application
        {
            get
            {
                if (application == null)
                {
                    application = new Autodesk.Revit.ApplicationServices.Application();
                    application.Documents.Insert(this);
                }
                return application;
            }
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        /// <summary>The shortest curve Revit draws: 1/256 ft.</summary>
        public double ShortCurveTolerance => 1.0 / 256;
    }
}
