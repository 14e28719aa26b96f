// Stand-in for Revit's API (Autodesk.Revit.DB): tags of elements, with a leader per tagged reference.
// Host side: new IndependentTag(references) then Document.AddElement. Revit can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class IndependentTag : Element
    {
        private class Leader { public XYZ Elbow; public XYZ End; }

        private readonly List<(Reference Reference, Leader Leader)> tagged;

        /// <summary>Host side: a tag of these references (local, or into a link through Reference.CreateLinkReference).</summary>
        public IndependentTag(params Reference[] references) { tagged = references.Select(r => (r, new Leader())).ToList(); }

        private Leader LeaderOf(Reference reference) =>
            tagged.Where(t => t.Reference.ElementId == reference.ElementId && t.Reference.LinkedElementId == reference.LinkedElementId)
                .Select(t => t.Leader).FirstOrDefault() ?? throw new ArgumentException("The reference is not tagged by this tag.");

        public bool HasLeaderElbow(Reference referenceTagged) => LeaderOf(referenceTagged).Elbow != null;

        public XYZ GetLeaderElbow(Reference referenceTagged) =>
            LeaderOf(referenceTagged).Elbow ?? throw new InvalidOperationException("The leader has no elbow.");

        public void SetLeaderElbow(Reference referenceTagged, XYZ elbowPosition) => LeaderOf(referenceTagged).Elbow = elbowPosition;

        public XYZ GetLeaderEnd(Reference referenceTagged) =>
            LeaderOf(referenceTagged).End ?? throw new InvalidOperationException("The leader end is attached to the element, not free.");

        /// <summary>
        /// This stub sets the end on any tagged leader; Revit throws unless the tag's
        /// LeaderEndCondition is Free.
        /// </summary>
        public void SetLeaderEnd(Reference referenceTagged, XYZ pntEnd) => LeaderOf(referenceTagged).End = pntEnd;

        public ICollection<ElementId> GetTaggedLocalElementIds() =>
            tagged.Where(t => !t.Reference.IsReadOnly).Select(t => t.Reference.ElementId).ToList();

        public ICollection<LinkElementId> GetTaggedElementIds() =>
            tagged.Select(t => t.Reference.IsReadOnly ? new LinkElementId(t.Reference.ElementId, t.Reference.LinkedElementId) : new LinkElementId(t.Reference.ElementId)).ToList();
    }

}
