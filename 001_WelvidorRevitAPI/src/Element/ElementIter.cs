using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Welvidor.RevitAPI.Electrical;
using Welvidor.RevitAPI.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.Element
{
    using Document = Autodesk.Revit.DB.Document;
    using View = Autodesk.Revit.DB.View;

    /// <summary>
    /// Query helpers over a Revit document. Each call builds a fresh FilteredElementCollector and
    /// copies the hits into a new list or dictionary, so callers may change the result without
    /// touching the collector.
    /// </summary>
    public static class ElementIter
    {
        /// <summary>
        /// Получить все экземпляры ElectricalSystem в модели, у которых задан номер цепи
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <returns>Список электрических систем с заданными номерами цепей</returns>
        public static List<ElectricalSystem> ElectricalSystems(this Document document)
        {
            // Only systems with a circuit number are returned.
            List<Autodesk.Revit.DB.Element> elems = document.ElementInstances(BuiltInCategory.OST_ElectricalCircuit, typeof(ElectricalSystem));
            List<ElectricalSystem> electricalSystems = new List<ElectricalSystem>();
            foreach (Autodesk.Revit.DB.Element elem in elems)
            {
                ElectricalSystem electricalSystem = elem as ElectricalSystem;
                if (electricalSystem != null && electricalSystem.CircuitNumber != null)
                {
                    electricalSystems.Add(electricalSystem);
                }
            }
            return electricalSystems;
        }

        /// <summary>
        /// Получить список всех цепей из модели, привязанных к панели
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="panelElem">Панель, привязанные к которой системы нужно вернуть</param>
        /// <param name="includeInternalCircuits">Нужно ли возвращать внутренние цепи</param>
        /// <returns>Электрические системы, привязанные к панели</returns>
        public static List<ElectricalSystem> ElectricalSystems(this Document document, Autodesk.Revit.DB.Element panelElem, bool includeInternalCircuits)
        {
            // A panel that is not a FamilyInstance, or has no MEP model, yields an empty list
            // instead of an exception.
            IEnumerable<ElectricalSystem> allSystems = (panelElem as FamilyInstance)?.MEPModel?.GetAllElectricalSystems();
            List<ElectricalSystem> electricalSystems = new List<ElectricalSystem>();

            if (allSystems != null)
            {
                allSystems.ToList()
                    .ForEach(c =>
                    {
                        // Only the electrical circuit category passes. Normal circuits always
                        // qualify; other circuit types qualify only when includeInternalCircuits
                        // is true.
                        if (c != null && c.CircuitNumber != null && c.Category.Id.GetCategoryValue() == BuiltInCategory.OST_ElectricalCircuit &&
                        (c.CircuitType == CircuitType.Normal || includeInternalCircuits))
                        {
                            electricalSystems.Add(c);
                        }
                    });
            }
            return electricalSystems;
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория элементов из модели</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, BuiltInCategory category)
        {
            // The short category overloads pass false, so DirectShape elements are excluded by
            // default.
            return document.ElementInstances(category, false);
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория элементов из модели</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, BuiltInCategory category, bool allowDirectShapes)
        {
            List<BuiltInCategory> builtInCategories = new List<BuiltInCategory> { category };
            return document.ElementInstances(builtInCategories, allowDirectShapes);
        }

        /// <summary>
        /// Получить экземпляры элементов модели определённого типа, при условии, что категория элементов из модели имеет заданный класс
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория элементов, из которых требуется отобрать запрашиваемые той</param>
        /// <param name="type">Тип объектов модели</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, BuiltInCategory category, Type type)
        {
            // AllowDirectShapes is left at the Filter default of true. Unlike the category-only
            // overloads, this overload therefore keeps DirectShape elements.
            Filter filter = new Filter
            {
                Categories = new List<BuiltInCategory>(),
                Types = new List<Type>()
            };

            filter.Categories.Add(category);
            filter.Types.Add(type);

            return document.ElementInstances(filter);
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной владельцем вида
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория, для которой требуется быфильтрация категории объектов на видеть экземпляры</param>
        /// <param name="ownerViewId">Идентификатор вида, элементы из которого мы хотим получить</param>
        /// <returns>Список запрашиваемых объектов</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, BuiltInCategory category, ElementId ownerViewId)
        {
            return document.ElementInstances(category, ownerViewId, false);
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной владельцем вида
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория, для которой требуется быфильтрация категории объектов на видеть экземпляры</param>
        /// <param name="ownerViewId">Идентификатор вида, элементы из которого мы хотим получить</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список запрашиваемых объектов</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, BuiltInCategory category, ElementId ownerViewId, bool allowDirectShapes)
        {
            // The owner-view filter runs over the whole document; no view-visibility restriction
            // is applied.
            Filter filter = new Filter
            {
                Categories = new List<BuiltInCategory>(),
                OwnerViewId = ownerViewId,
                AllowDirectShapes = allowDirectShapes
            };

            filter.Categories.Add(category);
            return document.ElementInstances(filter);
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="categories">Список категорий элементов из модели</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, List<BuiltInCategory> categories)
        {
            return document.ElementInstances(categories, false);
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="categories">Список категорий элементов из модели</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, List<BuiltInCategory> categories, bool allowDirectShapes)
        {
            // A null viewId means the whole document, because Filter treats null and
            // InvalidElementId the same.
            return ElementInstances(document, categories, null, allowDirectShapes);
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="categories">Список категорий элементов из модели</param>
        /// <param name="viewId">Идентификатор вида, из которого нужно получить экземпляры элементов</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, List<BuiltInCategory> categories, ElementId viewId)
        {
            return document.ElementInstances(categories, viewId, false);
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="categories">Список категорий элементов из модели</param>
        /// <param name="viewId">Идентификатор вида, из которого нужно получить экземпляры элементов. <br />
        /// Если null, происходит отбор по всему проекту</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, List<BuiltInCategory> categories, ElementId viewId, bool allowDirectShapes)
        {
            Filter filter = new Filter
            {
                Categories = categories,
                ViewId = viewId,
                AllowDirectShapes = allowDirectShapes
            };

            return document.ElementInstances(filter);
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="viewId">Идентификатор вида, из которого нужно получить экземпляры элементов</param>
        /// <param name="types">Типы элементов из модели. 
        /// ВАЖНО!!! При наличии типов - фильтр по категории этими элементами игнорируется</param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, ElementId viewId, List<Type> types)
        {
            // Categories stays null, so only the view and the OR of the given classes restrict the
            // result. AllowDirectShapes keeps its default of true.
            Filter filter = new Filter
            {
                ViewId = viewId,
                Types = types,
            };

            return document.ElementInstances(filter);
        }

        /// <summary>
        /// Получить экземпляры элементов, прикреплённых к указанному виду
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="viewId">Идентификатор вида, из которого нужно получить экземпляры элементов</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, ElementId viewId)
        {
            return document.ElementInstances(viewId, false);
        }

        /// <summary>
        /// Получить экземпляры элементов, прикреплённых к указанному виду
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="viewId">Идентификатор вида, из которого нужно получить экземпляры элементов</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, ElementId viewId, bool allowDirectShapes)
        {
            // The null binds to the List<BuiltInCategory> overload, because an enum parameter
            // cannot take null. No category restriction is applied, only the view.
            return document.ElementInstances(null, viewId, allowDirectShapes);
        }

        /// <summary>
        /// Получить экземпляры элементов по фильтру элементов
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="filter">Фильтр элементов</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, Filter filter)
        {
            FilteredElementCollector collector = filter != null
                ? filter.CreateFilteredElementCollector(document)
                : new FilteredElementCollector(document);

            // This does two things. It drops element types whether or not a filter was given. It
            // also makes sure the collector has at least one filter: the Revit API refuses to
            // enumerate a collector with no filter applied, which would otherwise happen when
            // filter is null or sets nothing.
            collector.WhereElementIsNotElementType();

            // The result is copied into a new list, independent of the collector.
            return new List<Autodesk.Revit.DB.Element>(collector.ToElements());
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной категории и принадлежащей виду владельцу
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория, элементы которой мы хотим получить</param>
        /// <param name="ownerViewId">Идентификатор вида - владельца</param>
        /// <returns>Список запрошенных элементов</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesOwnedByView(this Document document, BuiltInCategory category, ElementId ownerViewId)
        {
            // The whole category is collected first and then narrowed by owner view in memory.
            // DirectShape elements are excluded by the overload used.
            List<Autodesk.Revit.DB.Element> elements = document.ElementInstances(category);
            return elements.Where(elem => elem.OwnerViewId == ownerViewId).ToList();
        }

        /// <summary>
        /// Получить экземпляры элементов из модели, заданной категории и принадлежащей виду владельцу
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="categories">Список категорий, элементы которых мы хотим получить</param>
        /// <param name="ownerViewId">Идентификатор вида - владельца</param>
        /// <returns>Список запрошенных элементов</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesOwnedByView(this Document document, List<BuiltInCategory> categories, ElementId ownerViewId)
        {
            List<Autodesk.Revit.DB.Element> elements = document.ElementInstances(categories);
            return elements.Where(elem => elem.OwnerViewId == ownerViewId).ToList();
        }

        /// <summary>
        /// Получить все элементы из модели
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <returns>Список запрошенных элементов</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document)
        {
            // The cast picks the Filter overload. Without it, a bare null would be ambiguous
            // between the several overloads whose first parameter accepts null.
            return document.ElementInstances((Filter)null);
        }

        /// <summary>
        /// Получить элементы модели, содержащие указанную точку в пространстве
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="point">Точка, содержащаяся внутри элементов, которые требуется вернуть</param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, XYZ point)
        {
            // This overload defaults to including DirectShape elements, unlike the category
            // overloads, which pass false.
            return document.ElementInstances(point, true);
        }

        /// <summary>
        /// Получить элементы модели, содержащие указанную точку в пространстве
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="point">Точка, содержащаяся внутри элементов, которые требуется вернуть</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns></returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, XYZ point, bool allowDirectShapes)
        {
            // Element types are removed afterwards by ElementInstances(Filter), even though Filter
            // itself does not exclude them.
            Filter filter = new Filter
            {
                AllowDirectShapes = allowDirectShapes,
                Point = point
            };

            return document.ElementInstances(filter);
        }

        /// <summary>
        /// Получить все экземпляры, заданного типа
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="elemType">Тип элемента из модели, экземпляры которого нужно получить</param>
        /// <returns>Список экземпляров заданного типа</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, ElementType elemType)
        {
            //  API reference: http://www.revitapidocs.com/2016/03d4a336-e9a3-8115-38bd-d2ef86a99209.htm

            List<ElementFilter> filterColec = new List<ElementFilter>();
            // An element with a type is either a FamilyInstance or a HostObject, so together with
            // the type's category this narrows the search before the type id comparison.
            filterColec.Add(new ElementClassFilter(typeof(FamilyInstance)));
            filterColec.Add(new ElementClassFilter(typeof(HostObject)));
            LogicalOrFilter famInstOrHostObFilter = new LogicalOrFilter(filterColec);

            // elemType must have a category; a type without one makes this line throw.
            ElementCategoryFilter catFilter = new ElementCategoryFilter(elemType.Category.Id);
            LogicalAndFilter elementTypeFilter = new LogicalAndFilter(catFilter, famInstOrHostObFilter);

            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(elementTypeFilter);

            IList<Autodesk.Revit.DB.Element> elements = collector.ToElements();

            List<Autodesk.Revit.DB.Element> typeInstances = new List<Autodesk.Revit.DB.Element>();
            foreach (var elem in elements)
            {
                // Elements without a type report InvalidElementId, which never equals a real type
                // id.
                ElementId typeId = elem.GetTypeId();
                if (typeId != null && typeId == elemType.Id)
                {
                    typeInstances.Add(elem);
                }
            }
            return typeInstances;
        }

        /// <summary>
        /// Получить все экземпляры, заданного типа в известном виде (не работает с created в API в этом случае)
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="elemType">Тип элемента из модели, экземпляры которого нужно получить</param>
        /// <param name="viewId">Идентификатор вида в котором выполняется фильтрация</param>
        /// <returns>Список экземпляров заданного типа</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstances(this Document document, ElementType elemType, ElementId viewId)
        {
            //  API reference: http://www.revitapidocs.com/2016/03d4a336-e9a3-8115-38bd-d2ef86a99209.htm

            List<ElementFilter> filterColec = new List<ElementFilter>();
            filterColec.Add(new ElementClassFilter(typeof(FamilyInstance)));
            filterColec.Add(new ElementClassFilter(typeof(HostObject)));
            LogicalOrFilter famInstOrHostObFilter = new LogicalOrFilter(filterColec);

            ElementCategoryFilter catFilter = new ElementCategoryFilter(elemType.Category.Id);
            LogicalAndFilter elementTypeFilter = new LogicalAndFilter(catFilter, famInstOrHostObFilter);

            // Same filter as the overload above, but only elements visible in the given view are
            // searched.
            FilteredElementCollector collector = new FilteredElementCollector(document, viewId);
            collector.WherePasses(elementTypeFilter);

            IList<Autodesk.Revit.DB.Element> elements = collector.ToElements();

            List<Autodesk.Revit.DB.Element> typeInstances = new List<Autodesk.Revit.DB.Element>();
            foreach (var elem in elements)
            {
                ElementId typeId = elem.GetTypeId();
                if (typeId != null && typeId == elemType.Id)
                {
                    typeInstances.Add(elem);
                }
            }
            return typeInstances;
        }

        /// <summary>
        /// Получить экземпляры элементов, попадающих в область поиска
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="cylinder">Цилиндр поиска</param>
        /// <param name="category">Категория, экземпляры которой требуется отобрать</param>
        /// <returns>Список элементов, находящихся в области поиска</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesInSearchCircle(this Document document, Cylinder cylinder, BuiltInCategory category)
        {
            return document.ElementInstancesInSearchCircle(cylinder, category, false);
        }

        /// <summary>
        /// Получить экземпляры элементов, попадающих в область поиска
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="cylinder">Цилиндр поиска</param>
        /// <param name="category">Категория, экземпляры которой требуется отобрать</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список элементов, находящихся в области поиска</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesInSearchCircle(this Document document, Cylinder cylinder, BuiltInCategory category, bool allowDirectShapes)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            List<Autodesk.Revit.DB.Element> foundElements = new List<Autodesk.Revit.DB.Element>();
            List<Autodesk.Revit.DB.Element> searchCollection = new List<Autodesk.Revit.DB.Element>();

            // A null outline or a null solid from the cylinder ends the search with an empty list
            // rather than an exception.
            Outline outline = cylinder.CreateOutline(document);
            if (outline == null)
            {
                return foundElements;
            }

            // The cheap bounding-box pass runs first. The solid intersection test then only looks
            // at these candidate ids.
            searchCollection = document.ElementInstancesIntersecting(outline, category, allowDirectShapes);
            if (searchCollection.Count == 0)
            {
                // Returning searchCollection here is the same as returning an empty list, because
                // its count is zero.
                return searchCollection;
            }

            List<ElementId> elemIds = searchCollection.Select(elem => elem.Id).ToList();
            Solid cylinderSolid = cylinder.CreateSolid(document);
            if (cylinderSolid == null)
            {
                return foundElements;
            }

            // The count check above keeps this id-restricted collector from being built on an
            // empty id set.
            FilteredElementCollector colector = new FilteredElementCollector(document, elemIds);

            // BuiltInCategory.INVALID means no category restriction; any candidate that intersects
            // the solid is kept.
            if (category == BuiltInCategory.INVALID)
            {
                colector.WherePasses(new ElementIntersectsSolidFilter(cylinderSolid));
            }
            else
            {
                colector.OfCategory(category).WherePasses(new ElementIntersectsSolidFilter(cylinderSolid));
            }

            foundElements.AddRange(colector.ToElements());

            return foundElements;
        }

        /// <summary>
        /// Получить экземпляры элементов, попадающих в область поиска
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="view">Вид в котором производится поиск</param>
        /// <param name="cylinder">Цилиндр поиска</param>
        /// <param name="categories">Категории, экземпляры которых требуется отобрать</param>
        /// <returns>Список элементов, находящихся в области поиска</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesInSearchCircle(this Document document, View view, Cylinder cylinder, List<BuiltInCategory> categories)
        {
            return document.ElementInstancesInSearchCircle(view, cylinder, categories, false);
        }

        /// <summary>
        /// Получить экземпляры элементов, попадающих в область поиска
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="view">Вид в котором производится поиск</param>
        /// <param name="cylinder">Цилиндр поиска</param>
        /// <param name="categories">Категории, экземпляры которых требуется отобрать</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список элементов, находящихся в области поиска</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesInSearchCircle(this Document document, View view, Cylinder cylinder, List<BuiltInCategory> categories, bool allowDirectShapes)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }


            List<Autodesk.Revit.DB.Element> foundElements = new List<Autodesk.Revit.DB.Element>();
            List<Autodesk.Revit.DB.Element> searchCollection = new List<Autodesk.Revit.DB.Element>();

            Outline outline = cylinder.CreateOutline(document);

            if (outline == null)
            {
                return foundElements;
            }

            searchCollection = document.ElementInstancesIntersecting(view, outline, categories, allowDirectShapes);

            if (searchCollection.Count == 0)
            {
                return searchCollection;
            }

            List<ElementId> elemIds = searchCollection.Select(elem => elem.Id).ToList();
            Solid cylinderSolid = cylinder.CreateSolid(document);
            if (cylinderSolid == null)
            {
                return foundElements;
            }

            // Categories must not be null, since Count is read here and the list was already
            // passed to the bounding-box query.
            List<ElementFilter> elFilters = new List<ElementFilter>();
            for (int i = 0; i < categories.Count; i++)
            {
                ElementCategoryFilter catFilter = new ElementCategoryFilter(categories[i]);
                elFilters.Add(catFilter);
            }
            LogicalOrFilter famInstCatOrFilter = new LogicalOrFilter(elFilters);
            LogicalAndFilter findInstSolidFilter = new LogicalAndFilter(famInstCatOrFilter, new ElementIntersectsSolidFilter(cylinderSolid));

            FilteredElementCollector colector = new FilteredElementCollector(document, elemIds);
            // This variant drops element types before the solid test; the single-category variant
            // above does not add that restriction.
            colector.WhereElementIsNotElementType().WherePasses(findInstSolidFilter);

            foundElements.AddRange(colector.ToElements());

            return foundElements;
        }

        /// <summary>
        /// Получить экземпляры расположенных в указанных рамках элементов модели и заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="bb">Рамки поиска</param>
        /// <param name="category">Категория экземпляров из модели, которые нужно получить</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, BoundingBoxXYZ bb, BuiltInCategory category)
        {
            return document.ElementInstancesIntersecting(bb, category, false);
        }

        /// <summary>
        /// Получить экземпляры расположенных в указанных рамках элементов модели и заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="bb">Рамки поиска</param>
        /// <param name="category">Категория экземпляров из модели, которые нужно получить</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, BoundingBoxXYZ bb, BuiltInCategory category, bool allowDirectShapes)
        {
            // Min and Max are used as given, so bb must already be in model coordinates. A
            // Transform stored on bb is not applied to the outline.
            Outline outline = new Outline(bb.Min, bb.Max);
            BoundingBoxIntersectsFilter boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(outline);
            FilteredElementCollector collector = new FilteredElementCollector(document);

            if (category != BuiltInCategory.INVALID)
            {
                collector.OfCategory(category).WherePasses(boundingBoxIntersectsFilter);
            }
            else
            {
                collector.WherePasses(boundingBoxIntersectsFilter);
            }

            if (!allowDirectShapes)
            {
                collector.WherePasses(new ElementClassFilter(typeof(DirectShape), true));
            }

            List<Autodesk.Revit.DB.Element> foundElements = new List<Autodesk.Revit.DB.Element>();
            foundElements.AddRange(collector.ToElements());

            return foundElements;
        }

        /// <summary>
        /// Получить экземпляры расположенных в указанных рамках элементов модели и заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="view">Вид, в котором происходит поиск</param>
        /// <param name="bb">Рамки поиска</param>
        /// <param name="category">Категория экземпляров из модели, которые нужно получить</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, View view, BoundingBoxXYZ bb, BuiltInCategory category)
        {
            return document.ElementInstancesIntersecting(view, bb, category, false);
        }

        /// <summary>
        /// Получить экземпляры расположенных в указанных рамках элементов модели и заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="view">Вид, в котором происходит поиск</param>
        /// <param name="bb">Рамки поиска</param>
        /// <param name="category">Категория экземпляров из модели, которые нужно получить</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, View view, BoundingBoxXYZ bb, BuiltInCategory category, bool allowDirectShapes)
        {
            Outline outline = new Outline(bb.Min, bb.Max);
            BoundingBoxIntersectsFilter boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(outline);
            FilteredElementCollector collector = new FilteredElementCollector(document, view.Id);

            if (category != BuiltInCategory.INVALID)
            {
                collector.OfCategory(category).WherePasses(boundingBoxIntersectsFilter);
            }
            else
            {
                collector.WherePasses(boundingBoxIntersectsFilter);
            }

            if (!allowDirectShapes)
            {
                collector.WherePasses(new ElementClassFilter(typeof(DirectShape), true));
            }

            List<Autodesk.Revit.DB.Element> foundElements = new List<Autodesk.Revit.DB.Element>();
            foundElements.AddRange(collector.ToElements());

            return foundElements;
        }

        /// <summary>
        /// Получить экземпляры расположенных в указанных рамках элементов модели и заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="outline">Рамки поиска</param>
        /// <param name="category">Категория экземпляров из модели, которые нужно получить</param>
		/// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, Outline outline, BuiltInCategory category)
        {
            return document.ElementInstancesIntersecting(outline, category, false);
        }

        /// <summary>
        /// Получить экземпляры расположенных в указанных рамках элементов модели и заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="outline">Рамки поиска</param>
        /// <param name="category">Категория экземпляров из модели, которые нужно получить</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, Outline outline, BuiltInCategory category, bool allowDirectShapes)
        {
            List<Autodesk.Revit.DB.Element> foundElements = new List<Autodesk.Revit.DB.Element>();
            // An empty outline returns an empty list before any filter is built.
            if (outline.IsEmpty)
            {
                return foundElements;
            }

            BoundingBoxIntersectsFilter boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(outline);
            FilteredElementCollector collector = new FilteredElementCollector(document);

            if (category == BuiltInCategory.INVALID)
            {
                collector.WherePasses(boundingBoxIntersectsFilter);
            }
            else
            {
                collector.OfCategory(category).WherePasses(boundingBoxIntersectsFilter);
            }

            if (!allowDirectShapes)
            {
                collector.WherePasses(new ElementClassFilter(typeof(DirectShape), true));
            }

            foundElements.AddRange(collector.ToElements());

            return foundElements;
        }

        /// <summary>
        /// Получить экземпляры расположенных в указанных рамках элементов модели и заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="view">Вид, в котором производится поиск</param>
        /// <param name="outline">Рамки поиска</param>
        /// <param name="categories">Категории экземпляров из модели, которые нужно получить</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, View view, Outline outline, List<BuiltInCategory> categories)
        {
            return document.ElementInstancesIntersecting(view, outline, categories, false);
        }

        /// <summary>
        /// Получить экземпляры расположенных в указанных рамках элементов модели и заданной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="view">Вид, в котором производится поиск</param>
        /// <param name="outline">Рамки поиска</param>
        /// <param name="categories">Категории экземпляров из модели, которые нужно получить</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список запрошенных объектов модели</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, View view, Outline outline, List<BuiltInCategory> categories, bool allowDirectShapes)
        {
            List<Autodesk.Revit.DB.Element> foundElements = new List<Autodesk.Revit.DB.Element>();
            if (outline.IsEmpty)
            {
                return foundElements;
            }

            BoundingBoxIntersectsFilter boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(outline);
            // The category list and the box test are ANDed into one filter. Element types are
            // excluded before that filter is applied.
            ElementMulticategoryFilter categoriesFilter = new ElementMulticategoryFilter(categories);
            LogicalAndFilter logicalAndFilter = new LogicalAndFilter(categoriesFilter, boundingBoxIntersectsFilter);
            FilteredElementCollector collector = new FilteredElementCollector(document, view.Id);
            collector.WhereElementIsNotElementType().WherePasses(logicalAndFilter);

            if (!allowDirectShapes)
            {
                collector.WherePasses(new ElementClassFilter(typeof(DirectShape), true));
            }

            foundElements.AddRange(collector.ToElements());

            return foundElements;
        }

        /// <summary>
        /// Получить экземпляры линий, пересекающихся с указанным контуром
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="curveArray">Контур пересечения</param>
        /// <param name="categories">Список категорий элементов, из которых требуется отсеять линии</param>
        /// <param name="viewId">Идентификатор вида для которого запрашики экземпляры. <br />
        /// Если null, то происходит отбор по всему проекту</param>
        /// <returns>Список запрашиваемых линий</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, CurveArray curveArray, List<BuiltInCategory> categories, ElementId viewId)
        {
            // Only elements with a LocationCurve are tested. Point-based and location-less
            // elements are dropped before the curve intersection check.
            List<Autodesk.Revit.DB.Element> filteredCategoryInstances = document.ElementInstances(categories, viewId);

            IEnumerable<Autodesk.Revit.DB.Element> linesOnLevel = filteredCategoryInstances.Where(element => element.Location is LocationCurve);
            IEnumerable<Autodesk.Revit.DB.Element> intersectingLines = linesOnLevel
                .Where(element => curveArray.IsIntersecting(element.Location as LocationCurve));

            return intersectingLines.ToList();
        }


        /// <summary>
        /// Получить экземпляры линий, пересекающихся с указанным контуром
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="curveArray">Контур пересечения</param>
        /// <param name="category">Категория элементов, из которых требуется сформировать список</param>
        /// <param name="viewId">Идентификатор вида для которого запрашики экземпляры. <br />
        /// Если null, то происходит отбор по всему проекту</param>
        /// <returns>Список запрашиваемых линий</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, CurveArray curveArray , BuiltInCategory category, ElementId viewId)
        {
            // A null viewId searches the whole document. DirectShape elements are excluded by the
            // overload used.
            List<Autodesk.Revit.DB.Element> filteredCategoryInstances = document.ElementInstances(new List<BuiltInCategory> { category }, viewId);

            IEnumerable<Autodesk.Revit.DB.Element> linesOnLevel = filteredCategoryInstances.Where(element => element.Location is LocationCurve);
            IEnumerable<Autodesk.Revit.DB.Element> intersectingLines = linesOnLevel
                .Where(element => curveArray.IsIntersecting(element.Location as LocationCurve));

            return intersectingLines.ToList();
        }

        /// <summary>
        /// Получить экземпляры линий, пересекающихся с указанным контуром
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="curveArray">Контур пересечения</param>
        /// <param name="category">Категория элементов, из которых требуется сформировать список</param>
        /// <param name="view">Вид, в котором производится поиск</param>
        /// <param name="bb">Рамки поиска</param>
        /// <returns>Список запрашиваемых линий</returns>
        public static List<Autodesk.Revit.DB.Element> ElementInstancesIntersecting(this Document document, CurveArray curveArray, BuiltInCategory category, View view, BoundingBoxXYZ bb)
        {
            // Candidates are first limited to the box in the view. Curve intersection is then
            // checked in memory.
            List<Autodesk.Revit.DB.Element> filteredCategoryInstances = document.ElementInstancesIntersecting(view, bb, category);

            IEnumerable<Autodesk.Revit.DB.Element> linesOnLevel = filteredCategoryInstances.Where(element => element.Location is LocationCurve);
            IEnumerable<Autodesk.Revit.DB.Element> intersectingLines = linesOnLevel
                .Where(element => curveArray.IsIntersecting(element.Location as LocationCurve));

            return intersectingLines.ToList();
        }

        /// <summary>
        /// Получить элементы модели, соответствующие указанным категориям, расположенные на хостах указанной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="hostCategory">Категория хоста, по которому требуется отсортировать элементы</param>
        /// <param name="hostedCategories">Категории элементов, из которых требуется сформировать словарь</param>
        /// <returns>Словарь, в котором ключом является идентификатор хоста, а значением - список размещённых на нём элементов</returns>
        public static Dictionary<ElementId, List<Autodesk.Revit.DB.Element>> HostedElementInstances(
            Document document, BuiltInCategory hostCategory, List<BuiltInCategory> hostedCategories)
        {
            // The dictionary is keyed by host id, and each list keeps the collector's order of the
            // hosted elements. Only family instances with a host of hostCategory are included.
            Dictionary<ElementId, List<Autodesk.Revit.DB.Element>> resultDictionary = new Dictionary<ElementId, List<Autodesk.Revit.DB.Element>>();

            List<Autodesk.Revit.DB.Element> hostedElems = document.ElementInstances(hostedCategories);
            foreach (Autodesk.Revit.DB.Element elem in hostedElems)
            {
                FamilyInstance fi = elem as FamilyInstance;
                // The host must have a category, since its category id is read here.
                if (fi != null && fi.Host != null && ElemId.GetCategoryValue(fi.Host.Category.Id) == hostCategory)
                {
                    List<Autodesk.Revit.DB.Element> hostedInstances;
                    if (resultDictionary.TryGetValue(fi.Host.Id, out hostedInstances))
                    {
                        hostedInstances.Add(elem);
                        resultDictionary[fi.Host.Id] = hostedInstances;
                    }
                    else
                    {
                        hostedInstances = new List<Autodesk.Revit.DB.Element>();
                        hostedInstances.Add(elem);
                        resultDictionary.Add(fi.Host.Id, hostedInstances);
                    }
                }
            }

            return resultDictionary;
        }

        /// <summary>
        /// Получить элементы категории из модели
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория элементов, которые требуется получить</param>
        /// <returns>Список элементов модели</returns>
        public static List<Autodesk.Revit.DB.Element> Elements(this Document document, BuiltInCategory category)
        {
            return document.Elements(category, false);
        }

        /// <summary>
        /// Получить элементы категории из модели
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория элементов, которые требуется получить</param>
        /// <param name="allowDirectShapes">Разрешить добавление элементов прямой формы</param>
        /// <returns>Список элементов модели</returns>
        public static List<Autodesk.Revit.DB.Element> Elements(this Document document, BuiltInCategory category, bool allowDirectShapes)
        {
            // No instance/type restriction is applied, so element types of the category are
            // returned together with instances.
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfCategory(category);

            if (!allowDirectShapes)
            {
                collector.WherePasses(new ElementClassFilter(typeof(DirectShape), true));
            }

            return new List<Autodesk.Revit.DB.Element>(collector.ToElements());
        }

        /// <summary>
        /// Получить экземпляры элементов заданного типа
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="type">Тип элементов, которые требуется получить</param>
        /// <returns>Список элементов модели</returns>
        public static List<Autodesk.Revit.DB.Element> Elements(this Document document, Type type)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            // Only instances are returned. type must be a class that ElementClassFilter accepts.
            collector.WhereElementIsNotElementType().OfClass(type);

            return new List<Autodesk.Revit.DB.Element>(collector.ToElements());
        }

        /// <summary>
        /// Получить указанные типы элементов модели
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="elementTypeName">Имя типа, который требуется найти</param>
        /// <returns>Список найденных типов элементов</returns>
        public static List<ElementType> ElementTypes(this Document document, string elementTypeName)
        {
            // Use an element type filter to get only element types
            ElementIsElementTypeFilter elemTypeFilter = new ElementIsElementTypeFilter();

            // Types of every category are searched. The same name can match several types, and all
            // of them are returned.
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
            filteredElementCollector.WherePasses(elemTypeFilter);

            IList<Autodesk.Revit.DB.Element> elementTypes = filteredElementCollector.ToElements();

            List<ElementType> foundTypes = new List<ElementType>();
            foreach (Autodesk.Revit.DB.Element element in elementTypes)
            {
                // The cast cannot fail, because the collector holds element types only.
                ElementType type = (ElementType)element;
                // Names are matched ordinal and case-insensitive.
                if (type.Name.Equals(elementTypeName, StringComparison.OrdinalIgnoreCase))
                {
                    foundTypes.Add(type);
                }
            }

            return foundTypes;
        }

        /// <summary>
        /// Получить все типы элементов модели определённой категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория типов элементов</param>
        /// <returns>Список запрошенных типов элементов</returns>
        public static List<ElementType> ElementTypes(this Document document, BuiltInCategory category)
        {
            FilteredElementCollector filteredElementCollector = document.ElementTypesCollector(category);
            
            IList<Autodesk.Revit.DB.Element> elementTypes = filteredElementCollector.ToElements();

            List<ElementType> foundTypes = new List<ElementType>();
            foreach (Autodesk.Revit.DB.Element element in elementTypes)
            {
                foundTypes.Add((ElementType)element);
            }

            return foundTypes;
        }

        /// <summary>
        /// Получить все типы элементов модели определённой категории, заданного класса
        /// </summary>
        /// <typeparam name="T">Класс типов элементов</typeparam>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория типов элементов</param>
        /// <returns>Список запрошенных типов элементов</returns>
        public static List<T> ElementTypes<T>(this Document document, BuiltInCategory category) where T : ElementType
        {
            // OfType keeps only types of class T and skips the other types in the category.
            return document.ElementTypesCollector(category).OfType<T>().ToList();
        }

        /// <summary>
        /// Получить все типы элементов модели, определённой категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="categories">Категории типов элементов</param>
        /// <returns>Список запрошенных типов элементов</returns>
        public static List<ElementType> ElementTypes(this Document document, List<BuiltInCategory> categories)
        {
            List<ElementFilter> elFilters = new List<ElementFilter>();
            for (int i = 0; i < categories.Count; i++)
            {
                ElementCategoryFilter catFilter = new ElementCategoryFilter(categories[i]);
                elFilters.Add(catFilter);
            }
            LogicalOrFilter logFilter = new LogicalOrFilter(elFilters);

            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
            filteredElementCollector.WhereElementIsElementType();
            filteredElementCollector.WherePasses(logFilter);

            IList<Autodesk.Revit.DB.Element> elementTypes = filteredElementCollector.ToElements();

            List<ElementType> foundTypes = new List<ElementType>();
            foreach (Autodesk.Revit.DB.Element element in elementTypes)
            {
                foundTypes.Add((ElementType)element);
            }

            return foundTypes;
        }

        /// <summary>
        /// Получить все типы элементов из модели, определённого типа
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="type">Тип, по которому требуется отфильтровать типы элементов</param>
        /// <returns>Список запрошенных типов элементов</returns>
        public static List<ElementType> ElementTypes(this Document document, Type type)
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
            filteredElementCollector.WhereElementIsElementType().OfClass(type);

            IList<Autodesk.Revit.DB.Element> elementTypes = filteredElementCollector.ToElements();

            List<ElementType> foundTypes = new List<ElementType>();
            foreach (Autodesk.Revit.DB.Element element in elementTypes)
            {
                foundTypes.Add((ElementType)element);
            }

            return foundTypes;
        }

        /// <summary>
        /// Получить все типы элементов из модели, определённого типа 
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="type">Тип, по которому требуется отфильтровать типы элементов</param>
        /// <param name="elementTypeName">Имя типа, который требуется отыскать</param>
        /// <returns>Список найденных типов элементов</returns>
        public static List<ElementType> ElementTypes(this Document document, Type type, string elementTypeName)
        {
            List<ElementType> foundTypes = document.ElementTypes(type);
            List<ElementType> finalTypes = new List<ElementType>();

            foreach (ElementType foundType in foundTypes)
            {
                if (foundType.Name.Equals(elementTypeName, StringComparison.OrdinalIgnoreCase))
                {
                    finalTypes.Add(foundType);
                }
            }

            return finalTypes;
        }

        /// <summary>
        /// Получить все типы элементов модели определённой категории с указанным именем 
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория элементов, типы которых требуется получить</param>
        /// <param name="elementTypeName">Имя типа, который требуется отыскать</param>
        /// <returns>Список найденных типов элементов</returns>
        public static List<ElementType> ElementTypes(this Document document, BuiltInCategory category, string elementTypeName)
        {
            List<ElementType> foundTypes = document.ElementTypes(category);
            List<ElementType> finalTypes = new List<ElementType>();

            foreach (ElementType foundType in foundTypes)
            {
                if (foundType.Name.Equals(elementTypeName, StringComparison.OrdinalIgnoreCase))
                {
                    finalTypes.Add(foundType);
                }
            }

            return finalTypes;
        }

        /// <summary>
        /// Создать фильтрованый сборщик типов элементов модели, определённой категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория типов элементов</param>
        /// <returns>Полученный сборщик типов</returns>
        public static FilteredElementCollector ElementTypesCollector(this Document document, BuiltInCategory category)
        {
            FilteredElementCollector filteredElementCollector = new FilteredElementCollector(document);
            // The collector is returned unexecuted and holds only element types of the category.
            filteredElementCollector.WhereElementIsElementType().WherePasses(new ElementCategoryFilter(category));

            return filteredElementCollector;
        }

        /// <summary>
        /// Создать сборщик элементов модели указанного класса
        /// </summary>
        /// <typeparam name="T">Класс элементов</typeparam>
        /// <param name="document">Документ Revit</param>
        /// <returns>Полученный сборщик элементов</returns>
        public static FilteredElementCollector ElementsCollector<T>(this Document document) where T : Autodesk.Revit.DB.Element
        {
            // The collector is returned unexecuted, so the caller can chain further filters before
            // enumerating it.
            return new FilteredElementCollector(document).OfClass(typeof(T));
        }

        /// <summary>
        /// Получить конкретный тип семейства экземпляра определённой категории, например для гильз
        /// Фамилия и тип обязаны быть указаны точно. Колонны, балки, фундаменты - нереально, 
        /// т.к. имеют сложную настройку свойств по объекту, который использован при вставке
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория семейства</param>
        /// <param name="familyName">Имя экземпляра, тип которого нужно получить</param>
        /// <param name="elementTypeName">Имя типа экземпляра, который требуется получить</param>
        /// <returns>Искомый тип экземпляра или null</returns>
        public static FamilySymbol FamilySymbol(this Document document, BuiltInCategory category, string familyName, string elementTypeName)
        {
            // Both the family name and the type name must match, case-insensitively, because the
            // same type name can exist in several families. The first match in collector order is
            // returned, or null.
            ElementCategoryFilter catFilter = new ElementCategoryFilter(category);
            ElementClassFilter famSymFilter = new ElementClassFilter(typeof(FamilySymbol));
            LogicalAndFilter findFamSym = new LogicalAndFilter(catFilter, famSymFilter);

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(findFamSym);
            IList<Autodesk.Revit.DB.Element> familySymbols = colector.ToElements();
            foreach (Autodesk.Revit.DB.Element elem in familySymbols)
            {
                // The cast cannot fail, because the class filter admits only FamilySymbol.
                FamilySymbol familySymbol = (FamilySymbol)elem;
                if (familySymbol.Name.Equals(elementTypeName, StringComparison.OrdinalIgnoreCase) &&
                    familySymbol.Family.Name.Equals(familyName, StringComparison.OrdinalIgnoreCase))
                {
                    return familySymbol;
                }
            }
            return null;
        }

        /// <summary>
        /// Получить тип экземпляра указанного семейства
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="familyName">Имя семейства экземпляров</param>
        /// <param name="elementTypeName">Имя типа необходимого элемента</param>
        /// <returns>Тип элемента указанной категории</returns>
        public static FamilySymbol FamilySymbol(this Document document, string familyName, string elementTypeName)
        {
            // Without a category every loaded FamilySymbol is searched.
            ElementClassFilter famSymFilter = new ElementClassFilter(typeof(FamilySymbol));

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(famSymFilter);
            IList<Autodesk.Revit.DB.Element> familySymbols = colector.ToElements();
            foreach (Autodesk.Revit.DB.Element elem in familySymbols)
            {
                FamilySymbol familySymbol = (FamilySymbol)elem;
                if (familySymbol.Name.Equals(elementTypeName, StringComparison.OrdinalIgnoreCase) &&
                    familySymbol.Family.Name.Equals(familyName, StringComparison.OrdinalIgnoreCase))
                {
                    return familySymbol;
                }
            }
            return null;
        }

        /// <summary>
        /// Получить типы семейств указанной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория семейств типов</param>
        /// <param name="familyId">Идентификатор семейства, тип которого нужно вернуть</param>
        /// <returns>Список искомых типов семейств указанного семейства</returns>
        public static List<FamilySymbol> FamilySymbols(this Document document, BuiltInCategory category, ElementId familyId)
        {
            ElementCategoryFilter catFilter = new ElementCategoryFilter(category);
            // FamilySymbolFilter keeps only the symbols of the given family. The category filter
            // narrows them further.
            FamilySymbolFilter famsymFilter = new FamilySymbolFilter(familyId);
            LogicalAndFilter andFamBuiltIn = new LogicalAndFilter(catFilter, famsymFilter);

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(andFamBuiltIn);
            IList<Autodesk.Revit.DB.Element> familySymbols = colector.ToElements();

            List<FamilySymbol> resultTypes = new List<FamilySymbol>();
            foreach (Autodesk.Revit.DB.Element elem in familySymbols)
            {
                FamilySymbol familySymbol = (FamilySymbol)elem;
                resultTypes.Add(familySymbol);
            }

            return resultTypes;
        }

        /// <summary>
        /// Получить типы семейств указанной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория семейств типов</param>
        /// <returns>Список искомых типов семейств</returns>
        public static List<FamilySymbol> FamilySymbols(this Document document, BuiltInCategory category)
        {
            ElementCategoryFilter catFilter = new ElementCategoryFilter(category);

            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.OfClass(typeof(FamilySymbol)).WherePasses(catFilter);
            IList<Autodesk.Revit.DB.Element> types = collector.ToElements();

            List<FamilySymbol> famSymList = new List<FamilySymbol>();
            foreach (Autodesk.Revit.DB.Element elem in types)
            {
                FamilySymbol famSym = (FamilySymbol)elem;
                famSymList.Add(famSym);
            }

            return famSymList;
        }

        /// <summary>
        /// Получить конкретное ранее загруженное семейство указанной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория семейства</param>
        /// <param name="familyName">Имя необходимого семейства</param>
        /// <returns>Тип элемента указанной категории</returns>
        public static Family Family(this Document document, BuiltInCategory category, string familyName)
        {
            List<Family> foundFamilies = document.Families(category);
            foreach (Family family in foundFamilies)
            {
                // The first family whose name matches case-insensitively is returned, or null.
                if (family.Name.Equals(familyName, StringComparison.OrdinalIgnoreCase))
                {
                    return family;
                }
            }
            return null;
        }

        /// <summary>
        /// Получить конкретное ранее загруженное семейство
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="familyName">Имя необходимого семейства</param>
        /// <returns>Тип элемента указанной категории</returns>
        public static Family Family(this Document document, string familyName)
        {
            ElementClassFilter famFilter = new ElementClassFilter(typeof(Family));

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(famFilter);
            IList<Autodesk.Revit.DB.Element> families = colector.ToElements();
            foreach (Autodesk.Revit.DB.Element elem in families)
            {
                // Family names are compared case-insensitively, and the first match wins.
                if (elem.Name.Equals(familyName, StringComparison.OrdinalIgnoreCase))
                {
                    return (Family)elem;
                }
            }
            return null;
        }

        /// <summary>
        /// Получить список всех ранее загруженных семейств из указанной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория семейств</param>
        /// <returns>Список семейств указанной категории</returns>
        public static List<Family> Families(this Document document, BuiltInCategory category)
        {
            // Families are found through their symbols. A family with no symbol in this category
            // is not returned.
            List<FamilySymbol> foundTypes = document.ElementTypes<FamilySymbol>(category);
            Dictionary<string, Family> families = new Dictionary<string, Family>();
            
            foreach (FamilySymbol type in foundTypes)
            {
                if (type == null)
                    continue;
                // Deduplication uses the family name with the default case-sensitive comparer. Of
                // two families whose names differ only in case, both are kept; of two with the
                // same name, only the first is kept.
                if (!families.ContainsKey(type.Family.Name))
                    families.Add(type.Family.Name, type.Family);
            }

            return new List<Family>(families.Values);        
        }

        /// <summary>
        /// Получить список всех ранее загруженных семейств с указанным именем
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="familyName">Имя семейств</param>
        /// <returns>Список семейств с указанным именем</returns>
        public static List<Family> Families(this Document document, string familyName)
        {
            ElementClassFilter famFilter = new ElementClassFilter(typeof(Family));

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(famFilter);
            IList<Autodesk.Revit.DB.Element> families = colector.ToElements();
            List<Family> resFamList = new List<Family>();
            foreach (Autodesk.Revit.DB.Element elem in families)
            {
                // All families matching the name case-insensitively are returned, not just the
                // first.
                if (elem.Name.Equals(familyName, StringComparison.OrdinalIgnoreCase))
                {
                    Family fam = elem as Family;
                    resFamList.Add(fam);
                }
            }
            return resFamList;
        }

        /// <summary>
        /// Получить экземпляры указанного семейства и категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория элементов</param>
        /// <param name="familyName">Имя семейства элементов</param>
        /// <returns>Список элементов с указанной категорией и именем семейства</returns>
        public static List<FamilyInstance> FamilyInstances(this Document document, BuiltInCategory category, string familyName)
        {
            ElementCategoryFilter catFilter = new ElementCategoryFilter(category);
            ElementClassFilter famInstFilter = new ElementClassFilter(typeof(FamilyInstance));
            LogicalAndFilter finInstFilter = new LogicalAndFilter(catFilter, famInstFilter);

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(finInstFilter);
            IList<Autodesk.Revit.DB.Element> famInstances = colector.ToElements();

            List<FamilyInstance> foundInstances = new List<FamilyInstance>();
            foreach (Autodesk.Revit.DB.Element elem in famInstances)
            {
                FamilyInstance famInst = (FamilyInstance)elem;
                // Only the family name is compared, so instances of any type of that family
                // qualify.
                if (famInst.Symbol.Family.Name.Equals(familyName, StringComparison.OrdinalIgnoreCase))
                {
                    foundInstances.Add(famInst);
                }
            }
            return foundInstances;
        }

        /// <summary>
        /// Получить экземпляры указанного семейства и категории в нескольких документах
        /// </summary>
        /// <param name="docSet">Набор документов Revit</param>
        /// <param name="category">Категория элементов</param>
        /// <param name="familyName">Имя семейства элементов</param>
        /// <returns>Список элементов с указанной категорией и именем семейства</returns>
        public static List<FamilyInstance> FamilyInstances(this DocumentSet docSet, BuiltInCategory category, string familyName)
        {
            List<FamilyInstance> famInstList = new List<FamilyInstance>();
            // Results are concatenated document by document, in the set's enumeration order.
            docSet.Cast<Document>().ToList().ForEach(doc => 
            famInstList.AddRange(doc.FamilyInstances(category, familyName)));
            return famInstList;
        }

        /// <summary>
        /// Получить экземпляры элементов в виде документа
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="viewId">Идентификатор вида</param>
        /// <param name="system">Системв которой нужно отобрать экземпляры семейств</param>
        /// <returns>Список элементов</returns>
        public static List<FamilyInstance> FamilyInstances(this Document document, ElementId viewId, MEPSystem system)
        {
            // The system's elements are intersected with the FamilyInstances visible in the view.
            // Only system elements that are also visible there are returned.
            List<Autodesk.Revit.DB.Element> systemElements = system.ElementList();

            List<Autodesk.Revit.DB.Element> filteredCategoryElements = document.ElementInstances(
                viewId, new List<Type> { typeof(FamilyInstance) });

            // Ids are compared by their numeric value, and a HashSet keeps each lookup cheap when
            // the system is large.
            HashSet<long> viewSpecificElementIds = new HashSet<long>(
                filteredCategoryElements.Select(e => e.Id.GetValue()));

            List<FamilyInstance> foundElements = new List<FamilyInstance>();

            foreach (Autodesk.Revit.DB.Element element in systemElements)
            {
                if (viewSpecificElementIds.Contains(element.Id.GetValue()))
                {
                    // The id set is built only from FamilyInstance elements of this document, so
                    // for a system from the same document every match is a FamilyInstance.
                    foundElements.Add(element as FamilyInstance);
                }
            }

            return foundElements;
        }

        /// <summary>
        /// Получить элементы модели в пространстве помещения
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="space">Помещение</param>
        /// <returns>Список элементов, находящихся внутри помещения</returns>
        public static List<FamilyInstance> FamilyInstances(this Document document, Autodesk.Revit.DB.Mechanical.Space space)
        {
            List<FamilyInstance> spaceInstances = new List<FamilyInstance>();

            // A null box argument gives the model bounding box. Without a box the space has no
            // extents to search, and an empty list is returned.
            BoundingBoxXYZ boundingBoxXYZ = space.get_BoundingBox(null);

            if (boundingBoxXYZ == null)
            {
                return spaceInstances;
            }

            Outline outline = new Outline(boundingBoxXYZ.Min, boundingBoxXYZ.Max);

            BoundingBoxIntersectsFilter boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(outline);
            // The bounding box is only a coarse prefilter. View-specific elements and element
            // types are excluded before it.
            FilteredElementCollector colector = new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .WhereElementIsViewIndependent()
                .OfClass(typeof(FamilyInstance))
                .WherePasses(boundingBoxIntersectsFilter);

            long spaceId = space.Id.GetValue();

            foreach (FamilyInstance famInst in colector)
            {
                Autodesk.Revit.DB.Mechanical.Space resultSpace;
                // Actual membership is decided by the space each instance resolves to. Instances
                // with no space are skipped.
                famInst.TryGetSpace(out resultSpace);

                if (resultSpace != null && resultSpace.Id.GetValue() == spaceId)
                {
                    spaceInstances.Add(famInst);
                }
            }

            return spaceInstances;
        }

        /// <summary>
        /// Получить конкретный экземпляр семейства указанной категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория семейства</param>
        /// <param name="familyName">Имя необходимого семейства</param>
        /// <param name="typeName">Имя типа экземпляра необходимого семейства</param>
        /// <returns>Экземпляр искомого семейства с указанным типом</returns>
        public static FamilyInstance FamilyInstance(this Document document, BuiltInCategory category, string familyName, string typeName)
        {
            ElementCategoryFilter catFilter = new ElementCategoryFilter(category);
            ElementClassFilter famInstFilter = new ElementClassFilter(typeof(FamilyInstance));
            LogicalAndFilter findInst = new LogicalAndFilter(catFilter, famInstFilter);

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(findInst);
            IList<Autodesk.Revit.DB.Element> famInstances = colector.ToElements();
            foreach (Autodesk.Revit.DB.Element elem in famInstances)
            {
                FamilyInstance famInst = (FamilyInstance)elem;
                // Both names are compared case-insensitively. The first matching instance in
                // collector order is returned, or null.
                if (famInst.Symbol.Family.Name.Equals(familyName, StringComparison.OrdinalIgnoreCase) &&
                    famInst.Symbol.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase))
                {
                    return famInst;
                }
            }
            return null;
        }

        /// <summary>
        /// Получить первый экземпляр семейства указанного типа семейства
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="fam">Тип семейства</param>
        /// <returns>Первый экземпляр указанного семейства</returns>
        public static Autodesk.Revit.DB.Element FirstInstanceOfFamily(this Document document, Family fam)
        {
            // The family's symbols are visited in collector order. The first symbol that has any
            // placed instance supplies the result.
            FamilySymbolFilter familySymbolFilter = new FamilySymbolFilter(fam.Id);

            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(familySymbolFilter);
            IList<Autodesk.Revit.DB.Element> symbols = collector.ToElements();

            foreach (Autodesk.Revit.DB.Element element in symbols)
            {
                collector = new FilteredElementCollector(document);
                // The category of each symbol is applied to the instance search along with the
                // symbol's own id.
                collector.OfCategory(ElemId.GetCategoryValue(element.Category.Id));
                collector.WherePasses(new FamilyInstanceFilter(document, element.Id));
                Autodesk.Revit.DB.Element famElement = collector.FirstElement();
                if (famElement != null)
                    return famElement;
            }

            return null;
        }

        /// <summary>
        /// Получить первый экземпляр семейства с указанным типом
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="elemType">Тип семейства</param>
        /// <returns>Первый экземпляр с указанным типом</returns>
        public static Autodesk.Revit.DB.Element FirstInstanceOfType(this Document document, ElementType elemType)
        {
            // Same filtering as ElementInstances(ElementType). The loop stops at the first element
            // in collector order whose type id matches.
            List<ElementFilter> filterColec = new List<ElementFilter>();
            filterColec.Add(new ElementClassFilter(typeof(FamilyInstance)));
            filterColec.Add(new ElementClassFilter(typeof(HostObject)));
            LogicalOrFilter famInstOrHostObFilter = new LogicalOrFilter(filterColec);

            ElementCategoryFilter catFilter = new ElementCategoryFilter(elemType.Category.Id);
            LogicalAndFilter elementTypeFilter = new LogicalAndFilter(catFilter, famInstOrHostObFilter);

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(elementTypeFilter);

            IList<Autodesk.Revit.DB.Element> elements = colector.ToElements();
            foreach (Autodesk.Revit.DB.Element elem in elements)
            {
                ElementId typeId = elem.GetTypeId();
                if (typeId != null && typeId == elemType.Id)
                {
                    return elem;
                }
            }
            return null;
        }

        /// <summary>
        /// Получить список всех существующих систем воздуховодов в документе
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <returns>Список всех систем воздуховодов или null в случае какой-либо ошибки</returns>
        public static List<MechanicalSystem> MechanicalSystems(this Document document)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(new ElementClassFilter(typeof(MechanicalSystem)));
            IList<Autodesk.Revit.DB.Element> systsAll = collector.ToElements();
            List<MechanicalSystem> systs = new List<MechanicalSystem>();
            for (int i = 0; i < systsAll.Count; i++)
            {
                // Elements that are not MechanicalSystem are skipped.
                MechanicalSystem ms = systsAll[i] as MechanicalSystem;
                if (ms != null)
                {
                    systs.Add(ms);
                }
            }
            return systs;
        }

        /// <summary>
        /// Получить список всех существующих систем воздуховодов в документе определённой категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemClassification">Требуемая категория систем воздуховодов</param>
        /// <returns>Список всех систем воздуховодов или null в случае какой-либо ошибки</returns>
        public static List<MechanicalSystem> MechanicalSystems(this Document document, DuctSystemType systemClassification)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(new ElementClassFilter(typeof(MechanicalSystem)));
            IList<Autodesk.Revit.DB.Element> systsAll = collector.ToElements();
            List<MechanicalSystem> systs = new List<MechanicalSystem>();
            for (int i = 0; i < systsAll.Count; i++)
            {
                MechanicalSystem ms = systsAll[i] as MechanicalSystem;
                if (ms.SystemType == systemClassification)
                {
                    systs.Add(ms);
                }
            }
            return systs;
        }

        /// <summary>
        /// Получить список всех существующих систем в документе определённых категорий
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemClassifications">Список допустимы категорий систем</param>
        /// <returns></returns>
        public static List<MechanicalSystem> MechanicalSystems(this Document document, List<MEPSystemClassification> systemClassifications)
        {
            IEnumerable<MechanicalSystem> allSystems = new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_DuctSystem)
                .OfClass(typeof(MechanicalSystem))
                .Cast<MechanicalSystem>();

            List<MechanicalSystem> foundSystems = new List<MechanicalSystem>();

            foreach (MechanicalSystem system in allSystems)
            {
                // The cast compares underlying enum values. A system matches only when its
                // DuctSystemType shares its number with a MEPSystemClassification listed by the
                // caller.
                if (system != null && systemClassifications.Contains((MEPSystemClassification)system.SystemType))
                {
                    foundSystems.Add(system);
                }
            }

            return foundSystems;
        }

        /// <summary>
        /// Получить список всех существующих систем воздуховодов в документе определённого типа
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="mechanicalSystemTypeId">Требуемый типа систем воздуховодов</param>
        /// <returns>Список всех систем воздуховодов или null в случае какой-либо ошибки</returns>
        public static List<MechanicalSystem> MechanicalSystems(this Document document, ElementId mechanicalSystemTypeId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(new ElementClassFilter(typeof(MechanicalSystem)));
            IList<Autodesk.Revit.DB.Element> systsAll = collector.ToElements();
            List<MechanicalSystem> systs = new List<MechanicalSystem>();
            for (int i = 0; i < systsAll.Count; i++)
            {
                MechanicalSystem ms = systsAll[i] as MechanicalSystem;
                if (ms.GetTypeId() == mechanicalSystemTypeId)
                {
                    systs.Add(ms);
                }
            }
            return systs;
        }

        /// <summary>
        /// Получить определённую систему воздуховодов в документе определённой категории и с определённым именем
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemClassification">Требуемая категория систем воздуховодов</param>
        /// <param name="sysName">Требуемое имя системы воздуховодов</param>
        /// <returns>Требуемая система воздуховодов или null в случае, если такой системы нет</returns>
        public static MechanicalSystem MechanicalSystem(this Document document, DuctSystemType systemClassification, string sysName)
        {
            List<MechanicalSystem> systs = MechanicalSystems(document, systemClassification);
            foreach (MechanicalSystem ms in systs)
            {
                // string.Equals here is ordinal and case-sensitive. The first system with that
                // name is returned.
                if (ms.Name.Equals(sysName))
                {
                    return ms;
                }
            }
            return null;
        }

        /// <summary>
        /// Получить таблицу систем модели
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemClassification">Классификация интересующих систем</param>
        /// <returns>Список систем модели</returns>
        public static List<MEPSystemType> MEPSystemTypes(this Document document, MEPSystemClassification systemClassification)
        {
            HashSet<MEPSystemClassification> systemClassifications = null;

            // неопределённая классификация означает, что нужно найти все типы системы
            if (systemClassification != MEPSystemClassification.UndefinedSystemClassification)
            {
                // A null set is passed on for UndefinedSystemClassification, and the set overload
                // treats null as accepting every classification.
                systemClassifications = new HashSet<MEPSystemClassification>();
                systemClassifications.Add(systemClassification);
            }

            return document.MEPSystemTypes(systemClassifications);
        }

        /// <summary>
        /// Получить таблицу систем модели
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemClassifications">Классификации интересующих систем</param>
        /// <returns>Список систем модели</returns>
        public static List<MEPSystemType> MEPSystemTypes(this Document document, ISet<MEPSystemClassification> systemClassifications)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);

            // A null set accepts all system types.
            return new List<MEPSystemType>(collector
                .OfClass(typeof(MEPSystemType))
                .Cast<MEPSystemType>()
                .Where(mst => systemClassifications == null || systemClassifications.Contains(mst.SystemClassification)));
        }

        /// <summary>
        /// Получить определённый тип системы воздуховодов в документе
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemTypeName">Имя искомого типа</param>
        /// <returns>Требуемый система воздуховодов или null в случае, если такого типа системы не существует</returns>
        public static MechanicalSystemType MechanicalSystemType(this Document document, string systemTypeName)
        {
            // The name lookup is case-insensitive. The first element in the duct-system category
            // that is a MechanicalSystemType is returned.
            List<ElementType> foundElementTypes = document.ElementTypes(BuiltInCategory.OST_DuctSystem, systemTypeName);
            foreach (ElementType elemType in foundElementTypes)
            {
                MechanicalSystemType sType = elemType as MechanicalSystemType;
                if (sType != null)
                {
                    return sType;
                }
            }
            return null;
        }

        /// <summary>
        /// Получить все типы систем воздуховодов в документе определённой категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemClassification">Требуемая категория типов</param>
        /// <returns>Список всех типов систем воздуховодов или null в случае какой-либо ошибки</returns>
        public static List<MechanicalSystemType> MechanicalSystemTypes(this Document document, MEPSystemClassification systemClassification)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(new ElementClassFilter(typeof(MechanicalSystemType)));
            IList<Autodesk.Revit.DB.Element> systsAll = collector.ToElements();
            List<MechanicalSystemType> systs = new List<MechanicalSystemType>();
            for (int i = 0; i < systsAll.Count; i++)
            {
                MechanicalSystemType ms = (MechanicalSystemType)systsAll[i];
                // UndefinedSystemClassification accepts every type.
                if (ms.SystemClassification == systemClassification || systemClassification == MEPSystemClassification.UndefinedSystemClassification)
                {
                    systs.Add(ms);
                }
            }
            return systs;
        }

        /// <summary>
        /// Получить все типы систем воздуховодов в документе
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <returns>Список всех типов систем воздуховодов в документе</returns>
        public static List<MechanicalSystemType> MechanicalSystemTypes(this Document document)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WhereElementIsElementType().WherePasses(new ElementClassFilter(typeof(MechanicalSystemType)));
            IList<Autodesk.Revit.DB.Element> systsAll = collector.ToElements();
            List<MechanicalSystemType> systs = new List<MechanicalSystemType>();
            for (int i = 0; i < systsAll.Count; i++)
            {
                MechanicalSystemType ms = (MechanicalSystemType)systsAll[i];
                systs.Add(ms);
            }
            return systs;
        }

        /// <summary>
        /// Получить все существующие элементы инженерных сетей принятых в документе категорий
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <returns>Список всех элементов инженерных сетей в документе</returns>
        public static List<Autodesk.Revit.DB.Element> MEPelementInstances(this Document document)
        {
            List<BuiltInCategory> builtInCategories = new List<BuiltInCategory>();
            builtInCategories.Add(BuiltInCategory.OST_DuctTerminal);
            builtInCategories.Add(BuiltInCategory.OST_MechanicalEquipment);

            // воздуховоды
            builtInCategories.Add(BuiltInCategory.OST_DuctCurves);
            builtInCategories.Add(BuiltInCategory.OST_DuctFitting);
            builtInCategories.Add(BuiltInCategory.OST_DuctAccessory);

            // трубопроводы
            builtInCategories.Add(BuiltInCategory.OST_PipeCurves);
            builtInCategories.Add(BuiltInCategory.OST_PipeFitting);
            builtInCategories.Add(BuiltInCategory.OST_PipeAccessory);
            builtInCategories.Add(BuiltInCategory.OST_MechanicalEquipment);
            builtInCategories.Add(BuiltInCategory.OST_PlumbingFixtures);
            builtInCategories.Add(BuiltInCategory.OST_Sprinklers);

            // электрика
            builtInCategories.Add(BuiltInCategory.OST_CommunicationDevices);
            builtInCategories.Add(BuiltInCategory.OST_DataDevices);
            builtInCategories.Add(BuiltInCategory.OST_ElectricalEquipment);
            builtInCategories.Add(BuiltInCategory.OST_ElectricalFixtures);
            builtInCategories.Add(BuiltInCategory.OST_FireAlarmDevices);
            builtInCategories.Add(BuiltInCategory.OST_LightingDevices);
            builtInCategories.Add(BuiltInCategory.OST_LightingFixtures);
            builtInCategories.Add(BuiltInCategory.OST_NurseCallDevices);
            builtInCategories.Add(BuiltInCategory.OST_SecurityDevices);
            builtInCategories.Add(BuiltInCategory.OST_TelephoneDevices);
            builtInCategories.Add(BuiltInCategory.OST_Wire);

            // кабельные лотки и короба
            builtInCategories.Add(BuiltInCategory.OST_CableTray);
            builtInCategories.Add(BuiltInCategory.OST_CableTrayFitting);
            builtInCategories.Add(BuiltInCategory.OST_Conduit);
            builtInCategories.Add(BuiltInCategory.OST_ConduitFitting);

            // The list overload excludes DirectShape elements.
            return document.ElementInstances(builtInCategories);
        }

        /// <summary>
        /// MEP-системы из документа, разбитые по типу системы
        /// </summary>
        /// <param name="document">Документ Revit, 
        /// из которого требуется получить список MEP-систем</param>
        /// <param name="ventilationSystems">Список систем вентиляции</param>
        /// <param name="pipingSystems">Список систем внутренних инженерно техн обеспечения</param>
        /// <param name="electricalSystems">Список электрических систем</param>
        public static void MEPSystems(this Document document, 
            List<MechanicalSystem> ventilationSystems, 
            List<PipingSystem> pipingSystems, 
            List<ElectricalSystem> electricalSystems)
        {
            // The caller's lists are appended to and never cleared. A list is only touched when a
            // system of its kind is found.
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(new ElementClassFilter(typeof(MEPSystem)));
            IList<Autodesk.Revit.DB.Element> systemsAll = collector.ToElements();
            
            for (int i = 0; i < systemsAll.Count; i++)
            {
                ElectricalSystem elSys = null;
                PipingSystem plSys = null;
                MechanicalSystem mSys = null;

                // Each system goes into at most one list, checked in the order mechanical, piping,
                // electrical. MEPSystem subclasses of any other kind are skipped.
                mSys = systemsAll[i] as MechanicalSystem;
                if (mSys == null)
                {
                    plSys = systemsAll[i] as PipingSystem;
                    if (plSys == null)
                    {
                        elSys = systemsAll[i] as ElectricalSystem;
                    }
                }

                if (mSys != null)
                {
                    ventilationSystems.Add(mSys);
                }
                if (plSys != null)
                {
                    pipingSystems.Add(plSys);
                }
                if (elSys != null)
                {
                    electricalSystems.Add(elSys);
                }
            }
        }

        /// <summary>
        /// Получить все существующие в документе системы трубопроводов
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <returns>Список всех существующих в документе систем трубопроводов. Отбираются фильтрацией по объектам класса PipingSystem</returns>
        public static List<PipingSystem> PipingSystems(this Document document)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(new ElementClassFilter(typeof(PipingSystem)));
            IList<Autodesk.Revit.DB.Element> systsAll = collector.ToElements();

            List<PipingSystem> systs = new List<PipingSystem>();
            for (int i = 0; i < systsAll.Count; i++)
            {
                // Elements that are not PipingSystem are skipped.
                PipingSystem ps = systsAll[i] as PipingSystem;
                if (ps != null)
                {
                    systs.Add(ps);
                }
            }
            return systs;
        }

        /// <summary>
        /// Получить список существующих в модели труб в системах определённой категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemClassification">Категория системы</param>
        /// <returns>Список запрошенных трубопроводов</returns>
        public static List<PipingSystem> PipingSystems(this Document document, PipeSystemType systemClassification)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(new ElementClassFilter(typeof(PipingSystem)));
            IList<Autodesk.Revit.DB.Element> systsAll = collector.ToElements();
            List<PipingSystem> systs = new List<PipingSystem>();
            for (int i = 0; i < systsAll.Count; i++)
            {
                PipingSystem ps = systsAll[i] as PipingSystem;
                if (ps != null && ps.SystemType == systemClassification)
                {
                    systs.Add(ps);
                }
            }
            return systs;
        }

        /// <summary>
        /// Получить существующие в модели системы труб определённых классификаций
        /// </summary>
        /// <param name="document">Документ Revit из которого требуется получить список доступных классификаций трубопроводных систем</param>
        /// <param name="systemClassifications">Список категорий трубопроводных систем, для которых требуется сформировать список</param>
        /// <returns>Список трубопроводных систем</returns>
        public static List<PipingSystem> PipingSystems(this Document document, List<MEPSystemClassification> systemClassifications)
        {
            IEnumerable<PipingSystem> allSystems = new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_PipingSystem)
                .OfClass(typeof(PipingSystem))
                .Cast<PipingSystem>();

            List<PipingSystem> foundSystems = new List<PipingSystem>();

            foreach (PipingSystem system in allSystems)
            {
                // Same numeric cast as for duct systems: a PipeSystemType matches only when its
                // value equals a listed MEPSystemClassification.
                if (system != null && systemClassifications.Contains((MEPSystemClassification)system.SystemType))
                {
                    foundSystems.Add(system);
                }
            }

            return foundSystems;

        }

        /// <summary>
        /// Получить словарь типов систем и входящих в него MEP-систем
        /// </summary>
        /// <param name="document">Документ Revit, из которого требуется получить MEP-системы</param>
        /// <param name="discipline">Категория, которая требуется для работы. Поддерживается только 
        /// Plumbing и Mechanical.<br />
        /// Если категория не указана, то результатов не будет</param>
        /// <returns>Словарь, в котором ключом является идентификатор типа системы, а значением - список экземпляров систем, 
        /// основанных на этом типе</returns>
        public static Dictionary<ElementId, List<MEPSystem>> MEPSystemsOfSystemTypeMapping(
            this Document document, ViewDiscipline discipline)
        {
            // Disciplines other than Plumbing and Mechanical leave systems null, and the method
            // returns an empty dictionary.
            IEnumerable<Autodesk.Revit.DB.Element> systems = null;

            if (discipline == ViewDiscipline.Plumbing)
            {
                systems = new FilteredElementCollector(document)
                    .OfCategory(BuiltInCategory.OST_PipingSystem);
            }
            else if (discipline == ViewDiscipline.Mechanical)
            {
                systems = new FilteredElementCollector(document)
                    .OfCategory(BuiltInCategory.OST_DuctSystem);
            }

            // отфильтровываем идентификаторы и соответствующие классы
            Dictionary<ElementId, List<MEPSystem>> systemDictionary = new Dictionary<ElementId, List<MEPSystem>>();
            if (systems != null)
            {
                foreach (Autodesk.Revit.DB.Element system in systems)
                {
                    // Systems with a valid type id are grouped under that type id. For example,
                    // three systems of one type give a single key holding a list of three.
                    ElementId typeId = system.GetTypeId();
                    if (typeId != null && !typeId.Equals(ElementId.InvalidElementId))
                    {
                        if (!systemDictionary.ContainsKey(typeId))
                        {
                            systemDictionary.Add(typeId, new List<MEPSystem>());
                        }
                        systemDictionary[typeId].Add((MEPSystem)system);
                    }
                    else if (!systemDictionary.ContainsKey(system.Id))
                    {
                        // A system without a valid type id gets a key of its own id with an empty
                        // list, so it still appears among the keys. A second system with the same
                        // id cannot add a duplicate key.
                        systemDictionary.Add(system.Id, new List<MEPSystem>());
                    }
                }
            }

            return systemDictionary;
        }

        /// <summary>
        /// Получить определённую систему трубопроводов в документе определённого типа
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="pipingSystemTypeId">Требуемый тип системы трубопроводов</param>
        /// <returns>Список найденных элементов определённого типа или пустой список</returns>
        public static List<PipingSystem> PipingSystems(this Document document, ElementId pipingSystemTypeId)
        {
            IEnumerable<Autodesk.Revit.DB.Plumbing.PipingSystem> sysElementTypes =
                new FilteredElementCollector(document)
                .OfCategory(BuiltInCategory.OST_PipingSystem)
                .OfClass(typeof(PipingSystem))
                .WherePasses(
                    new ElementParameterFilter(
                        ParameterFilterRuleFactory
                        .CreateEqualsRule(new ElementId(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM), pipingSystemTypeId))).Cast<PipingSystem>();

            return new List<PipingSystem>(sysElementTypes);
        }

        /// <summary>
        /// Получить определённую систему трубопроводов в документе определённой категории и с определённым именем
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemClassification">Требуемая категория систем трубопроводов</param>
        /// <param name="sysName">Требуемое имя системы трубопроводов</param>
        /// <returns>Требуемая система трубопроводов или null в случае, если такой системы нет</returns>
        public static PipingSystem PipingSystem(this Document document, PipeSystemType systemClassification, string sysName)
        {
            List<PipingSystem> systs = document.PipingSystems(systemClassification);
            foreach (PipingSystem ps in systs)
            {
                // The name comparison is ordinal and case-sensitive.
                if (ps.Name.Equals(sysName))
                {
                    return ps;
                }
            }
            return null;
        }

        /// <summary>
        /// Получить конкретный тип системы трубопроводов в документе
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemTypeName">Имя искомого типа</param>
        /// <returns>Требуемый тип системы трубопроводов или null в случае, если такого типа системы не существует</returns>
        public static PipingSystemType PipingSystemType(this Document document, string systemTypeName)
        {
            // The name lookup is case-insensitive. The first element in the piping-system category
            // that is a PipingSystemType is returned.
            List<ElementType> foundElementTypes = document.ElementTypes(BuiltInCategory.OST_PipingSystem, systemTypeName);
            foreach (ElementType elemType in foundElementTypes)
            {
                PipingSystemType sType = elemType as PipingSystemType;
                if (sType != null)
                {
                    return sType;
                }
            }
            return null;
        }

        /// <summary>
        /// Получить все типы систем трубопроводов в документе определённой категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="systemClassification">Требуемая категория типов</param>
        /// <returns>Список всех типов систем трубопроводов или null в случае какой-либо ошибки</returns>
        public static List<PipingSystemType> PipingSystemTypes(this Document document, MEPSystemClassification systemClassification)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(new ElementClassFilter(typeof(PipingSystemType)));
            IList<Autodesk.Revit.DB.Element> systsAll = collector.ToElements();
            List<PipingSystemType> systs = new List<PipingSystemType>();
            for (int i = 0; i < systsAll.Count; i++)
            {
                PipingSystemType ps = (PipingSystemType)systsAll[i];
                // UndefinedSystemClassification accepts every type.
                if (ps.SystemClassification == systemClassification || systemClassification == MEPSystemClassification.UndefinedSystemClassification)
                {
                    systs.Add(ps);
                }
            }
            return systs;
        }

        /// <summary>
        /// Получить все типы систем трубопроводов в документе
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <returns>Список всех типов систем трубопроводов в документе</returns>
        public static List<PipingSystemType> PipingSystemTypes(this Document document)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            collector.WherePasses(new ElementClassFilter(typeof(PipingSystemType)));
            IList<Autodesk.Revit.DB.Element> systsAll = collector.ToElements();
            List<PipingSystemType> systs = new List<PipingSystemType>();
            for (int i = 0; i < systsAll.Count; i++)
            {
                PipingSystemType ps = (PipingSystemType)systsAll[i];
                systs.Add(ps);
            }
            return systs;
        }

        /// <summary>
        /// Получить определённый тип представления категорией в документе
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="styleCat">Категория типа представления</param>
        /// <returns>Искомый тип</returns>
        public static GraphicsStyle SeekGraphicStyle(this Document document, BuiltInCategory styleCat)
        {
            FilteredElementCollector collector = document.ElementsCollector<GraphicsStyle>();

            // Styles without a category are skipped through the null-conditional, and the first
            // matching style is returned, or null.
            IEnumerable<GraphicsStyle> styles = collector.Cast<GraphicsStyle>().Where(
                style => style.GraphicsStyleCategory?.Id.GetCategoryValueOrNull() == styleCat);

            return styles.FirstOrDefault();
        }

        /// <summary>
        /// Получить части представлений(листы, планы, фасады и т.д.) модели (без проверки на подчиненность)
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <returns>Список представлений</returns>
        public static List<View> ViewInstances(this Document document)
        {
            ElementClassFilter viewFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.View));

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(viewFilter);
            IList<Autodesk.Revit.DB.Element> views = colector.ToElements();

            List<View> foundViews = new List<View>();
            if (views == null)
            {
                return foundViews;
            }

            foreach (var elem in views)
            {
                // Views without a type are skipped.
                if (elem.GetTypeId() == ElementId.InvalidElementId)
                    continue;

                View view = elem as View;
                if (view.IsTemplate)
                    continue;
                if (view != null)
                {
                    foundViews.Add(view);
                }
            }

            return foundViews;
        }

        /// <summary>
        /// Получить части представлений (листы, планы, фасады и т.д.) категории (без проверки на подчиненность)
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория представлений</param>
        /// <param name="viewType">Тип представлений</param>
        /// <returns>Список представлений</returns>
        public static List<View> ViewInstances(this Document document, BuiltInCategory category, ViewType viewType)
        {
            ISet<ViewType> viewTypes = new HashSet<ViewType> { viewType };
            return document.ViewInstances(category, viewTypes);
        }

        /// <summary>
        /// Получить части представлений (листы, планы, фасады и т.д.) категории (без проверки на подчиненность)
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория представлений</param>
        /// <param name="viewTypes">Типы представлений</param>
        /// <returns>Список представлений</returns>
        public static List<View> ViewInstances(this Document document, BuiltInCategory category, ISet<ViewType> viewTypes)
        {
            return document.ViewInstances(category, viewTypes, false);
        }

        /// <summary>
        /// Получить части представлений (листы, планы, фасады и т.д.) категории (без проверки на подчиненность)
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория представлений</param>
        /// <param name="viewTypes">Типы представлений</param>
        /// <param name="allowTemplateViews">Разрешить сбор шаблонных представлений</param>
        /// <returns>Список представлений</returns>
        public static List<View> ViewInstances(this Document document, BuiltInCategory category, ISet<ViewType> viewTypes, bool allowTemplateViews)
        {
            ElementCategoryFilter catFilter = new ElementCategoryFilter(category);
            ElementClassFilter viewFilter = new ElementClassFilter(typeof(View));
            LogicalAndFilter findViews = new LogicalAndFilter(catFilter, viewFilter);

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(findViews);
            IList<Autodesk.Revit.DB.Element> views = colector.ToElements();

            List<View> foundViews = new List<View>();
            foreach (Autodesk.Revit.DB.Element elem in views)
            {
                View view = elem as View;
                // Templates are dropped unless allowTemplateViews is set. An empty viewTypes set
                // returns no views.
                if (!allowTemplateViews && view.IsTemplate)
                    continue;
                if (!viewTypes.Contains(view.ViewType))
                    continue;
                foundViews.Add(view);
            }
            return foundViews;
        }

        /// <summary>
        /// Получить шаблоны представлений категории
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="category">Категория представлений</param>
        /// <param name="viewType">Тип представлений</param>
        /// <returns>Список представлений</returns>
        public static List<View> ViewTemplateInstances(this Document document, BuiltInCategory category, ViewType viewType)
        {
            ElementCategoryFilter catFilter = new ElementCategoryFilter(category);
            ElementClassFilter viewFilter = new ElementClassFilter(typeof(View));
            LogicalAndFilter findViews = new LogicalAndFilter(catFilter, viewFilter);

            FilteredElementCollector colector = new FilteredElementCollector(document);
            colector.WherePasses(findViews);
            IList<Autodesk.Revit.DB.Element> views = colector.ToElements();

            List<View> foundViews = new List<View>();
            foreach (Autodesk.Revit.DB.Element elem in views)
            {
                View view = (View)elem;
                // Only templates are returned.
                if (!view.IsTemplate)
                    continue;
                // ViewType.Undefined matches templates of any view type.
                if (viewType != ViewType.Undefined && view.ViewType != viewType)
                    continue;
                foundViews.Add(view);

            }
            return foundViews;
        }

        /// <summary>
        /// Получить DataStorage по имени и идентификатору схемы
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="schemaGuid">Идентификатор схемы</param>
        /// <param name="name">Необходимое имя DataStorage</param>
        /// <returns>Найденный объект Autodesk.Revit.DB.ExtensibleStorage.DataStorage или null, 
        /// если объект с указанным именем и идентификатором схемы не найден</returns>
        public static DataStorage DataStorageByName(this Document document, Guid schemaGuid, string name)
        {
            ExtensibleStorageFilter extensibleStorageFilter = new ExtensibleStorageFilter(schemaGuid);

            // Only DataStorage elements carrying an entity of this schema are considered. name
            // must not be null. The comparison is ordinal and case-sensitive, and the first match
            // is returned.
            return new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .WherePasses(extensibleStorageFilter)
                .Where(e => name.Equals(e.Name)).FirstOrDefault() as DataStorage;
        }

        /// <summary>
        /// Получить DataStorage по имени
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="name">Необходимое имя DataStorage</param>
        /// <returns>Найденный объект Autodesk.Revit.DB.ExtensibleStorage.DataStorage или null, 
        /// если объект с таким именем не обнаружен</returns>
        public static DataStorage DataStorageByName(this Document document, string name)
        {
            // Any DataStorage with that exact name qualifies, whatever schema it holds; the first
            // one found is returned.
            return new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .Where(e => name.Equals(e.Name)).FirstOrDefault() as DataStorage;
        }

        /// <summary>
        /// Получить элементы DataStorage по имени и идентификатору схемы
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="schemaGuid">Идентификатор схемы</param>
        /// <param name="name">Необходимое имя DataStorage</param>
        /// <returns>Список найденных объекта Autodesk.Revit.DB.ExtensibleStorage.DataStorage</returns>
        public static List<Autodesk.Revit.DB.Element> DataStorageElementsByName(this Document document, Guid schemaGuid, string name)
        {
            ExtensibleStorageFilter extensibleStorageFilter = new ExtensibleStorageFilter(schemaGuid);

            // All DataStorage elements with that schema and exact name are returned.
            return new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .WherePasses(extensibleStorageFilter)
                .Where(e => name.Equals(e.Name)).ToList();
        }
        /// <summary>
        /// Получить элементы DataStorage по имени
        /// </summary>
        /// <param name="document">Документ Revit</param>
        /// <param name="name">Необходимое имя DataStorage</param>
        /// <returns>Список найденных объекта Autodesk.Revit.DB.ExtensibleStorage.DataStorage</returns>
        public static List<Autodesk.Revit.DB.Element> DataStorageElementsByName(this Document document, string name)
        {
            return new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .Where(e => name.Equals(e.Name)).ToList();
        }


        /// <summary>
        /// Получить полный список элементов группы model group
        /// </summary>
        /// <param name="document">Документ, в котором находится группа</param>
        /// <param name="groupInstance">Объект группы</param>
        /// <param name="groupMembers">Список элементов группы</param>
        /// <returns>Результат выполнения. <br />
        /// false - группа не принадлежит к типу model group<br />
        /// true - данные о группе считаны</returns>
        public static bool GetMembers(
            this Document document, 
            Autodesk.Revit.DB.Group groupInstance, 
            ref List<Autodesk.Revit.DB.Element> groupMembers)
        {
            // groupMembers must be supplied by the caller. Found members are appended to whatever
            // it already holds.
            if (groupMembers == null)
            {
                return false;
            }

            ICollection<ElementId> memberIdCollection = groupInstance.GetMemberIds();
            foreach (ElementId elementId in memberIdCollection)
            {
                Autodesk.Revit.DB.Element groupPart = document.GetElement(elementId);
                if (groupPart != null)
                {
                    Autodesk.Revit.DB.Group group = groupPart as Autodesk.Revit.DB.Group;
                    if (group != null)
                    {
                        // Nested groups are flattened by recursion. A nested group element is not
                        // added itself; only its non-group members are.
                        document.GetMembers(group, ref groupMembers);
                    }
                    else
                    {
                        // Member ids that no longer resolve to an element are skipped without
                        // error.
                        groupMembers.Add(groupPart);
                    }
                }
            }

            // The result only tells whether the list is non-empty after the call. Items that were
            // already in the list before the call also make it true.
            return groupMembers.Count > 0;
        }

        /// <summary>
        /// Получить список всех координатных сеток в документе
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <returns>Список сеток в документе</returns>
        public static List<Grid> Grids(this Document doc)
        {
            // Grids are gathered from every document open in the application, not only from doc.
            List<Grid> grids = new List<Grid>();

            // перебор всех открытых в приложении документов и сбор сеток из них
            foreach (Document document in doc.Application.Documents)
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                collector.WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Grids));
                // Non-type elements of the grid category are cast to Grid. An element of that
                // category with another class would make the cast throw.
                grids.AddRange(collector.WhereElementIsNotElementType().ToElements().Cast<Grid>());
            }
            return grids;
        }

        /// <summary>
        /// Получить пример существующего типа линии размера по стилю
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <param name="dimensionStyle">Запрашиваемый стиль размера</param>
        /// <returns>Тип линейного размера или null в случае отсутствия доступных типов</returns>
        public static DimensionType DimensionType(this Document doc, DimensionStyleType dimensionStyle)
        {
            FilteredElementCollector colector = new FilteredElementCollector(doc);
            colector.OfClass(typeof(DimensionType));
            IList<Autodesk.Revit.DB.Element> dimensionTypes = colector.ToElements();
            return dimensionTypes.FirstOrDefault<Autodesk.Revit.DB.Element>(e =>
            {
                DimensionType dType = e as DimensionType;
                // A type is accepted only if the document would take its id as the default for the
                // type's group. The first such type of the requested style is returned.
                return dType.StyleType == dimensionStyle && doc.IsDefaultElementTypeIdValid(dType.GetElementTypeGroup(), dType.Id);
            }) as DimensionType;
        }

        /// <summary>
        /// Получить пример существующего типа линии размера по стилю и имени
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <param name="dimensionStyle">Запрашиваемый стиль размера</param>
        /// <param name="dimensionTypeName">Имя типа линейного размера</param>
        /// <returns>Тип линейного размера или null в случае отсутствия доступных типов</returns>
        public static DimensionType DimensionType(this Document doc, DimensionStyleType dimensionStyle, string dimensionTypeName)
        {
            FilteredElementCollector colector = new FilteredElementCollector(doc);
            colector.OfClass(typeof(DimensionType));
            IList<Autodesk.Revit.DB.Element> dimensionTypes = colector.ToElements();
            return dimensionTypes.FirstOrDefault<Autodesk.Revit.DB.Element>(e =>
            {
                DimensionType dType = e as DimensionType;
                if (dType.StyleType != dimensionStyle)
                    return false;
                // The name must match exactly, case included, within the requested style.
                return string.Equals(e.Name, dimensionTypeName);
            }) as DimensionType;
        }

        /// <summary>
        /// Типовая стрелка
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <returns>Тип для стрелки</returns>
        public static Autodesk.Revit.DB.ElementType ArrowType(this Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Autodesk.Revit.DB.ElementType));
            IList<Autodesk.Revit.DB.Element> elementTypes = collector.ToElements();
            return elementTypes.FirstOrDefault(
                t =>
                {
                    // Arrowhead types have no category and must carry both the arrowhead and the
                    // type-name parameters. The first such type is returned.
                    if (t.Category != null)
                        return false;
                    if (t.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD) == null ||
                    t.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM) == null)
                        return false;
                    return true;
                }) as ElementType;
        }

        /// <summary>
        /// Получить список типов стрелок в документе
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <returns>>Список искомых типов</returns>
        public static List<Autodesk.Revit.DB.ElementType> ArrowHeadTypes(this Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Autodesk.Revit.DB.ElementType));
            IList<Autodesk.Revit.DB.Element> elementTypes = collector.ToElements();
            List<Autodesk.Revit.DB.ElementType> results = new List<Autodesk.Revit.DB.ElementType>();
            foreach (ElementType elementType in elementTypes)
            {
                // A type qualifies only when all seven leader-arrow parameters exist. No category
                // check is made here.
                if (elementType.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD) != null &&
                    elementType.get_Parameter(BuiltInParameter.LEADER_ARROW_LINE_WEIGHT) != null &&
                    elementType.get_Parameter(BuiltInParameter.LEADER_ARROW_THICKNESS) != null &&
                     elementType.get_Parameter(BuiltInParameter.LEADER_ARROW_FILLED) != null &&
                     elementType.get_Parameter(BuiltInParameter.LEADER_ARROW_ANGLE) != null &&
                    elementType.get_Parameter(BuiltInParameter.LEADER_ARROW_LENGTH) != null &&
                     elementType.get_Parameter(BuiltInParameter.LEADER_ARROW_UNITS) != null)
                {
                    results.Add(elementType);
                }
            }
            return results;
        }

        /// <summary>
        /// Получить тип стрелки линий по её имени
        /// </summary>
        /// <param name="doc">Документ Revit из которого требуется получить требуемый тип</param>
        /// <param name="name">Имя требуемого типа</param>
        /// <returns>Найденный тип</returns>
        public static Autodesk.Revit.DB.ElementType ArrowType(this Document doc, string name)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Autodesk.Revit.DB.ElementType));
            IList<Autodesk.Revit.DB.Element> elementTypes = collector.ToElements();
            return elementTypes.FirstOrDefault(t =>
                {
                    if (t.Category != null)
                        return false;
                    if (t.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD) == null ||
                        t.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM) == null)
                        return false;
                    // The same arrowhead test as ArrowType(), with an exact case-sensitive name
                    // match.
                    return string.Equals(t.Name, name);
                }) as ElementType;
        }

        /// <summary>
        /// Получить список уровней модели
        /// </summary>
        /// <param name="doc">Документ Revit</param>
        /// <returns>Список уровней модели</returns>
        public static List<Autodesk.Revit.DB.Level> Levels(Document doc)
        {
            if (doc == null)
            {
                // This method is not an extension method; doc must be passed explicitly.
                throw new ArgumentException("doc is null");
            }

            List<Autodesk.Revit.DB.Level> lvList = new List<Autodesk.Revit.DB.Level>();
            FilteredElementCollector colector = new FilteredElementCollector(doc);
            ICollection<Autodesk.Revit.DB.Element> levels = colector.OfClass(typeof(Autodesk.Revit.DB.Level)).ToElements();
            if (levels != null)
            {
                foreach (var elem in levels)
                {
                    // Null entries and elements that are not Level are skipped.
                    if (elem != null)
                    {
                        Autodesk.Revit.DB.Level lv = elem as Autodesk.Revit.DB.Level;
                        if (lv != null)
                        {
                            lvList.Add(lv);
                        }
                    }
                }
            }
            return lvList;
        }


        /// <summary>
        /// Фильтр, определяемый выбранными категориями, видом и типами объектов
        /// </summary>
        public class Filter
        {
            /// <summary>
            /// Список категорий требуемых для выбора объектов
            /// </summary>
            public List<BuiltInCategory> Categories { get; set; }

            /// <summary>
            /// Идентификатор вида, для которого происходит отбор
            /// </summary>
            public ElementId ViewId { get; set; }
           
            /// <summary>
            /// Идентификатор владельца объекта
            /// </summary>
            public ElementId OwnerViewId { get; set; }

            /// <summary>
            /// Разрешить добавление элементов прямой формы
            /// </summary>
            public bool AllowDirectShapes { get; set; } = true;

            /// <summary>
            /// Список типов требуемых для выбора объектов
            /// </summary>
            public List<Type> Types { get; set; }

            /// <summary>
            /// Список идентификаторов рабочих зон, определяющий выбор элементов в указанных рабочих зонах
            /// </summary>
            public List<WorksetId> WorksetIds { get; set; }

            /// <summary>
            /// Пространственная точка, содержащаяся внутри выбираемых объектов
            /// </summary>
            public XYZ Point { get; set; }

            /// <summary>
            /// Создать коллектор элементов на основе определённого выбранными категориями и видом фильтра
            /// </summary>
            /// <param name="doc">Документ Revit с которым идёт работа</param>
            /// <returns>Сформированный фильтр</returns>
            public FilteredElementCollector CreateFilteredElementCollector(Document doc)
            {
                // A null or InvalidElementId ViewId searches the whole document. Otherwise only
                // elements visible in that view are searched.
                FilteredElementCollector filteredElements = (ViewId != null && ViewId != ElementId.InvalidElementId) ? 
                    new FilteredElementCollector(doc, ViewId) : new FilteredElementCollector(doc);

                // отбор по принадлежности определённому владельцу вида
                if (OwnerViewId != null && OwnerViewId != ElementId.InvalidElementId)
                {
                    filteredElements.WherePasses(new ElementOwnerViewFilter(OwnerViewId));
                }

                // отбор по категориям
                if (Categories != null && Categories.Count > 0)
                {
                    List<ElementFilter> elementFilters = new List<ElementFilter>();
                    foreach (BuiltInCategory category in Categories)
                    {
                        elementFilters.Add(new ElementCategoryFilter(category));
                    }
                    // Categories inside the list are OR-combined. Each WherePasses call ANDs with
                    // the filters already on the collector.
                    filteredElements.WherePasses(new LogicalOrFilter(elementFilters));
                }

                if (!AllowDirectShapes)
                {
                    // The second argument inverts the class filter, so DirectShape elements are
                    // removed rather than kept.
                    filteredElements.WherePasses(new ElementClassFilter(typeof(DirectShape), true));
                }

                // отбор по типам
                if (Types != null && Types.Count > 0)
                {
                    List<ElementFilter> elementFilters = new List<ElementFilter>();
                    foreach (Type type in Types)
                    {
                        elementFilters.Add(new ElementClassFilter(type));
                    }
                    // Types are OR-combined among themselves but ANDed with the category group.
                    // When both lists are set, an element must match one category and also one
                    // type.
                    filteredElements.WherePasses(new LogicalOrFilter(elementFilters));
                }

                // отбор по определённой рабочей зоне
                if (WorksetIds != null && WorksetIds.Count > 0)
                {
                    List<ElementFilter> elementFilters = new List<ElementFilter>();
                    foreach (WorksetId worksetId in WorksetIds)
                    {
                        elementFilters.Add(new ElementWorksetFilter(worksetId));
                    }
                    filteredElements.WherePasses(new LogicalOrFilter(elementFilters));
                }

                // отбор по пространственной точке
                if (Point != null)
                {
                    // The test is against the element's bounding box, not its exact geometry. An
                    // element whose box contains the point is returned even if its solid does not.
                    filteredElements.WherePasses(new BoundingBoxContainsPointFilter(Point));
                }

                return filteredElements;
            }
        }
    }
}
