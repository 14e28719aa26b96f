// The libraries' example: the Revit library run on the Revit stand-in (stubs/RevitAPI), it does an add-in's part,
// no more; then the WPF library's parts that run without WPF (an input field's view model and the messenger).
using System;
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Common;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitAPI.Geometry;
using Welvidor.WPFAPI.Message;
using Welvidor.WPFAPI.ViewModels;

namespace Example
{
    internal static class Program
    {
        private static void Main()
        {
            var doc = new Document("Example");
            // AddElement's result has the element's own type, so fanCoil is used below for its Id,
            // Name and Category.
            var fanCoil = doc.AddElement(new FamilyInstance { Name = "Fan coil", Category = Category.GetCategory(doc, BuiltInCategory.OST_MechanicalEquipment) });

            // The id is reduced to a plain long here and rebuilt with ElemId.Create on the next
            // line; the printed name shows whether GetElement reaches the same fan coil through
            // the rebuilt id.
            long idValue = ElemId.GetValue(fanCoil.Id);
            Console.WriteLine($"ElemId: '{fanCoil.Name}' has id {idValue}; found again: {doc.GetElement(ElemId.Create(idValue)).Name}");
            Console.WriteLine($"ElemId: category value {ElemId.GetCategoryValue(fanCoil.Category.Id)}, valid: {ElemId.IsValid(fanCoil.Id)}");

            var grid = new UVGrid(new UV(0, 0), new UV(1, 0), new UV(0, 1), 2.5, 4);
            var cell = grid.GetCell(new UV(6, -1));
            Console.WriteLine($"UVGrid: point (6, -1) lies in cell {cell}, whose centre is {grid.GetCellCenter(cell)}");

            // Sizes are given in millimetres but held in Revit's internal length unit, feet: 400
            // mm is about 1.3123 ft and 250 mm about 0.8202 ft.
            var duct = new DimensionData(UnitUtils.ConvertToInternalUnits(400, UnitTypeId.Millimeters), UnitUtils.ConvertToInternalUnits(250, UnitTypeId.Millimeters));
            // Read as feet and converted to meters, the two sizes come to 0.4 and 0.25.
            var inMeters = duct.Converted(UnitTypeId.Feet, UnitTypeId.Meters);
            Console.WriteLine($"DimensionData: {duct.WidthMM}x{duct.HeightMM} mm = {inMeters} m, area {inMeters.Area():0.####} m², perimeter {inMeters.Perimeter:0.##} m");
            // The offset comes back in internal units and is turned into millimetres, rounded to a
            // whole number, only for printing.
            Console.WriteLine($"DimensionData: left-justified offset {UnitUtils.ConvertFromInternalUnits(DimensionUtils.CalculateOffsetByJustification(duct, HorizontalJustification.Left), UnitTypeId.Millimeters):0} mm");

            var flow = InputFieldVM<double>.CreateForDouble("not a number", 0, 10);
            // Each text is set as ValueString and then validated on its own, and Value is printed
            // afterwards, so each line shows what the view model holds after that text.
            foreach (var text in new[] { "2.5", "12", "abc" })
            {
                flow.ValueString = text;
                var valid = flow.ValidateValue(out var error);
                // The error is shown in brackets only when ValidateValue gave a non-empty text.
                Console.WriteLine($"InputFieldVM: typed '{text}', value {flow.Value}, valid: {valid}{(string.IsNullOrEmpty(error) ? "" : $" ({error})")}");
            }

            // A bare object serves as the registration key; the same instance is passed to
            // UnRegister below to tie the two calls together.
            var listener = new object();
            Messenger.Default.Register<GenericMessage<string>>(listener, m => Console.WriteLine($"Messenger: the registered action received '{m.Content}'"));
            Messenger.Default.Send(new GenericMessage<string>(listener, "duct sized"));
            Messenger.Default.UnRegister(listener);
        }
    }
}
