// Stand-in for Revit's API (Autodesk.Revit.DB): specs, unit symbols, format options and the units of a document.
// A spec or unit is looked up by its type id string. Revit can't be had here.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static partial class SpecTypeId
    {
        public static ForgeTypeId Length => new ForgeTypeId("autodesk.spec.aec:length-2.0.0");
    }

    public static partial class SymbolTypeId
    {
        public static ForgeTypeId Mm => new ForgeTypeId("autodesk.unit.symbol:mm-1.0.1");
        public static ForgeTypeId Meter => new ForgeTypeId("autodesk.unit.symbol:m-1.0.1");
    }

    public static partial class UnitUtils
    {
        /// <summary>The measurable specs, each with the format a new document gives it.</summary>
        private static readonly Dictionary<string, FormatOptions> defaultFormats = new Dictionary<string, FormatOptions>
        {
            [SpecTypeId.Length.TypeId] = new FormatOptions(UnitTypeId.Millimeters, SymbolTypeId.Mm),
        };

        public static bool IsMeasurableSpec(ForgeTypeId specTypeId) => defaultFormats.ContainsKey(specTypeId.TypeId);

        internal static FormatOptions GetDefaultFormat(ForgeTypeId specTypeId) =>
            IsMeasurableSpec(specTypeId) ? defaultFormats[specTypeId.TypeId] : throw new ArgumentException($"'{specTypeId}' is not a measurable spec.");
    }

    public partial class FormatOptions
    {
        private readonly ForgeTypeId unitTypeId;
        private ForgeTypeId symbolTypeId;

        public FormatOptions(ForgeTypeId unitTypeId, ForgeTypeId symbolTypeId) { this.unitTypeId = unitTypeId; this.symbolTypeId = symbolTypeId; }
        public FormatOptions(FormatOptions other) : this(other.unitTypeId, other.symbolTypeId) { }

        public ForgeTypeId GetUnitTypeId() => unitTypeId;
        public ForgeTypeId GetSymbolTypeId() => symbolTypeId;
        public void SetSymbolTypeId(ForgeTypeId newSymbolTypeId) => symbolTypeId = newSymbolTypeId;
    }

    /// <summary>The format of each measurable spec; a document starts with the defaults.</summary>
    public partial class Units
    {
        private readonly Dictionary<string, FormatOptions> formats = new Dictionary<string, FormatOptions>();

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) =>
            new FormatOptions(formats.TryGetValue(specTypeId.TypeId, out var f) ? f : UnitUtils.GetDefaultFormat(specTypeId));

        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions options)
        {
            UnitUtils.GetDefaultFormat(specTypeId);
            formats[specTypeId.TypeId] = new FormatOptions(options);
        }
    }

    public partial class Document
    {
        private Units projectUnits;

        public Units GetUnits() => projectUnits ??= new Units();
    }

    /// <summary>A column of a family's size table, holding the spec of its values.</summary>
    public partial class FamilySizeTableColumn
    {
        /// <summary>Host side: a column of that spec.</summary>
        public FamilySizeTableColumn(ForgeTypeId specTypeId) { this.specTypeId = specTypeId; }

        private readonly ForgeTypeId specTypeId;

        public ForgeTypeId GetSpecTypeId() => specTypeId;
    }
}
