using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace Welvidor.RevitAPI.Electrical
{
    /// <summary>
    /// Extensions for <see cref="MEPModel" />.
    /// </summary>
    public static class MEPModelExtension
    {
        /// <summary>
        /// All electrical systems (circuits) of the MEP model.
        /// </summary>
        public static IEnumerable<ElectricalSystem> GetAllElectricalSystems(this MEPModel mepModel)
        {
            // The set from GetElectricalSystems is returned unchanged, typed only as a sequence.
            return mepModel.GetElectricalSystems();
        }
    }
}
