/*
 * Tests the input field view model from typed text to value: parsing, range checks, cloning,
 * restoring the default and formatting. Also tests when the modeless window view model counts as
 * in use, and how the priority comparer sorts items either way.
 */
using System;
using System.Linq;
using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.ViewModels;
using Xunit;

namespace Welvidor.WPFAPI.Tests;

public class ViewModelTests
{
    // Typed input, parsed from the text the user types
    [Theory]
    [InlineData("1,5", 1.5)]
    [InlineData("2.25", 2.25)]
    public void InputField_ParsesTypedText(string text, double expected)
    {
        // The argument is the error text shown when the typed text does not parse.
        var field = new InputFieldVM<double>("not a number");
        field.ValueString = text;
        // Both "1,5" and "2.25" must parse, so a comma and a point are both taken as the decimal
        // separator.
        Assert.Equal(expected, field.Value);
        Assert.True(field.IsValueValid);
    }

    [Fact]
    public void InputField_UnparsableText_KeepsValueAndReportsFormatError_UnlessDisabled()
    {
        // The second argument is the starting value; the later default test shows it also becomes
        // the default.
        var field = new InputFieldVM<int>("not a number", 4);
        field.ValueString = "abc";

        Assert.Equal(4, field.Value);
        Assert.False(field.IsValueValid);
        // Indexing by property name returns the format error text; once the field is disabled it
        // returns an empty string.
        Assert.Equal("not a number", field["ValueString"]);
        field.IsEnabled = false;
        Assert.Equal(string.Empty, field["ValueString"]);
    }

    [Theory]
    [InlineData("5", true)]
    [InlineData("10", true)]
    [InlineData("10.5", false)]
    [InlineData("-1", false)]
    public void InputField_ForDouble_ChecksTheRange(string text, bool valid)
    {
        // The range 0 to 10 includes its ends: 5 and 10 pass, while 10.5 and -1 fail with a
        // non-empty error.
        var field = InputFieldVM<double>.CreateForDouble("not a number", 0, 10);
        field.ValueString = text;
        Assert.Equal(valid, field.ValidateValue(out var error));
        Assert.Equal(valid, string.IsNullOrEmpty(error));
    }

    [Fact]
    public void InputField_Clone_KeepsTheRangeAndSettings()
    {
        var field = InputFieldVM<double>.CreateForDouble(null, 0, 10);
        field.DefaultValue = 5;
        field.IsEnabled = false;
        // The text "11" is outside 0 to 10, so the clone failing validation shows that the range
        // was copied.
        field.ValueString = "11";

        var clone = (InputFieldVM<double>)field.Clone();

        Assert.Equal(11, clone.Value);
        Assert.False(clone.ValidateValue(out _));
        Assert.Equal(5, clone.DefaultValue);
        Assert.False(clone.IsEnabled);
    }

    [Fact]
    public void InputField_CommittingAnEmptyText_RestoresTheDefault()
    {
        var field = new InputFieldVM<int>("not a number", 7);
        field.ValueString = "3";
        field.ValueString = "";
        // Plain text that is empty leaves the last parsed value, 3, in place.
        Assert.Equal(3, field.Value);

        // Only committing empty text resets the value to the default of 7 and rewrites the text to
        // match.
        field.CommitValueString = "";

        Assert.Equal(7, field.Value);
        Assert.Equal("7", field.ValueString);
    }

    [Fact]
    public void InputField_FormatsTheValue_AndTellsOfChanges()
    {
        var field = new InputFieldVM<double>("not a number") { StringRepresentationFormat = "F2" };
        var changes = 0;
        field.ValueChanged += (_, _) => changes++;

        field.Value = 1.5;
        field.SetValueInternal(2.5);

        // The expected text uses the current culture's "F2" format, so the test does not depend on
        // the decimal separator.
        Assert.Equal(2.5.ToString("F2"), field.ValueString);
        Assert.Equal(1.5, field.PreviousValue);
        // SetValueInternal updates the value and the text without raising ValueChanged, so only
        // the setter call is counted.
        Assert.Equal(1, changes);
    }

    // The modeless window's view model is in use only while its loaded window is shown
    [Fact]
    public void ModelessWindow_InUseOnlyWhenShownAfterLoad()
    {
        // A visibility change before the load event does not mark the view model as in use.
        var vm = new ModelessWindowVM { Interrupted = true };
        vm.OnWindowVisibilityChanged(true);
        Assert.False(vm.InUse);

        vm.OnWindowLoaded();
        vm.OnWindowVisibilityChanged(true);
        Assert.True(vm.InUse);
        // Being shown after loading also clears the earlier Interrupted flag.
        Assert.False(vm.Interrupted);

        vm.OnWindowVisibilityChanged(false);
        Assert.False(vm.InUse);
    }

    // Items in priority order
    [Theory]
    [InlineData(true, new[] { 1, 2, 3 })]
    [InlineData(false, new[] { 3, 2, 1 })]
    public void PriorityComparer_OrdersByPriority(bool ascending, int[] expected)
    {
        var items = new[] { 2, 3, 1 }.Select(p => new SimpleItemVM { Priority = p }).ToList();
        // Priorities 2, 3 and 1 sort to 1, 2, 3 when ascending is true and to 3, 2, 1 when it is
        // false.
        items.Sort(new PriorityComparer(ascending));
        Assert.Equal(expected, items.Select(i => i.Priority));
    }
}
