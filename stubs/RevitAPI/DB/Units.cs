// Stand-in for Revit's API (Autodesk.Revit.DB): type ids and unit conversion with real factors.
// Revit's internal length unit is the foot. Revit can't be had here.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this(string.Empty) { }
        public ForgeTypeId(string typeId) { TypeId = typeId ?? string.Empty; }

        public string TypeId { get; }

        public bool Empty() => TypeId.Length == 0;

        public bool Equals(ForgeTypeId other) => other is not null && other.TypeId == TypeId;
        public override bool Equals(object obj) => obj is ForgeTypeId id && Equals(id);
        public override int GetHashCode() => TypeId.GetHashCode();
        public override string ToString() => TypeId;

        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static partial class UnitTypeId
    {
        public static ForgeTypeId Feet => new ForgeTypeId("autodesk.unit.unit:feet-1.0.1");
        public static ForgeTypeId Meters => new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
        public static ForgeTypeId Millimeters => new ForgeTypeId("autodesk.unit.unit:millimeters-1.0.1");
    }

    public static partial class UnitUtils
    {
        /// <summary>How many of each unit make one internal unit.</summary>
        private static readonly Dictionary<string, double> perInternalUnit = new Dictionary<string, double>
        {
            [UnitTypeId.Feet.TypeId] = 1,
            [UnitTypeId.Meters.TypeId] = 0.3048,
            [UnitTypeId.Millimeters.TypeId] = 304.8,
        };

        /// <summary>
        /// Only feet, meters and millimeters convert in this stub, and any other unit throws
        /// ArgumentException, unlike Revit, which converts every unit it defines.
        /// </summary>
        private static double Factor(ForgeTypeId unit) =>
            unit != null && perInternalUnit.TryGetValue(unit.TypeId, out var f) ? f : throw new ArgumentException($"'{unit}' is not a unit the stand-in knows.");

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / Factor(unitTypeId);
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * Factor(unitTypeId);
        public static double Convert(double value, ForgeTypeId currentUnitTypeId, ForgeTypeId desiredUnitTypeId) =>
            ConvertFromInternalUnits(ConvertToInternalUnits(value, currentUnitTypeId), desiredUnitTypeId);
    }
}
