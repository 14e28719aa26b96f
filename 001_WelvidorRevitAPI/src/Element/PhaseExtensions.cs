using System.Collections.Generic;

namespace Welvidor.RevitAPI.Element;

/// <summary>
/// Extension methods for <see cref="Autodesk.Revit.DB.Phase" />.
/// </summary>
public static class PhaseExtensions
{
    /// <summary>
    /// Fetch spaces that pass phase's test.
    /// </summary>
    /// <param name="phase">Source phase.</param>
    /// <param name="spaces">List of <see cref="Autodesk.Revit.DB.Mechanical.Space" /></param>
    public static List<Autodesk.Revit.DB.Mechanical.Space> FindSpaces(this Autodesk.Revit.DB.Phase phase, IEnumerable<Autodesk.Revit.DB.Mechanical.Space> spaces)
    {
        if (spaces is null)
        {
            return [];
        }

        // An unusable phase id returns an empty list, so no space is matched against it.
        if (ElemId.IsNullOrInvalid(phase.Id))
        {
            return [];
        }

        List<Autodesk.Revit.DB.Mechanical.Space> ret = [];

        foreach (Autodesk.Revit.DB.Mechanical.Space x in spaces)
        {
            Autodesk.Revit.DB.ElementId eid = x.CreatedPhaseId;
            if (ElemId.IsNullOrInvalid(eid))
            {
                // When the created phase is unset, ROOM_PHASE is read instead; a missing parameter
                // leaves eid null, so the space is skipped.
                eid = x.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.ROOM_PHASE)?.AsElementId();
            }

            if (!ElemId.IsNullOrInvalid(eid) && eid == phase.Id)
            {
                ret.Add(x);
            }
        }

        return ret;
    }
}
