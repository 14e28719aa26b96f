/*
 * Tests three utilities: a collection whose bulk add raises a single change notification, a check
 * that finds loaded assemblies by file name, and a command that runs an action only when its
 * predicate allows.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Welvidor.WPFAPI.Data;
using Welvidor.WPFAPI.Utils;
using Xunit;

namespace Welvidor.WPFAPI.Tests;

public class UtilsTests
{
    // The range collection tells of a whole range once
    [Fact]
    public void AddRange_AddsAllItems_WithOneResetNotification()
    {
        // The collection starts with one item so the result shows that AddRange appends to
        // existing contents rather than replacing them.
        var items = new RangeObservableCollection<int>([1]);
        var actions = new List<NotifyCollectionChangedAction>();
        items.CollectionChanged += (_, e) => actions.Add(e.Action);

        items.AddRange([2, 3]);
        items.Add(4);

        Assert.Equal([1, 2, 3, 4], items);
        // Adding two items through AddRange raises one Reset, while a plain Add still raises its
        // own Add event.
        Assert.Equal([NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Add], actions);
        Assert.Throws<ArgumentNullException>(() => items.AddRange(null));
    }

    // A loaded assembly is found by its file name
    [Theory]
    [InlineData("Welvidor.WPFAPI", true)]
    [InlineData("Welvidor.WPFAPI.dll", true)]
    [InlineData("NotLoaded.dll", false)]
    public void IsModuleLoaded_FindsALoadedAssemblyByName(string file, bool loaded)
    {
        // The bare name and the name ending in ".dll" both match the same loaded assembly.
        Assert.Equal(loaded, AssemblyUtils.IsModuleLoaded(file));
    }

    // The relay command
    [Fact]
    public void RelayCommand_RunsTheAction_WhenItsConditionHolds()
    {
        object received = null;
        var command = new RelayCommand(p => received = p, p => p is string);

        Assert.True(command.CanExecute("go"));
        Assert.False(command.CanExecute(1));
        command.Execute("go");

        Assert.Equal("go", received);
        // With no predicate given, CanExecute returns true even for a null parameter.
        Assert.True(new RelayCommand(_ => { }).CanExecute(null));
        Assert.Throws<ArgumentNullException>(() => new RelayCommand(null));
    }
}
