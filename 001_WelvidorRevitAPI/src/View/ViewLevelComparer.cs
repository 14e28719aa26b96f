using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.View
{
    /// <summary>
    /// ViewCmparer class specific to Levels used for
    /// sorting views according to floor levels.
    /// </summary>
    public class ViewLevelComparer : IComparer<Autodesk.Revit.DB.View>
    {
        private HashSet<ElementId> targetLevelIds;
        /// <summary>
        /// The set is held by reference, not copied; a null set makes Compare throw.
        /// </summary>
        public ViewLevelComparer(HashSet<ElementId> levelIds)
        {
            targetLevelIds = levelIds;
        }
        /// <summary>
        /// Comparison function for comparing view objects in a list
        /// </summary>
        /// <param name="first">first view - item</param>
        /// <param name="second">2nd view- item</param>
        /// <returns>
        /// </returns>
        public int Compare(Autodesk.Revit.DB.View first, Autodesk.Revit.DB.View second)
        {
            ElementId firstId = ElementId.InvalidElementId;
            if (first.GenLevel != null)
            {
                firstId = first.GenLevel.Id;
            }

            ElementId secondId = ElementId.InvalidElementId;
            if (second.GenLevel != null)
            {
                secondId = second.GenLevel.Id;
            }

            // Two level-less views compare equal; a level-less view against a leveled one falls
            // through to the checks below.
            if (firstId == ElementId.InvalidElementId && secondId == ElementId.InvalidElementId)
            {
                return 0;
            }

            // If "targetLevelId" is specified, then give it the highest priority.
            if (targetLevelIds.Contains(firstId) && targetLevelIds.Contains(secondId))
            {
                return 0;
            }
            // Target-level views sort before all others, level-less ones included.
            if (targetLevelIds.Contains(firstId))
            {
                return -1;
            }
            if (targetLevelIds.Contains(secondId))
            {
                return 1;
            }

            // Other pairs are ordered by level element id, not by elevation.
            return firstId.Compare(secondId);
        }
    }
}
