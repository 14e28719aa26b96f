using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DBB = Welvidor.RevitAPI.Geometry.BoundingBox;
using Ele = Welvidor.RevitAPI.Element.ElemId;



namespace Welvidor.RevitAPI.View
{
    /// <summary>
    /// Extension methods on View. The view range methods cast to ViewPlan and throw
    /// InvalidCastException for other view types.
    /// </summary>
    public static class ViewExtensions
    {
        /// <summary>
        /// This method takes a point in physical units of screen and converts it 
        /// to the model coordinates of the view. Useful when projecting a point 
        /// clicked(physical) on screen to model space.
        /// </summary>
        /// <param name="view">view on which we want ot look at the model unit</param>
        /// <param name="screenPt">Position on screen(x,y pixels)</param>
        /// <param name="view">view in which screen point is located</param>
        /// <returns>equivalent point in model coordinates(in internal units - feet)</returns>
        public static XYZ ToModelCoordinatesIn(this Autodesk.Revit.DB.View view, Autodesk.Revit.UI.UIView uiView, System.Drawing.Point screenPt)
        {
            // Requires an open UIView whose window rectangle has non-zero width and height, since
            // both are divisors below.
            if (uiView == null)
            {
                throw new ArgumentNullException("uiView");
            }

            Rectangle rect = uiView.GetWindowRectangle();//gets coordinates in pixels
            IList<XYZ> zoomCorners = uiView.GetZoomCorners();//get zoom corners in model coordinates
            // GetZoomCorners returns the bottom-left corner first and the top-right corner second.
            XYZ bottomLeft = zoomCorners[0];
            XYZ topRight = zoomCorners[1];
            XYZ diag = topRight.Subtract(bottomLeft);
            double length = diag.GetLength();//gets the diagonal length
            XYZ viewDir = view.ViewDirection;//view direction or normal to the view window
            XYZ rightDir = view.RightDirection;//look right horizontally
            double hypo = Math.Sqrt(Math.Pow((screenPt.X - rect.Left), 2) +
                Math.Pow((screenPt.Y - rect.Bottom), 2));//hypotenuse value in screen coordinates
            // The angle between the screen x-axis and the line from the window's bottom-left
            // corner to the point lies in [0, π/2], because both offsets are absolute values. The
            // hypo == 0 guard avoids 0/0 when the point is on the corner.
            double angle = hypo == 0 ? 0 : Math.Acos((Math.Abs(screenPt.X - rect.Left)) / hypo);//This is to figure out
                                                                                //the Angle of new y-axis rotation
                                                                                //around z axis at bottomleft
                                                                                //corner is default, not
                                                                                //necessarily aligned with project
                                                                                //north.
            Transform tf = Transform.CreateRotationAtPoint(viewDir, angle, bottomLeft);
            XYZ newRightdir = tf.OfVector(rightDir).Normalize();
            // Ratios are 0 at the bottom-left corner and 1 at the opposite window edge.
            double xDistRatio = 1.0 * Math.Abs(screenPt.X - rect.Left) / Math.Abs(rect.Right - rect.Left);//distance from bottom left
                                                                                                         //normalized with screen width
            double yDistRatio = 1.0 * Math.Abs(screenPt.Y - rect.Bottom) / Math.Abs(rect.Top - rect.Bottom);//distance from bottom left
                                                                                                            //normalized with screen height
            double alpha = Math.Atan(1.0 * Math.Abs(rect.Top - rect.Bottom) / Math.Abs(rect.Right - rect.Left));//angle subtended by diagonal with the x-axis
            double x = Math.Abs(length * Math.Cos(alpha));//base of diagonally drawn right angle triangle
            double y = Math.Abs(length * Math.Sin(alpha));//height of diagonally drawn right angle triangle
            // Example: an 800 x 600 pixel window with a model diagonal of 10 gives alpha =
            // atan(600/800), x = 8 and y = 6. A point 400 px right of and 300 px up from the
            // corner gives ratios of 0.5 each, so minHypo = sqrt(4² + 3²) = 5.
            double minHypo = Math.Sqrt(Math.Pow(x * xDistRatio, 2) +
                Math.Pow(y * yDistRatio, 2));//this is the distance on model space corresponding to
                                             //line in physical space.

            return bottomLeft + (newRightdir * minHypo);
        }

        /// <summary>
        /// This method takes a point in model coordinates and gives the screen points
        /// </summary>
        /// <paramname="uiView">
        /// UIView object.Usage:
        /// one can get the UIview from uidocument.
        /// </param>
        /// <paramname="modePt">Model point</paramname>
        /// <paramname="physicalPt">Screen coordinates</paramname>
        public static System.Drawing.Point ToPhysicalCoordinates(this Autodesk.Revit.DB.View view, 
            Autodesk.Revit.UI.UIView uiView, XYZ modelPt)
        {
            // Inverse of ToModelCoordinatesIn. The model offset from the bottom-left zoom corner
            // is projected onto the view's right and up directions, then scaled to the window
            // size.
            if(modelPt==null)
            {
                throw new ArgumentNullException("modelPt");
            }

            if(uiView == null)
            {
                throw new ArgumentNullException("uiView");
            }

            IList<XYZ> corners = uiView.GetZoomCorners();
            XYZ bottomLeft = corners[0];
            XYZ topRight = corners[1];
            XYZ diag = topRight.Subtract(bottomLeft);
            double length = diag.GetLength();//gets the diagonal length
            XYZ upDir = view.UpDirection;//Up vertical
            XYZ rightDir = view.RightDirection;//look right horizontally
            XYZ difVec = modelPt.Subtract(bottomLeft);//Vector difference between model point and bottom left corner
                                                      //Remember- screen origin is at bottom left vertex of viewarea
            double yComp = Math.Abs(upDir.DotProduct(difVec));//y-component of difVec in view dir
            double xComp = Math.Abs(rightDir.DotProduct(difVec));//x -component of difVec in view dir 
            Rectangle rect = uiView.GetWindowRectangle();

            double alpha = Math.Atan(1.0 * Math.Abs(rect.Top - rect.Bottom) / Math.Abs(rect.Right - rect.Left));//angle subtended by diagonal with the x-axis
            double x = Math.Abs(length * Math.Cos(alpha));//base of diagonally drawn right angle triangle
            double y = Math.Abs(length * Math.Sin(alpha));//height of diagonally drawn right angle triangle
            // With the 8 x 6 model extent of an 800 x 600 window, a point offset 4 right and 3 up
            // gives ratios of 0.5. It lands 400 px from rect.Left and 300 px from rect.Bottom.
            double xDistRatio = xComp / (x);
            double yDistRatio = yComp / (y);

            // The int cast truncates toward zero, e.g. 400.9 becomes 400.
            int xScreen = (int)(rect.Left + (rect.Right - rect.Left) * xDistRatio);
            int yScreen = (int)(rect.Bottom + (rect.Top - rect.Bottom) * yDistRatio);

            return new System.Drawing.Point(xScreen, yScreen);
        }

        /// <summary>
        /// This method creates a sketchplane for a given view.
        /// The view can be a 3d view or planar view
        /// </summary>
        /// <paramname="view">the revit view for which the sketchplane has to be made</paramname>
        public static void CreateSketchPlane(this Autodesk.Revit.DB.View view)
        {
            // A null view is ignored. Otherwise SketchPlane.Create changes the document, so this
            // must run inside an open transaction.
            if (view == null)
            {
                return;
            }

            XYZ orig = view.Origin;
            XYZ rightDir = view.RightDirection;
            XYZ upDir = view.UpDirection;
            Plane geom = null;
            //following logic is needed because when we change the sketchplane on 3d view, views goes to wirreframe mode
            if (view is View3D)
            {
                // 3D views get a horizontal plane through the view origin rather than the view's
                // own orientation.
                geom = Plane.CreateByOriginAndBasis(orig, XYZ.BasisX, XYZ.BasisY);
            }
            else
            {
                geom = Plane.CreateByOriginAndBasis(orig, rightDir, upDir);
            }
            SketchPlane skplane = SketchPlane.Create(view.Document, geom);
            view.SketchPlane = skplane;
        }

        /// <summary>
        /// Gets if the view is controlled by template or not.
        /// </summary>
        /// <paramname name="view">Autodesk.Revit.DB.View</paramname>
        /// <returns></returns>
        public static bool NotControlledByTemplate(this Autodesk.Revit.DB.View view)
        {
            // True when the view has no valid template, or when its template leaves the parameter
            // with id value -1006961 uncontrolled. Any other template gives false.
            ElementId viewTempId = view.ViewTemplateId;//gets the id of the view template of this view.
            bool notControlled = false;
            if (!Ele.IsNullOrInvalid(viewTempId))//if id is valid
            {
                Autodesk.Revit.DB.Element viewTempEle = view.Document.GetElement(viewTempId);
                Autodesk.Revit.DB.View viewTempView = viewTempEle as Autodesk.Revit.DB.View;
                ICollection<ElementId> eleIds = viewTempView.GetNonControlledTemplateParameterIds();
                foreach (ElementId eleId in eleIds)//for parameters within view template
                {
                    if (Ele.GetValue(eleId) == -1006961L)//if view Category parameter
                    {
                        notControlled = true;//if view category parameter is among non controlled template parameters
                        break;
                    }
                }
            }
            else
            {
                notControlled = true;
            }

            return notControlled;
        }

        /// <summary>
        /// checks if the view is an internal revit view which the user do not have control over.
        /// </summary>
        /// <paramname name="v">View object</paramname>
        /// <returns>true if this is a revit view else false</returns>
        public static bool IsRevitInternalView(this Autodesk.Revit.DB.View v)
        {
            // Views of these three types count as internal; every other type returns false.
            if (v.ViewType == ViewType.Internal || v.ViewType == ViewType.ProjectBrowser ||
                    v.ViewType == ViewType.SystemBrowser)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the UIView object for a given view
        /// </summary>
        /// <paramname="view">View of which the UIView callingassembly needed</paramname>
        /// <returns>
        /// The UIView object of the view if found else 
        /// null
        /// </returns>
        public static Autodesk.Revit.UI.UIView UiView(this Autodesk.Revit.DB.View view)
        {
            if (view == null)
            {
                return null;
            }

            // Only views open in the UI are found; a view that is not open returns null. Each call
            // builds a new UIDocument around the view's document.
            Autodesk.Revit.UI.UIDocument uidoc = new Autodesk.Revit.UI.UIDocument(view.Document);
            IList<Autodesk.Revit.UI.UIView> liUiViews = uidoc.GetOpenUIViews();
            foreach (Autodesk.Revit.UI.UIView uiView in liUiViews)
            {
                if (uiView.ViewId.Equals(view.Id))
                {
                    return uiView;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the id of the level defining the given viewrange plane
        /// </summary>
        /// <paramname="currentView">The current view.Should be plan view.</paramname>
        /// <paramname="clipPlane">can be either top,cut or bottom plane</paramname>
        /// <returns>LevelId of defining level</returns>
        public static ElementId ViewRangeLevelId(this Autodesk.Revit.DB.View currentView, PlanViewPlane clipPlane)
        {
            // Throws InvalidCastException when currentView is not a ViewPlan.
            ViewPlan plan = (ViewPlan)currentView;
            PlanViewRange range = plan.GetViewRange();
            return range.GetLevelId(clipPlane);
        }

        /// <summary>
        /// Gets the elevation of the viewrange level (in millimeters)
        /// </summary>
        /// <param name="currentView">The current view.</param>
        /// <param name="clipPlane">can be either top,cut or bottom plane</param>
        /// <returns>the viewrangeelevation in mm</returns>
        public static double ViewRangeElevation_mm(this Autodesk.Revit.DB.View currentView, PlanViewPlane clipPlane)
        {
            // The result is in millimetres. Sentinel levels return ±99999999 directly, with no
            // offset and no unit conversion.
            double projectElev = 0.0;
            ViewPlan plan = (ViewPlan)currentView;
            PlanViewRange range = plan.GetViewRange();
            ElementId levId = range.GetLevelId(clipPlane);
            double offset = range.GetOffset(clipPlane);
            if (levId != null)
            {
                if (levId == PlanViewRange.Unlimited ||
                    levId == PlanViewRange.LevelAbove ||
                    levId == PlanViewRange.LevelBelow)
                {
                    double vpValue;
                    //When level is unlimited, we can not get its real elevation.
                    //In Revit UI, you can see it shows about -40,000 mm or 40,000 mm
                    //for example if clipPlane is viewdepth and its ULLONG_MAX , we can see the 
                    //value as -35 meter in the properties palette which means that the view
                    //depth goes till -35 meters

                    if (clipPlane == PlanViewPlane.ViewDepthPlane)
                    {
                        // The depth plane gets the negative sentinel and the other planes the
                        // positive one. Ceiling plans look up, so the sign is flipped below.
                        vpValue = -99999999.0;
                    }
                    else
                    {
                        vpValue = 99999999.0;// corresponds to unlimited viewrange elevation
                    }

                    if (currentView.ViewType == ViewType.CeilingPlan)
                    {
                        vpValue *= -1;
                    }
                    return vpValue;
                }
            }

            // A null level id falls through with projectElev 0, giving 0 mm.
            if (levId != null)
            {
                Autodesk.Revit.DB.Element elem = currentView.Document.GetElement(levId);
                if (elem == null)
                {
                    return 0.0;
                }

                Level lev = (Level)elem;
                // ProjectElevation and offset are in internal units (feet): a level at 10 ft with
                // an offset of 1 ft gives 11 ft = 3352.8 mm.
                projectElev = lev.ProjectElevation + offset;
            }

            return UnitUtils.ConvertFromInternalUnits(projectElev, UnitTypeId.Millimeters);
        }

        /// <summary>
        /// Creates a bounding box for current view.
        /// If section box is active, then its bounding box
        /// is returned.
        /// If crop is active, then its bounding box is returned.
        /// else a very large bounding box is returned.
        /// For plan views the height is taken from the view range.
        /// </summary>
        /// <returns>BoundingBox</returns>
        public static DBB BoundingBox(this Autodesk.Revit.DB.View view)
        {
            //Get a bounding box just enclosing the unrotated crop box or the section box
            bool sectionBoxFull = false;
            // Source order: the active section box of a 3D view, then the crop box if it is
            // active, otherwise a ±999999 box in internal units.
            BoundingBoxXYZ viewBoundingBox = new BoundingBoxXYZ();

            if (view.ViewType == ViewType.ThreeD)
            {
                View3D view3D = (View3D)view;
                if (view3D.IsSectionBoxActive)
                {
                    viewBoundingBox = view3D.GetSectionBox();
                    sectionBoxFull = true;
                }
            }

            if (!sectionBoxFull)
            {
                if (!view.CropBoxActive)
                {
                    viewBoundingBox.Min = new XYZ(
          -999999, -999999, -999999);
                    viewBoundingBox.Max = new XYZ(
                      999999, 999999, 999999);
                }
                else
                {
                    viewBoundingBox = view.CropBox;
                }
            }

            DBB bbox = null;

            if (view is ViewPlan)
            {
                double lvlUp = 0.0;
                // Ceiling plans look up, so the top is the higher of the cut and depth elevations
                // and the bottom comes from the bottom clip plane. Other plans span from view
                // depth up to the cut plane.
                if (view.ViewType == ViewType.CeilingPlan)
                {
                    double isoDepth = ViewRangeElevation_mm(view, PlanViewPlane.ViewDepthPlane);
                    double isoCut = ViewRangeElevation_mm(view, PlanViewPlane.CutPlane);

                    if (isoCut > isoDepth)
                    {
                        lvlUp = isoCut;
                    }
                    else
                    {
                        lvlUp = isoDepth;
                    }
                }
                else
                {
                    lvlUp = ViewRangeElevation_mm(view, PlanViewPlane.CutPlane);
                }

                double lvlDown = 0.0;

                if (view.ViewType == ViewType.CeilingPlan)
                {
                    lvlDown = ViewRangeElevation_mm(view, PlanViewPlane.BottomClipPlane);
                }
                else
                {
                    lvlDown = ViewRangeElevation_mm(view, PlanViewPlane.ViewDepthPlane);
                }

                // View range elevations come back in millimetres and are converted to internal
                // units here. A sentinel of 99999999 mm becomes about 328084 ft.
                bbox = new DBB(new XYZ(viewBoundingBox.Min.X, viewBoundingBox.Min.Y,
                    UnitUtils.ConvertToInternalUnits(lvlDown, UnitTypeId.Millimeters)),
                    new XYZ(viewBoundingBox.Max.X, viewBoundingBox.Max.Y,
                    UnitUtils.ConvertToInternalUnits(lvlUp, UnitTypeId.Millimeters)));
            }
            else
            {
                if (viewBoundingBox != null)
                {
                    bbox = new DBB(viewBoundingBox.Min, viewBoundingBox.Max);
                }
            }

            if (bbox == null)
            {
                return null;
            }

            // A box without a transform is treated as already being in model coordinates.
            Transform viewTransform = viewBoundingBox.Transform;
            if (viewTransform == null)
            {
                viewTransform = Transform.Identity;
            }

            DBB transformbbox = bbox.BoundingBoxInCs(viewTransform);

            //a plan's heights are elevations already; other boxes' heights are in their own coordinates
            return new DBB(new XYZ(transformbbox.Min.X, transformbbox.Min.Y, view is ViewPlan ? bbox.Min.Z : transformbbox.Min.Z),
                new XYZ(transformbbox.Max.X, transformbbox.Max.Y, view is ViewPlan ? bbox.Max.Z : transformbbox.Max.Z));
        }

        /// <summary>
        /// Checks if a view contains given point
        /// </summary>
        /// <param name="positions">List of points</param>
        /// <returns>bool</returns>
        public static bool ContainsPoints(this Autodesk.Revit.DB.View view, List<XYZ> positions)
        {
            // True as soon as one point lies in the view box. A null or empty list, or a view
            // without a box, gives false.
            if (positions == null)
            {
                return false;
            }

            DBB viewbbox = view.BoundingBox();
            if (viewbbox == null)
            {
                return false;
            }

            foreach (XYZ position in positions)
            {
                bool ispinRange = viewbbox.IsPointInBoundingBox(position);
                if (ispinRange)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks intersection of view bounding box
        /// with given bounding boxes.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="boundingboxes">Boundingboxes of e.g. activeview and linkedview</param>
        /// <returns>true (of intersects) else false</returns>
        public static bool IntersectsBoundingBox(this Autodesk.Revit.DB.View view, List<DBB> boundingboxes)
        {
            // True if any box intersects the view box. A null or empty list, or a view without a
            // box, gives false.
            if (boundingboxes == null)
            {
                return false;
            }

            DBB viewbbox = view.BoundingBox();
            if (viewbbox == null)
            {
                return false;
            }

            foreach (DBB boundingbox in boundingboxes)
            {
                bool isIntersecting = viewbbox.Intersects(boundingbox);
                if (isIntersecting)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
