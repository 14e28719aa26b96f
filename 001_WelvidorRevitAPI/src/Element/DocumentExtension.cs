/*
 * Extension methods on a Revit Document for placing family instances, looking up elements,
 * querying worksharing and cloud state, and resolving levels and phases. Each NewFamilyInstance
 * overload checks its arguments and activates the symbol if needed. It then calls FamilyCreate
 * when the document is a family document and Create otherwise; two overloads refuse family
 * documents instead. The lookup helpers convert between ElementId, UniqueId and an ObjectId that
 * may point into a linked model, and return an empty string, InvalidElementId or null when nothing
 * is found. The worksharing helpers check IsWorkshared before calling worksharing APIs, and the
 * level and phase helpers scan whole collections.
 */
using System;
using System.Collections.Generic;

using Welvidor.RevitAPI.IFC;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.IFC;


namespace Welvidor.RevitAPI.Element
{
    using Element = Autodesk.Revit.DB.Element;
    using Document = Autodesk.Revit.DB.Document;
    using View = Autodesk.Revit.DB.View;

    /// <summary>
    /// Static holder for the extensions; it keeps no state, so every method works only from the
    /// document and arguments passed in.
    /// </summary>
    public static class DocumentExtension
    {
        /// <summary>
        /// Places an instance on a face along a line; the null checks run before any document
        /// change, so bad input throws before the symbol is activated.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, Face face, Line position, FamilySymbol symbol)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (face == null)
            {
                throw new ArgumentNullException(nameof(face));
            }
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            // A symbol must be active before Revit places an instance of it, and Activate changes
            // the document, so callers need an open transaction.
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            // Family documents expose creation through FamilyCreate and projects through Create,
            // so the same call is routed by document kind.
            if (doc.IsFamilyDocument)
            {
                return doc.FamilyCreate.NewFamilyInstance(face, position, symbol);
            }
            else
            {
                return doc.Create.NewFamilyInstance(face, position, symbol);
            }
        }

        /// <summary>
        /// Places a line-based instance in the given view, such as a detail item; the view is
        /// required and checked like the other arguments.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, Line line, FamilySymbol symbol, View specView)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (line == null)
            {
                throw new ArgumentNullException(nameof(line));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (specView == null)
            {
                throw new ArgumentNullException(nameof(specView));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            if (doc.IsFamilyDocument)
            {
                return doc.FamilyCreate.NewFamilyInstance(line, symbol, specView);
            }
            else
            {
                return doc.Create.NewFamilyInstance(line, symbol, specView);
            }
        }

        /// <summary>
        /// Same as the face overload, but the host face is given as a Reference, which can also
        /// point at faces in linked models.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, Reference reference, Line position, FamilySymbol symbol)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (reference == null)
            {
                throw new ArgumentNullException(nameof(reference));
            }
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            if (doc.IsFamilyDocument)
            {
                return doc.FamilyCreate.NewFamilyInstance(reference, position, symbol);
            }
            else
            {
                return doc.Create.NewFamilyInstance(reference, position, symbol);
            }
        }

        /// <summary>
        /// Places an instance at a point with the given structural type; no level or host is given
        /// here.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            if (doc.IsFamilyDocument)
            {
                return doc.FamilyCreate.NewFamilyInstance(location, symbol, structuralType);
            }
            else
            {
                return doc.Create.NewFamilyInstance(location, symbol, structuralType);
            }
        }

        /// <summary>
        /// Places a view-specific instance at a point, such as an annotation, in the given view.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, XYZ origin, FamilySymbol symbol, View specView)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (origin == null)
            {
                throw new ArgumentNullException(nameof(origin));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (specView == null)
            {
                throw new ArgumentNullException(nameof(specView));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            if (doc.IsFamilyDocument)
            {
                return doc.FamilyCreate.NewFamilyInstance(origin, symbol, specView);
            }
            else
            {
                return doc.Create.NewFamilyInstance(origin, symbol, specView);
            }
        }

        /// <summary>
        /// Places an instance along a curve on a level, for example a structural framing member;
        /// only project documents are accepted.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (curve == null)
            {
                throw new ArgumentNullException(nameof(curve));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (level == null)
            {
                throw new ArgumentNullException(nameof(level));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            // Family documents are rejected with an exception before any creation call, although
            // the symbol may already have been activated above.
            if (doc.IsFamilyDocument)
            {
                throw new ArgumentNullException("This Overload Does not support for Family Document");
            }
            else
            {
                return doc.Create.NewFamilyInstance(curve, symbol, level, structuralType);
            }
        }

        /// <summary>
        /// Places an instance on a face at a point, with referenceDirection fixing its rotation
        /// within the face plane.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (face == null)
            {
                throw new ArgumentNullException(nameof(face));
            }
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            if (referenceDirection == null)
            {
                throw new ArgumentNullException(nameof(referenceDirection));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            if (doc.IsFamilyDocument)
            {
                return doc.FamilyCreate.NewFamilyInstance(face, location, referenceDirection, symbol);
            }
            else
            {
                return doc.Create.NewFamilyInstance(face, location, referenceDirection, symbol);
            }
        }

        /// <summary>
        /// Reference-based variant of the face, point and direction overload.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (reference == null)
            {
                throw new ArgumentNullException(nameof(reference));
            }
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            if (referenceDirection == null)
            {
                throw new ArgumentNullException(nameof(referenceDirection));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            if (doc.IsFamilyDocument)
            {
                return doc.FamilyCreate.NewFamilyInstance(reference, location, referenceDirection, symbol);
            }
            else
            {
                return doc.Create.NewFamilyInstance(reference, location, referenceDirection, symbol);
            }
        }

        /// <summary>
        /// Places an instance at a point associated with a level; family documents are routed to
        /// FamilyCreate here.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (level == null)
            {
                throw new ArgumentNullException(nameof(level));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            if (doc.IsFamilyDocument)
            {
                return doc.FamilyCreate.NewFamilyInstance(location, symbol, level, structuralType);
            }
            else
            {
                return doc.Create.NewFamilyInstance(location, symbol, level, structuralType);
            }
        }

        /// <summary>
        /// Places a hosted instance at a point, such as a door in a wall; the host must be
        /// non-null.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            if (doc.IsFamilyDocument)
            {
                return doc.FamilyCreate.NewFamilyInstance(location, symbol, host, structuralType);
            }
            else
            {
                return doc.Create.NewFamilyInstance(location, symbol, host, structuralType);
            }
        }

        /// <summary>
        /// Places an instance with both a host and a level; only location and symbol are checked
        /// here, so host and level reach Revit as given, and family documents are rejected.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            if (doc.IsFamilyDocument)
            {
                throw new ArgumentNullException("This Overload Does not support for Family Document");
            }
            else
            {
                return doc.Create.NewFamilyInstance(location, symbol, host, level, structuralType);
            }
        }

        /// <summary>
        /// Hosted placement with an explicit referenceDirection that orients the instance; all five
        /// reference arguments are checked before creation.
        /// </summary>
        public static FamilyInstance NewFamilyInstance(this Document doc, XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (location == null)
            {
                throw new ArgumentNullException(nameof(location));
            }
            if (symbol == null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }
            if (referenceDirection == null)
            {
                throw new ArgumentNullException(nameof(referenceDirection));
            }
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }
            if (doc.IsFamilyDocument)
            {
                return doc.FamilyCreate.NewFamilyInstance(location, symbol, referenceDirection, host, structuralType);
            }
            else
            {
                return doc.Create.NewFamilyInstance(location, symbol, referenceDirection, host, structuralType);
            }
        }

        /// <summary>
        /// Returns the element's UniqueId, or an empty string when the id does not resolve to an
        /// element in this document.
        /// </summary>
        public static string GetUniqueId(this Document doc, ElementId elemId)
        {
            Element elem = doc.GetElement(elemId);
            if (elem != null)
            {
                return elem.UniqueId;
            }
            return String.Empty;
        }

        /// <summary>
        /// Reverse of GetUniqueId: a null or empty uniqueId, or one with no matching element,
        /// yields InvalidElementId instead of throwing.
        /// </summary>
        public static ElementId GetElementId(this Document doc, string uniqueId)
        {
            if(String.IsNullOrEmpty(uniqueId))
            {
                return ElementId.InvalidElementId;
            }
            Element elem = doc.GetElement(uniqueId);
            if (elem != null)
            {
                return elem.Id;
            }
            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Resolves by UniqueId and returns the element's Name, or an empty string for empty input
        /// or a missing element.
        /// </summary>
        public static string GetElementName(this Document doc, string uniqueId)
        {
            if (String.IsNullOrEmpty(uniqueId))
            {
                return String.Empty;
            }
            Element elem = doc.GetElement(uniqueId);
            if (elem != null)
            {
                return elem.Name;
            }
            return String.Empty;
        }

        /// <summary>
        /// Resolves an ObjectId in steps: an empty id gives null, a valid ElementId is looked up
        /// directly, and otherwise the UniqueId is used either in this document or in a linked
        /// document.
        /// </summary>
        public static Element GetElement(this Document doc, ObjectId objId)
        {
            if(objId.IsEmpty)
            {
                return null;
            }

            // A valid ElementId takes priority, so ProjectId and UniqueId are ignored when it is
            // set.
            if(objId.ElementId != ElementId.InvalidElementId)
            {
                return doc.GetElement(objId.ElementId);
            }

            // Link Model or Self Model
            if (String.IsNullOrEmpty(objId.ProjectId))
            {
                return doc.GetElement(objId.UniqueId);
            }

            // Project - Link Document
            Element elemProject = doc.GetElement(objId.ProjectId);
            if (elemProject == null)
            {
                return null;
            }

            RevitLinkInstance linkInstance = elemProject as RevitLinkInstance;
            if (linkInstance == null)
            {
                return null;
            }
            // GetLinkDocument gives null when the link is not loaded, which also yields null here.
            Document docLink = linkInstance.GetLinkDocument();
            if (docLink == null)
            {
                return null;
            }
            Element elem = docLink.GetElement(objId.UniqueId);
            if (elem != null)
            {
                return elem;
            }
            return null;
        }

        /// <summary>
        /// Builds a project GUID from the IFC project-level GUID of type Building, converted from
        /// its IFC text form by IfcGuid.FromIfcGuid.
        /// </summary>
        public static Guid GlobalId(this Document doc)
        {
            string ifcGuid = ExporterIFCUtils.CreateProjectLevelGUID(doc, IFCProjectLevelGUIDType.Building);
            Guid guid = IfcGuid.FromIfcGuid(ifcGuid);
            // An empty result falls back to the gbXML document id; only when both are Guid.Empty
            // does the call throw.
            if (guid.Equals(Guid.Empty))
            {
                guid = doc.GetGBXMLDocumentId();
                if (guid.Equals(Guid.Empty))
                {
                    throw new InvalidOperationException("Project GUID creation failed");
                }
            }
            return guid;
        }

        /// <summary>
        /// Returns null for non-workshared documents instead of calling
        /// GetWorksharingCentralModelPath on them.
        /// </summary>
        public static ModelPath GetWorksharingCentralModelPathSafe(this Document doc)
        {
            if(doc.IsWorkshared == false)
            {
                return null;
            }
            return doc.GetWorksharingCentralModelPath();
        }

        /// <summary>
        /// True when the open file is the central model: either the central path is empty or it
        /// compares equal to this document's own path.
        /// </summary>
        public static bool IsCentral(this Document doc)
        {
            if (doc.IsWorkshared == false)
            {
                return false;
            }
            // IsWorkshared was checked above, so this returns a real ModelPath and the Empty check
            // below does not see null.
            ModelPath centralPath = GetWorksharingCentralModelPathSafe(doc);
            ModelPath documentPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(doc.PathName);
            if(centralPath.Empty)
            {
                return true;
            }
            return (centralPath.Compare(documentPath) == 0);
        }

        /// <summary>
        /// Thin wrapper over IsModelInCloud, used by the path helpers below so the cloud check is
        /// made in one place.
        /// </summary>
        public static bool IsModelInCloudSafe(this Document doc)
        {
            return doc.IsModelInCloud;
        }

        /// <summary>
        /// Sets exactly one of the outputs: cloudPath for cloud models and docPath for local files;
        /// the other one is null.
        /// </summary>
        public static void GetPath(this Document doc, out ModelPath cloudPath, out string docPath)
        {
            if(DocumentExtension.IsModelInCloudSafe(doc))
            {
                cloudPath = doc.GetCloudModelPath();
                docPath = null;
            }
            else
            {
                docPath = doc.PathName;
                cloudPath = null;
            }
        }

        /// <summary>
        /// Returns null for local models instead of calling GetCloudModelPath.
        /// </summary>
        public static ModelPath GetCloudModelPathSafe(this Document doc)
        {
            if (DocumentExtension.IsModelInCloudSafe(doc) == false)
            {
                return null;
            }
            return doc.GetCloudModelPath();
        }

        /// <summary>
        /// Detects a workshared document that is neither a central nor a local model by reading the
        /// non-public IsLocalModel and IsCentralModel properties through reflection.
        /// </summary>
        public static bool IsUnsavedCentralModel(this Document doc)
        {
            if (doc.IsWorkshared == false)
            {
                return false;
            }
            var isLocal = doc?.GetType()?.GetProperty("IsLocalModel", 
                System.Reflection.BindingFlags.Instance | 
                System.Reflection.BindingFlags.NonPublic);
            var isCentral = doc?.GetType()?.GetProperty("IsCentralModel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // If either property is not found by reflection, the method returns false instead of
            // guessing.
            if (isLocal != null && isCentral != null)
            {
                var central = (bool)isCentral.GetValue(doc);
                var local = (bool)isLocal.GetValue(doc);
                return (!central && !local);
            }

            return false;
        }

        /// <summary>
        /// Returns the editable flag from GetElementEditPermissionInfo; the fallback true is
        /// reached only if that call returns false.
        /// </summary>
        public static bool PermissionToEditElement(this Document doc, ElementId elemId)
        {
            bool editable = false;
            String owner = String.Empty;
            if(doc.GetElementEditPermissionInfo(elemId, out editable, out owner))
            {
                return editable;
            }
            return true;
        }

        /// <summary>
        /// Fills editable and owner from the element's checkout status and returns true after that.
        /// </summary>
        public static bool GetElementEditPermissionInfo(this Document doc, ElementId elemId, out bool editable, out String owner)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (elemId == null)
            {
                throw new ArgumentNullException(nameof(elemId));
            }

            editable = false;
            owner = String.Empty;
            // Non-workshared documents are marked editable, and the checkout status below can only
            // raise editable to true, never clear it.
            if (doc.IsWorkshared == false)
            {
                editable = true;
            }
            CheckoutStatus checkoutStatus = WorksharingUtils.GetCheckoutStatus(doc, elemId, out owner);
            // NotOwned and OwnedByCurrentUser allow editing; any other status leaves editable
            // false, with owner naming the holder as reported by Revit.
            if (checkoutStatus == CheckoutStatus.NotOwned ||
                checkoutStatus == CheckoutStatus.OwnedByCurrentUser)
            {
                editable = true;
            }

            return true;
        }

        /// <summary>
        /// Deletes each valid element the user may edit and sums the number of ids Revit reports
        /// deleted. Because dependent elements can be deleted too, the total can exceed the list
        /// length.
        /// </summary>
        public static int Delete(this Document doc, List<Element> elements)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (elements == null)
            {
                throw new ArgumentNullException(nameof(elements));
            }

            int nDeleted = 0;
            foreach (Element elem in elements)
            {
                // Elements that are invalid or held by another user are skipped, not reported; a
                // null entry in the list would throw here.
                if (elem.IsValidObject && doc.PermissionToEditElement(elem.Id))
                {
                    List<ElementId> deleted = doc.Delete(elem.Id) as List<ElementId>;
                    nDeleted += deleted.Count;
                }
            }
            return nDeleted;
        }

        public static string FileName(this Document doc)
        {
            string path = doc.PathName;
            ModelPath modelPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(path);

            // modified path always use a '/' between server path & central file.
            int offset = path.LastIndexOf('/');
            if (offset != -1)
            {
                path = path.Substring(offset + 1);
            }
            else
            {
                // A path that Path.GetFileName rejects with ArgumentException is returned
                // unchanged.
                try
                {
                    path = System.IO.Path.GetFileName(path);
                }
                catch (System.ArgumentException)
                {
                    //path is empty (unsaved)
                }
            }
            return path;
        }

        /// <summary>
        /// Scans all levels for a valid one whose UniqueId matches exactly; a null document, an
        /// empty id or no match gives null.
        /// </summary>
        public static Level FindLevel(this Document doc, string levelUniqueId)
        {
            if (doc == null || String.IsNullOrEmpty(levelUniqueId))
            {
                return null;
            }
            List<Level> levels = ElementIter.Levels(doc);
            foreach(Level lvl in levels)
            {
                if(lvl.IsValidObject && levelUniqueId.Equals(lvl.UniqueId))
                {
                    return lvl;
                }
            }
            return null;
        }

        /// <summary>
        /// Lists worksets of one kind and reports the active workset id; non-workshared documents
        /// give an empty list and a null activeWorksetId.
        /// </summary>
        public static List<Workset> GetWorksets(this Document doc, WorksetKind worksetKind, bool openedOnly, out WorksetId activeWorksetId)
        {
            List<Workset> worksets = new List<Workset>();
            activeWorksetId = null;
            if(doc.IsWorkshared == false)
            {
                return worksets;
            }

            WorksetTable worksetTable = doc.GetWorksetTable();
            activeWorksetId = worksetTable.GetActiveWorksetId();

            FilteredWorksetCollector worksetCollector = new FilteredWorksetCollector(doc);
            worksetCollector.OfKind(worksetKind);
            foreach(Workset ws in worksetCollector)
            {
                if(ws != null)
                {
                    // With openedOnly, closed worksets are dropped, except the active one, which
                    // is always kept.
                    if (openedOnly == false || ws.IsOpen == true || ws.Id == activeWorksetId)
                    {
                        worksets.Add(ws);
                    }
                }
            }
            return worksets;
        }

        /// <summary>
        /// Id-only projection of GetWorksets with the same filtering and out value.
        /// </summary>
        public static List<WorksetId> GetWorksetIds(this Document doc, WorksetKind worksetKind, bool openedOnly, out WorksetId activeWorksetId)
        {
            List<WorksetId> worksetIds = new List<WorksetId>();
            List<Workset> worksets = doc.GetWorksets(worksetKind, openedOnly, out activeWorksetId);
            foreach (Workset ws in worksets)
            {
                worksetIds.Add(ws.Id);
            }
            return worksetIds;
        }

        /// <summary>
        /// Shorthand that considers all levels, not only building stories.
        /// </summary>
        public static Level SolveLevelOfElevation(this Document document, List<Level> allLevels, double elevation)
        {
            return document.SolveLevelOfElevation(allLevels, elevation, false);
        }

        /// <summary>
        /// Picks the highest level at or below the elevation, within a 2 mm tolerance, and falls
        /// back to the lowest level when none qualifies. An empty list gives null.
        /// </summary>
        public static Level SolveLevelOfElevation(this Document document, List<Level> allLevels, double elevation, bool onlyStories)
        {
            if (document == null) throw new ArgumentException("document is null");

            Level fitLevel = null;
            Level lowestLevel = null;
            foreach (Level level in allLevels)
            {
                if (level == null)
                {
                    continue;
                }
                if (onlyStories == true && 
                    LevelExtension.IsBuildingStory(level) == false)
                {
                    continue;
                }
                double toler = 0.00656; //1.5mm = 0.00492125984251969 feet, 2mm = 0.00656167979002625
                // Example: with levels at 0, 10 and 20 ft and elevation 9.998, level 10 qualifies
                // because 10 - 0.00656 = 9.99344 <= 9.998, and it beats level 0; an elevation of
                // -5 matches none, so level 0 is returned as the lowest.
                if (level.ProjectElevation - toler <= elevation)
                {
                    // The strict comparison keeps the first level seen when two levels share an
                    // elevation.
                    if (fitLevel != null && fitLevel.ProjectElevation < level.ProjectElevation)
                    {
                        fitLevel = level;
                    }
                    else if (fitLevel == null)
                    {
                        fitLevel = level;
                    }
                }
                // The lowest level is tracked over all levels that passed the filters, whether
                // they qualified or not.
                if (lowestLevel == null ||
                    lowestLevel.ProjectElevation > level.ProjectElevation)
                {
                    lowestLevel = level;
                }
            }
            if (fitLevel == null)
            {
                return lowestLevel;
            }
            return fitLevel;
        }

        /// <summary>
        /// Maps each level id to the storey level guessed for it by LevelExtension.GetStoreyLevel,
        /// or to the level itself when no storey is found.
        /// </summary>
        public static Dictionary<ElementId, Level> GetLevelToStoreyLevelMap(this Document doc)
        {
            var levelToStoreyLevelMap = new Dictionary<ElementId, Level>();
            List<Level> lvls = ElementIter.Levels(doc);
            foreach (Level l in lvls)
            {
                Level guessed_storey = LevelExtension.GetStoreyLevel(l, lvls);
                // Only the first entry is kept if a level id repeats, so Add never throws on
                // duplicates.
                if (false == levelToStoreyLevelMap.ContainsKey(l.Id))
                {
                    levelToStoreyLevelMap.Add(l.Id, guessed_storey != null ? guessed_storey : l);
                }
            }

            return levelToStoreyLevelMap;
        }

        /// <summary>
        /// Returns the last phase in the document's phase list, or null when the document is null
        /// or has no phases.
        /// </summary>
        public static Phase GetLatestPhase(this Document doc)
        {
            if(doc == null)
            {
                return null;
            }
            List<Phase> phases = doc.GetPhases();
            if (phases == null ||
                phases.Count == 0)
            {
                return null;
            }

            // Phases are listed in the project's sequence: the last one is the latest
            return phases[phases.Count - 1];
        }

        /// <summary>
        /// Copies doc.Phases into a list, keeping their order, and returns null rather than an
        /// empty list when there are no phases, which GetLatestPhase checks for.
        /// </summary>
        public static List<Phase> GetPhases(this Document doc)
        {
            if (doc == null)
            {
                return null;
            }
            List<Phase> phases = new List<Phase>();
            PhaseArray phaseArray = doc.Phases;
            if(phaseArray != null)
            {
                foreach (Phase phase in phaseArray)
                {
                    phases.Add(phase);
                }
            }
            if(phases.Count == 0)
            {
                return null;
            }
            return phases;
        }
    }
}
