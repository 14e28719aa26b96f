// Stand-in for Revit's API (Autodesk.Revit.DB): the project's shared location, its base point and survey point.
// Shared coordinates of a point p: the location's position turned by its angle about Z, plus its offset.
// Revit can't be had here.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest; NorthSouth = northSouth; Elevation = elevation; Angle = angle;
        }

        public double EastWest { get; set; }
        public double NorthSouth { get; set; }
        public double Elevation { get; set; }
        /// <summary>The angle from project north to true north, in radians.</summary>
        public double Angle { get; set; }
    }

    public partial class ProjectLocation : Element
    {
        /// <summary>The shared position of the internal origin.</summary>
        private ProjectPosition origin = new ProjectPosition(0, 0, 0, 0);

        private static Transform Rotation(double angle) => Transform.CreateRotation(XYZ.BasisZ, angle);

        public ProjectPosition GetProjectPosition(XYZ point)
        {
            var p = Rotation(origin.Angle).OfPoint(point);
            return new ProjectPosition(origin.EastWest + p.X, origin.NorthSouth + p.Y, origin.Elevation + p.Z, origin.Angle);
        }

        public void SetProjectPosition(XYZ point, ProjectPosition position)
        {
            var p = Rotation(position.Angle).OfPoint(point);
            origin = new ProjectPosition(position.EastWest - p.X, position.NorthSouth - p.Y, position.Elevation - p.Z, position.Angle);
        }
    }

    public partial class Document
    {
        private ProjectLocation activeProjectLocation;

        public ProjectLocation ActiveProjectLocation => activeProjectLocation ??= AddElement(new ProjectLocation { Name = "Internal" });
    }

    public partial class BasePoint : Element
    {
        private BasePoint(bool isShared) { IsShared = isShared; }

        /// <summary>True for the survey point, false for the project base point.</summary>
        public bool IsShared { get; }

        /// <summary>Position in internal coordinates (host side: set where the point stands).</summary>
        public XYZ Position { get; set; } = XYZ.Zero;

        public XYZ SharedPosition
        {
            get
            {
                var pp = Document.ActiveProjectLocation.GetProjectPosition(Position);
                return new XYZ(pp.EastWest, pp.NorthSouth, pp.Elevation);
            }
        }

        public static BasePoint GetProjectBasePoint(Document document) => Get(document, false);
        public static BasePoint GetSurveyPoint(Document document) => Get(document, true);

        private static BasePoint Get(Document document, bool isShared) =>
            document.Elements.OfType<BasePoint>().FirstOrDefault(b => b.IsShared == isShared) ?? document.AddElement(new BasePoint(isShared));
    }
}
