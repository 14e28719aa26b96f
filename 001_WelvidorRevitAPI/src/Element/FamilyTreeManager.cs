using System.Collections.Generic;
using System.Linq;
using Welvidor.RevitAPI.Element.Providers;
using Autodesk.Revit.DB;



using Autodesk.Revit.DB.Structure;


namespace Welvidor.RevitAPI.Element
{
    using Element = Autodesk.Revit.DB.Element;
    using Document = Autodesk.Revit.DB.Document;

    /// <summary>
    /// Family tree manager initialization method
    /// </summary>
    public enum FamilyTreeManagerInitMode
    {
        /// <summary>
        /// Initialize only type & instance element dictionaries
        /// </summary>
        typeAndInstance,

        /// <summary>
        /// Initialize only view element dictionaries
        /// </summary>
        view,
    }


    /// <summary>
    /// Provides a dictionary mapping element and element type based on the element type
    /// for Revit Elements.
    /// </summary>
    public class FamilyTreeManager
    {

        /// <summary>
        /// Initialization mode for the class
        /// </summary>
        private FamilyTreeManagerInitMode initMode;

        /// <summary>
        /// Element id to element
        /// </summary>
        private Dictionary<ElementId, List<Element>> elemDict;

        /// <summary>
        /// View id to element
        /// </summary>
        private Dictionary<ElementId, List<Element>> elemViewDict;

        /// <summary>
        /// Category to element type
        /// </summary>
        private Dictionary<BuiltInCategory, List<Element>> typeDict;

        /// <summary>
        /// Category to family
        /// </summary>
        private Dictionary<BuiltInCategory, List<Family>> familyDict;

        /// <summary>
        /// Instance category + view Id to elements
        /// </summary>
        private Dictionary<string, List<Element>> instanceCategoryViewDict;


        /// <summary>
        /// Initializes manager with specific elements
        /// </summary>
        /// <param name="elements"></param>
        public FamilyTreeManager(List<Element> elements)
        {
            Init(elements, FamilyTreeManagerInitMode.typeAndInstance);
        }


        /// <summary>
        /// Initializes manager with specific elements
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="mode"></param>
        public FamilyTreeManager(List<Element> elements, FamilyTreeManagerInitMode mode)
        {
            Init(elements, mode);
        }


        /// <summary>
        /// Initializes manager with specific elements
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="mode"></param>
        public FamilyTreeManager(IEnumerable<Element> elements, FamilyTreeManagerInitMode mode)
        {
            Init(elements, mode);
        }


        /// <summary>
        /// Initializes manager with provider
        /// </summary>
        /// <param name="elementsProvider">Elements provider</param>
        /// <param name="mode">Initialization mode</param>
        public FamilyTreeManager(DocumentElementsProvider elementsProvider, FamilyTreeManagerInitMode mode)
        {
            Init(elementsProvider, mode);
        }


        /// <summary>
        /// Initializes manager with provider
        /// </summary>
        /// <param name="elementsProvider">Elements provider</param>
        public FamilyTreeManager(DocumentElementsProvider elementsProvider)
        {
            Init(elementsProvider, FamilyTreeManagerInitMode.typeAndInstance);
        }

        /// <summary>
        /// Initializes manager with document and categories to scout for
        /// </summary>
        public FamilyTreeManager(Document document, List<BuiltInCategory> categories)
        {
            var categoryProvider = GetDocumentProvidersByCategories(document, categories);
            // The provider keeps only the given categories. DirectShape elements are excluded
            // because the class filter is inverted.
            Init(categoryProvider, FamilyTreeManagerInitMode.typeAndInstance);
        }

        /// <summary>
        /// Initializes manager with document and single builtincategory
        /// </summary>
        public FamilyTreeManager(Document document, BuiltInCategory category) : this(document, new List<BuiltInCategory>() { category })
        {
        }

        /// <summary>
        /// Type -> Instance Element Dictionary
        /// </summary>
        public Dictionary<ElementId, List<Element>> TypeInstanceDict
        {
            // This is the live dictionary, not a copy. Changes made through it alter the manager's
            // state.
            get { return elemDict; }
        }

        /// <summary>
        /// Adds elements to manager
        /// </summary>
        /// <param name="document"></param>
        /// <param name="category"></param>
        public void Add(Document document, BuiltInCategory category)
        {
            var categoryProvider = GetDocumentProvidersByCategories(document, new List<BuiltInCategory>() { category });
            // This always fills the type/instance dictionary, whatever the init mode.
            FetchTypeAndInstanceElementDictionary(categoryProvider);
        }


        /// <summary>
        /// Adds elements to manager
        /// </summary>
        /// <param name="elements"></param>
        public void Add(IEnumerable<Element> elements)
        {
            if (initMode == FamilyTreeManagerInitMode.view)
            {
                // In view mode, Add fills both the view and the type dictionaries, whereas Init in
                // view mode fills only the view ones.
                FetchElementViewDictionary(elements);
            }

            FetchTypeAndInstanceElementDictionary(elements);
        }

        /// <summary>
        /// Create a Dictionary mapping type to a list of instances of the element
        /// that have the specified type.
        /// </summary>
        public Dictionary<ElementId, List<T>> ElementsDictionary<T>() where T : Element
        {
            // The result is a new dictionary of filtered copies. Keys with no instance of T keep
            // an empty list.
            return elemDict.ToDictionary(item => item.Key, item => item.Value.OfType<T>().ToList());
        }

        /// <summary>
        /// Create a dictionary mapping type to a list of its instances
        /// </summary>
        public List<T> InstancesByType<T>(ElementType typeElem) where T : Element
        {
            if (elemDict.ContainsKey(typeElem.Id))
                return elemDict[typeElem.Id].OfType<T>().ToList();
            else
                return new List<T>();
        }


        /// <summary>
        /// Create a dictionary mapping type to a list of its instances
        /// </summary>
        public List<T> InstancesByType<T>(ElementId typeId) where T : Element
        {
            if (elemDict.ContainsKey(typeId))
                return elemDict[typeId].OfType<T>().ToList();
            else
                return new List<T>();
        }

        /// <summary>
        /// All instances of the specific type encountered
        /// </summary>
        public List<T> Instances<T>() where T : Element
        {
            var result = new List<T>();

            foreach (var item in elemDict.Values)
            {
                result.AddRange(item.OfType<T>().ToList());
            }

            return result;
        }


        /// <summary>
        /// Returns true if given type has at least one instance
        /// </summary>
        public bool HasInstance(ElementType typeElem)
        {
            // Elements without a type are stored under their own id with an empty list, so they
            // never count as having an instance.
            if (elemDict.ContainsKey(typeElem.Id) && elemDict[typeElem.Id].Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns element instances tied to type
        ///
        /// PERFORMANCE: element list not copied, iteration/modification side effects possible
        /// </summary>
        public List<Element> InstancesByType(ElementType typeElem)
        {
            // This returns the stored list itself, so modifying it changes the manager.
            if (elemDict.ContainsKey(typeElem.Id))
                return elemDict[typeElem.Id];
            else
                return new List<Element>();
        }


        /// <summary>
        /// Returns element instances by their view id
        ///
        /// PERFORMANCE: element list not copied, iteration/modification side effects possible
        /// </summary>
        public List<Element> InstancesByViewId(ElementId viewId)
        {
            if (elemViewDict != null && elemViewDict.ContainsKey(viewId))
            {
                return elemViewDict[viewId];
            }

            return new List<Element>();
        }


        /// <summary>
        /// Returns element instances by their category and view id
        ///
        /// PERFORMANCE: element list not copied, iteration/modification side effects possible
        /// </summary>
        public List<Element> InstancesByCategoryAndViewId(BuiltInCategory cat, ElementId viewId)
        {
            if (instanceCategoryViewDict != null)
            {
                // The key must match the format built in FetchElementViewDictionary: category name
                // followed by the id value. A null viewId throws.
                var key = cat.ToString() + ElemId.ValueToStr(viewId);

                if (instanceCategoryViewDict.ContainsKey(key))
                {
                    return instanceCategoryViewDict[key];
                }
            }

            return new List<Element>();
        }

        /// <summary>
        /// Return element instances by category
        /// </summary>
        public List<Element> InstancesByCategory(Document doc, BuiltInCategory cat)
        {
            // Category dictionaries are built lazily from doc, and rebuilt only after new elements
            // are added.
            FetchCategoryDictionaries(doc);

            var result = new List<Element>();

            if (!typeDict.ContainsKey(cat))
            {
                //No elements of the bic have been declared
                return result;
            }

            //Since a BIC contains element types (and elements without a type, keyed by their own id), iterate
            foreach (Element item in typeDict[cat])
            {
                //Craft a collection of element type instances; an element without a type is its own instance
                var instances = item is ElementType type ? InstancesByType(type) : new List<Element> { item };

                //Append iteration result to the collection
                if (instances.Count > 0)
                {
                    result.AddRange(instances);
                }
            }

            return result;
        }


        /// <summary>
        /// Returns element types of a category
        ///
        /// PERFORMANCE: element list not copied, iteration/modification side effects possible
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cat"></param>
        /// <returns></returns>
        public List<Element> ElementTypes(Document doc, BuiltInCategory cat)
        {
            FetchCategoryDictionaries(doc);

            if (typeDict.ContainsKey(cat))
            {
                return typeDict[cat];
            }

            return new List<Element>();
        }


        /// <summary>
        /// Returns element types of a category
        ///
        /// PERFORMANCE: Element list is copied (slower)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cat"></param>
        /// <returns></returns>
        public List<T> ElementTypes<T>(Document doc, BuiltInCategory cat) where T : Element
        {
            FetchCategoryDictionaries(doc);

            if (typeDict.ContainsKey(cat))
            {
                return typeDict[cat].OfType<T>().ToList();
            }

            return new List<T>();
        }


        /// <summary>
        /// Gets families for category
        ///
        /// PERFORMANCE: element list not copied, iteration/modification side effects possible
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="cat">Category for which the Families are pulled</param>
        /// <returns></returns>
        /// 
        public List<Family> Families(Document doc, BuiltInCategory cat)
        {
            FetchCategoryDictionaries(doc);

            if (familyDict.ContainsKey(cat))
            {
                return familyDict[cat];
            }

            return new List<Family>();
        }


        /// <summary>
        /// Gets single family by category and name
        /// </summary>
        /// <param name="cat"></param> Category
        /// <param name="name"></param> Name of the family
        /// <returns></returns>
        public Family Family(Document doc, BuiltInCategory cat, string name)
        {
            FetchCategoryDictionaries(doc);

            if (!familyDict.ContainsKey(cat))
                return null;

            return familyDict[cat].Where(elem => elem.Name == name).FirstOrDefault();
        }

        private DocumentElementsProvider GetDocumentProvidersByCategories(Document document, List<BuiltInCategory> categories)
        {
            var provider = new DocumentElementsProvider(document);

            var catFilter = new ElementMulticategoryFilter(categories);
            // The second argument inverts the class filter, so DirectShape elements are excluded.
            var andFilter = new LogicalAndFilter(catFilter, new ElementClassFilter(typeof(DirectShape), true));

            provider.WherePasses(andFilter);
            return provider;
        }

        private void Init(IEnumerable<Element> elements, FamilyTreeManagerInitMode mode)
        {
            // The category dictionaries start as null, which marks them for lazy building on the
            // first category query.
            elemDict = new Dictionary<ElementId, List<Element>>();
            elemViewDict = new Dictionary<ElementId, List<Element>>();
            instanceCategoryViewDict = new Dictionary<string, List<Element>>();
            typeDict = null;
            familyDict = null;

            initMode = mode;

            // A null element source leaves an empty manager rather than throwing.
            if (elements == null) return;

            switch (mode)
            {
                case FamilyTreeManagerInitMode.typeAndInstance:
                    FetchTypeAndInstanceElementDictionary(elements);
                    break;

                case FamilyTreeManagerInitMode.view:
                    FetchElementViewDictionary(elements);
                    break;
            }
        }


        private void FetchCategoryDictionaries(Document doc)
        {
            // Once built, the cache is reused and the doc argument is ignored until Add clears it.
            if (typeDict != null && familyDict != null) return;   // already done

            typeDict = new Dictionary<BuiltInCategory, List<Element>>();
            familyDict = new Dictionary<BuiltInCategory, List<Family>>();

            var foundFamilyIdSet = new HashSet<ElementId>();

            foreach (ElementId elemId in elemDict.Keys)
            {
                // The keys are type ids, or own ids for typeless elements, so doc must be the
                // document these elements come from.
                Element elem = doc.GetElement(elemId);
                // Elements without a category are grouped under BuiltInCategory.INVALID.
                var cat = ElemId.GetCategoryValueOrInvalid(elem.Category?.Id);   // an element may have no category

                if (!typeDict.ContainsKey(cat))
                {
                    typeDict.Add(cat, new List<Element>());
                }

                typeDict[cat].Add(elem);

                if (elem is FamilySymbol symbol)
                {
                    var family = symbol.Family;

                    var id = family.Id;
                    // Each family is listed once, under the category of the first of its symbols
                    // met.
                    if (!foundFamilyIdSet.Contains(id))
                    {
                        if (!familyDict.ContainsKey(cat))
                        {
                            familyDict.Add(cat, new List<Family>());
                        }

                        foundFamilyIdSet.Add(family.Id);
                        familyDict[cat].Add(family);
                    }
                }
            }
        }


        /// <summary>
        /// Initialize type & element instance dictionary
        /// </summary>
        /// <param name="elements"></param>
        private void FetchTypeAndInstanceElementDictionary(IEnumerable<Element> elements)
        {
            // the category dictionaries are built again with these elements on the next query
            typeDict = null;
            // Adding elements invalidates the cached category dictionaries, which are rebuilt from
            // elemDict on the next query.
            familyDict = null;

            foreach (var item in elements)
            {
                ElementId typeId = item.GetTypeId();

                // Typed elements are grouped under their type id. Adding the same element twice
                // lists it twice.
                if ((typeId != null) && (typeId != ElementId.InvalidElementId))      // normal element type
                {
                    if (!elemDict.ContainsKey(typeId))
                    {
                        elemDict.Add(typeId, new List<Element>());
                    }

                    elemDict[typeId].Add(item);
                }
                else
                {
                    // no element type - add mapping to element's own id
                    if (!elemDict.ContainsKey(item.Id))
                    {
                        // Only the key is recorded. The element itself is not stored, and it is
                        // later recovered by id through the document.
                        elemDict.Add(item.Id, new List<Element>());
                    }
                }
            }
        }

        /// <summary>
        /// Initialize element view dictionary
        /// </summary>
        /// <param name="elements"></param>
        private void FetchElementViewDictionary(IEnumerable<Element> elements)
        {
            foreach (var item in elements)
            {
                ElementId viewId = item.OwnerViewId;
                BuiltInCategory cat = ElemId.GetCategoryValueOrInvalid(item.Category?.Id);   // an element may have no category

                // View-independent elements skip the view map but still enter the category+view
                // map under the invalid view id.
                if (!ElemId.IsNullOrInvalid(viewId))      // element id view mapping
                {
                    //
                    // View mapping
                    //
                    if (!elemViewDict.ContainsKey(viewId))
                    {
                        elemViewDict.Add(viewId, new List<Element>());
                    }

                    elemViewDict[viewId].Add(item);
                }


                //
                // Category + view id mapping
                //
                var key = cat.ToString() + ElemId.ValueToStr(viewId);
                // Key example: OST_Walls in view 312 gives "OST_Walls312". A null OwnerViewId
                // would throw in ValueToStr.
                if (!instanceCategoryViewDict.ContainsKey(key))
                {
                    instanceCategoryViewDict.Add(key, new List<Element>());
                }

                instanceCategoryViewDict[key].Add(item);
            }
        }
    }
}
