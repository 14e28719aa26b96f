/*
 * Finds or creates subcategories of a built-in category and turns them into graphics styles
 * carrying a colour, line weight and line pattern. Every CreateGraphicsStyle overload goes through
 * the find-or-create subcategory step, so repeated calls with the same name reuse one subcategory
 * instead of adding another. Line patterns are likewise looked up by name before being created,
 * and the Solid pattern comes from Revit's built-in solid pattern id. Because these calls add or
 * change document elements, callers need an open transaction on the document.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.Geometry
{
    using Document = Autodesk.Revit.DB.Document;

    /// <summary>
    /// LINE STYLES
    /// </summary>
    public static class LineStyleUtils
    {
        /// <summary>
        /// Returns the existing subcategory when one with this exact name exists; otherwise it
        /// creates the subcategory under the parent category, so later calls get that same
        /// subcategory back.
        /// </summary>
        public static Category CreateSubCategory(Document document, BuiltInCategory category, string subCategoryName)
        {
            Category subCategory = LineStyleUtils.FindSubCategory(document, category, subCategoryName);
            if (subCategory == null)
            {
                Category cat = document.Settings.Categories.get_Item(category);
                subCategory = document.Settings.Categories.NewSubcategory(cat, subCategoryName);
            }
            return subCategory;
        }


        public static Category FindSubCategory(Document document, BuiltInCategory category, string subCategoryName)
        {
            Category cat = document.Settings.Categories.get_Item(category);
            // The null-conditional gives null when the document has no such category; name
            // matching is exact and case-sensitive, so "Red" and "red" are different
            // subcategories.
            return cat?.SubCategories.Cast<Category>().Where(sc => string.Equals(sc?.Name, subCategoryName)).FirstOrDefault();
        }

        public static GraphicsStyle CreateGraphicsStyle(Document document, BuiltInCategory category, string subCategoryName, Color color, GraphicsStyleType type)
        {
            var subCategory = LineStyleUtils.CreateSubCategory(document, category, subCategoryName);
            if (subCategory == null)
            {
                return null;
            }

            // Colour is written on every call, so an existing subcategory of the same name is
            // recoloured, not only a newly created one.
            subCategory.LineColor = color;
            return subCategory.GetGraphicsStyle(type);
        }

        public static GraphicsStyle CreateGraphicsStyle(Document document, BuiltInCategory category, LineStyle ls, bool overrideStyle = false)
        {
            Category subCategory = LineStyleUtils.FindSubCategory(document, category, ls.Name);
            // Style properties are written only when the subcategory is new or overrideStyle is
            // true; otherwise an existing subcategory found by name keeps whatever colour, weight
            // and pattern it already has.
            bool recreateLineStyle = overrideStyle;
            if (subCategory == null)
            {
                recreateLineStyle = true;
                subCategory = LineStyleUtils.CreateSubCategory(document, category, ls.Name);
            }

            if (recreateLineStyle)
            {
                subCategory.LineColor = ls.Color;
                subCategory.SetLineWeight(ls.Weight, ls.Type);
                LinePatternElement linePattern = null;
                // An empty PatternName selects the enum-based pattern, built or reused through
                // CreateLinePattern; a non-empty one looks up an existing pattern element by that
                // name instead.
                if (string.IsNullOrEmpty(ls.PatternName))
                {
                    linePattern = LineStyleUtils.CreateLinePattern(document, ls.Pattern);
                }
                else
                {
                    linePattern = LinePatternElement.GetLinePatternElementByName(document, ls.PatternName);
                }
                
                // A name that matches no pattern element yields null, and the subcategory then
                // keeps its current pattern rather than failing.
                if (linePattern != null)
                {
                    subCategory.SetLinePatternId(linePattern.Id, ls.Type);
                }
            }
            // The graphics style is requested for ls.Type, the same type the weight and pattern
            // were set for.
            return subCategory.GetGraphicsStyle(ls.Type);
        }

        public static GraphicsStyle CreateGraphicsStyle(Document document, BuiltInCategory category, string subCategoryName, Color color, ElementId linePatternId, GraphicsStyleType type)
        {
            Category subCategory = null;
            // Delegates to the overload below and discards the subcategory it reports.
            return CreateGraphicsStyle(document, category, subCategoryName, color, linePatternId, type, out subCategory);
        }

        public static GraphicsStyle CreateGraphicsStyle(Document document, BuiltInCategory category, string subCategoryName, Color color, ElementId linePatternId, GraphicsStyleType type, out Category subCategory)
        {
            // Unlike the LineStyle overload, colour and pattern are applied every time,
            // overwriting an existing subcategory's settings.
            subCategory = LineStyleUtils.CreateSubCategory(document, category, subCategoryName);
            if (subCategory == null)
            {
                return null;
            }

            subCategory.LineColor = color;
            subCategory.SetLinePatternId(linePatternId, type);

            return subCategory.GetGraphicsStyle(type);
        }


        public static LinePatternElement CreateLinePattern(Document document, string name, List<LinePatternSegment> lineSegments)
        {
            // When a pattern element with this name already exists it is returned as is and
            // lineSegments is ignored, so changed segments never reach a pattern created earlier.
            LinePatternElement linePattern = LinePatternElement.GetLinePatternElementByName(document, name);
            if (linePattern == null)
            {
                LinePattern pattern = new LinePattern(name);
                pattern.SetSegments(lineSegments);
                linePattern = LinePatternElement.Create(document, pattern);
            }

            return linePattern;
        }

        public static LinePatternElement CreateLinePattern(Document document, CommonLinePatterns pattern)
        {
            // Dash and DashDot become named custom patterns built from fixed segment lists; Solid
            // maps to Revit's built-in solid pattern, and any other value throws.
            switch (pattern)
            {
                case CommonLinePatterns.Dash:
                case CommonLinePatterns.DashDot:
                    {
                        List<LinePatternSegment> lineSegments = LinePatternSegments(pattern);
                        return CreateLinePattern(document, LinePatternName(pattern), lineSegments);
                    }
                case CommonLinePatterns.Solid:
                    {
                        var patternId = LinePatternElement.GetSolidPatternId();
                        return document.GetElement(patternId) as LinePatternElement;
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(pattern), pattern, null);
            }
        }

        /// <summary>
        /// https://knowledge.autodesk.com/support/revit-products/learn-explore/caas/CloudHelp/cloudhelp/2016/ENU/Revit-API/Revit_API_Developers_Guide/Parameters_and_Values/Understanding_Parameters/Revit_API_Understanding_Parameters_Working_with_Pattern_Elements_Example_506-0E91481F8A043A03E2E.html
        /// </summary>
        private static string LinePatternName(CommonLinePatterns pattern)
        {
            switch (pattern)
            {
                case CommonLinePatterns.Dash:
                    return "Dash";
                case CommonLinePatterns.DashDot:
                    return "Dash dot";
                case CommonLinePatterns.Solid:
                    return "Solid";
                default:
                    throw new ArgumentOutOfRangeException(nameof(pattern), pattern, null);
            }
        }

        /// <summary>
        /// https://knowledge.autodesk.com/support/revit-products/learn-explore/caas/CloudHelp/cloudhelp/2016/ENU/Revit-API/Revit_API_Developers_Guide/Parameters_and_Values/Understanding_Parameters/Revit_API_Understanding_Parameters_Working_with_LinePattern_Segments_Segment_Types_and_Corresponding_Segment_Length_Pro_1DB112296E11F919E4.html
        /// </summary>
        private static List<LinePatternSegment> LinePatternSegments(CommonLinePatterns pattern)
        {
            // Segments repeat along the line in list order; DashDot is dash, space, zero-length
            // dot, space.
            List<LinePatternSegment> lineSegments = new List<LinePatternSegment>();
            switch (pattern)
            {
                case CommonLinePatterns.Dash:
                    lineSegments.Add(new LinePatternSegment(LinePatternSegmentType.Dash, 0.010416));

                    lineSegments.Add(new LinePatternSegment(LinePatternSegmentType.Space, 0.010416));
                    break;
                case CommonLinePatterns.DashDot:
                    lineSegments.Add(new LinePatternSegment(LinePatternSegmentType.Dash, 0.02083));

                    lineSegments.Add(new LinePatternSegment(LinePatternSegmentType.Space, 0.015625));

                    lineSegments.Add(new LinePatternSegment(LinePatternSegmentType.Dot, 0));

                    lineSegments.Add(new LinePatternSegment(LinePatternSegmentType.Space, 0.015625));
                    break;
                case CommonLinePatterns.Solid:
                    // Solid throws here because it is served by the built-in pattern and never
                    // needs custom segments.
                    throw new InvalidOperationException("Solid is built in line pattern, no custom segments provided.");
                default:
                    throw new ArgumentOutOfRangeException(nameof(pattern), pattern, null);
            }

            return lineSegments;
        }

    }
}
