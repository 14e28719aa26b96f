using System.Collections.Generic;
using System;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;

namespace Welvidor.RevitAPI.Element
{
    public static class LevelExtension
    {
        public static bool IsBuildingStory(this Level level)
        {
            if (level == null) throw new ArgumentException("level is null");

            var isBuildingStory = 0; // значит не является строящимся уровнем
            var parameter = level.get_Parameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY);
            if (parameter != null)
                isBuildingStory = parameter.AsInteger();

            return isBuildingStory != 0;
        }

        public static Level GetStoreyLevel(this Level level, IEnumerable<Level> allLevels)
        {
            if (level == null) return null;
            
            if (level.IsBuildingStory()) return level;

            Level aboveLevel = null, bellowLevel = null;

            foreach (var lev in allLevels)
            {
                if (lev.IsBuildingStory())
                {
                    if (lev.ProjectElevation > level.ProjectElevation)
                    {
                        if (bellowLevel == null || !(bellowLevel.ProjectElevation < lev.ProjectElevation))
                            bellowLevel = lev;
                    }
                    else
                    {
                        if (aboveLevel == null || !(aboveLevel.ProjectElevation > lev.ProjectElevation))
                            aboveLevel = lev;
                    }
                }
            }

            if (aboveLevel != null) return aboveLevel;
            
            if (bellowLevel != null) return bellowLevel;

            return null;
        }
    }
}
