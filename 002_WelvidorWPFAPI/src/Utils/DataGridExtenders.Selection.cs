/*
 * Provides two Selector behaviours as attached properties. A DataGrid with a SelectionObserver
 * sets that observer's SelectionHasChanged flag on every selection change; observers are kept in a
 * static dictionary keyed by the grid's Uid. With CurrentItemSynchronizationFix enabled, a
 * Selector tracks the collection view behind its ItemsSource. After each selection change, while
 * synchronized, it pulls SelectedItem back to the view's CurrentItem if the two differ. The
 * handlers built for each selector are stored weakly by selector so disabling the fix can detach
 * them.
 */
using Welvidor.WPFAPI.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Welvidor.WPFAPI.Utils;

public static partial class DataGridExtenders
{
    /// <summary>
    /// Sets the selection observer, which will be triggered when the DataGrid's selection
    /// status changes.
    /// </summary>
    public static readonly DependencyProperty SelectionObserverProperty =
        DependencyProperty.RegisterAttached(
            "SelectionObserver",
            typeof(ISelectionObserverVM),
            typeof(DataGridExtenders),
            new PropertyMetadata(null, OnSelectionObserverChanged));

    /// <summary>
    /// Shared by all grids. Two grids with the same Uid share one entry, and the later observer
    /// replaces the earlier one.
    /// </summary>
    private static readonly Dictionary<string, ISelectionObserverVM> Observers = [];

    public static ISelectionObserverVM GetSelectionObserver(DependencyObject obj) => (ISelectionObserverVM)obj.GetValue(SelectionObserverProperty);

    public static void SetSelectionObserver(DependencyObject obj, ISelectionObserverVM value) => obj.SetValue(SelectionObserverProperty, value);

    private static void OnSelectionObserverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not DataGrid grid)
        {
            return;
        }

        // Removed first so the handler is attached at most once, whatever the old value was. The
        // Uid is read at this moment, so changing it later breaks the lookup.
        grid.SelectionChanged -= HandleDataGridSelectionChanged;
        if (e.NewValue is ISelectionObserverVM observer)
        {
            grid.SelectionChanged += HandleDataGridSelectionChanged;

            // Use Uid to store the SelectionObserver for this DataGrid instance.
            // DataGrid.Uid must be set to a unique value in the XAML.
            Observers[grid.Uid] = observer;
        }
        else
        {
            Observers.Remove(grid.Uid);
        }
    }

    private static void HandleDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is not DataGrid grid)
        {
            return;
        }

        // Use Uid to get the SelectionObserver from the Dictionary.
        if (Observers.ContainsKey(grid.Uid))
        {
            // The flag is only ever set to true here, so the observer has to clear it itself.
            Observers[grid.Uid].SelectionHasChanged = true;
        }
    }
}

public partial class SelectorUtils
{
    #region CurrentItemSynchronizationFix dependency property

    public static readonly DependencyProperty CurrentItemSynchronizationFixProperty =
        DependencyProperty.RegisterAttached("CurrentItemSynchronizationFix",
            typeof(bool),
            typeof(SelectorUtils),
            new PropertyMetadata(false, OnHandleCurrentItemSynchronization));

    public static bool GetCurrentItemSynchronizationFix(DependencyObject obj)
    {
        return (bool)obj.GetValue(CurrentItemSynchronizationFixProperty);
    }

    public static void SetCurrentItemSynchronizationFix(DependencyObject obj, bool value)
    {
        obj.SetValue(CurrentItemSynchronizationFixProperty, value);
    }

    #endregion

    /// <summary>
    /// Holds the two closures created for each selector, so the exact delegates can be unsubscribed
    /// later. Weak keys do not keep a selector alive.
    /// </summary>
    private static readonly ConditionalWeakTable<Selector, Tuple<EventHandler, SelectionChangedEventHandler>> SynchronizationHandlers = new();

    private static void OnHandleCurrentItemSynchronization(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not Selector selector)
        {
            return;
        }

        // Returns unless both old and new values are bools.
        if (e.OldValue is not bool || e.NewValue is not bool || e.OldValue == e.NewValue)
        {
            return;
        }

        var fixEnabled = (bool)e.NewValue;

        // Shared by both local functions: the ItemsSource handler replaces it and the selection
        // handler reads it. With no ItemsSource the default view is null, and the selection
        // handler then does nothing.
        ICollectionView view = null;
        void ItemsSourceChangedHandler(object senderArg, EventArgs eArgs)
        {
            view = selector.ItemsSource as ICollectionView ?? CollectionViewSource.GetDefaultView(selector.ItemsSource);
        }

        void HandleSelectorSelectionChanged(object senderArg, SelectionChangedEventArgs eSel)
        {
            if (view == null)
            {
                return;
            }

            if (selector.IsSynchronizedWithCurrentItem == true && selector.SelectedItem != view.CurrentItem)
            {
                // WORKAROUND: Set IsSynchronizedWithCurrentItem to false to force update bindings.
                selector.IsSynchronizedWithCurrentItem = false;
                // With synchronization off, this assignment does not move the view's current item,
                // so the selection simply takes the view's current item before synchronization is
                // restored.
                selector.SelectedItem = view.CurrentItem;
                selector.IsSynchronizedWithCurrentItem = true;
            }
        }

        // Enabling first captures the view of the current ItemsSource, then watches ItemsSource
        // for replacement and the selection for changes.
        if (fixEnabled)
        {
            // Take the view of the current ItemsSource
            ItemsSourceChangedHandler(selector, EventArgs.Empty);
            // Monitor changes of the ItemsSource property
            TypeDescriptor.GetProperties(selector)["ItemsSource"].AddValueChanged(selector, ItemsSourceChangedHandler);
            // Monitor changes of the selection
            selector.SelectionChanged += HandleSelectorSelectionChanged;
            // Keep the handlers, so that they can be removed
            SynchronizationHandlers.Add(selector, Tuple.Create<EventHandler, SelectionChangedEventHandler>(ItemsSourceChangedHandler, HandleSelectorSelectionChanged));
        }
        else if (SynchronizationHandlers.TryGetValue(selector, out var handlers))
        {
            // Remove event handlers
            SynchronizationHandlers.Remove(selector);
            // The stored delegates are used because the local functions form new closures on each
            // callback run, and those would not match the subscribed ones.
            TypeDescriptor.GetProperties(selector)["ItemsSource"].RemoveValueChanged(selector, handlers.Item1);
            selector.SelectionChanged -= handlers.Item2;
        }
    }
}
