/*
 * Adds DataGrid behaviour through attached properties, plus a template selector. One set scrolls
 * to the selected view-model item, optionally skipping changes caused by a row click; this uses
 * one static flag shared by all grids. Another copies the grid's added and removed items into
 * view-model IsSelected flags. A third replaces column sorting with a per-column IComparer applied
 * to the ListCollectionView. DataGridTemplateSelector finds an IDataGridTemplateProvider up the
 * visual tree and caches it.
 */
using Welvidor.WPFAPI.Utils.Interfaces;
using Welvidor.WPFAPI.ViewModels.Interfaces;
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Welvidor.WPFAPI.Utils;

public static partial class DataGridExtenders
{
    /// <summary>
    /// Asks the row's cells presenter for the container at columnIndex. If none is realized, it
    /// scrolls the row and column into view and asks again. The result can still be null, and
    /// columnIndex must be valid in grid.Columns for the second attempt.
    /// </summary>
    public static DataGridCell GetCell(this DataGrid grid, DataGridRow row, int columnIndex = 0)
    {
        if (row == null)
        {
            return null;
        }

        var presenter = row.FindVisualChild<DataGridCellsPresenter>();
        if (presenter == null)
        {
            return null;
        }

        // Try to get the cell, if virtualization enabled, maybe return null.
        var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
        if (cell != null)
        {
            return cell;
        }

        // Now try to bring into view and retrieve the cell.
        grid.ScrollIntoView(row, grid.Columns[columnIndex]);
        return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
    }

    #region AutoScrollToCurrentItem

    /// <summary>
    /// The default is Disabled. Each change is routed to OnAutoScrollToCurrentItemChanged, which
    /// attaches or detaches the handlers.
    /// </summary>
    public static readonly DependencyProperty AutoScrollToCurrentItemProperty =
        DependencyProperty.RegisterAttached(
            "AutoScrollToCurrentItem", typeof(AutoScrollToCurrentItem),
            typeof(DataGridExtenders), new UIPropertyMetadata(AutoScrollToCurrentItem.Disabled, OnAutoScrollToCurrentItemChanged));


    public static AutoScrollToCurrentItem GetAutoScrollToCurrentItem(DependencyObject obj)
    {
        return (AutoScrollToCurrentItem)obj.GetValue(AutoScrollToCurrentItemProperty);
    }


    public static void SetAutoScrollToCurrentItem(DependencyObject obj, AutoScrollToCurrentItem value)
    {
        obj.SetValue(AutoScrollToCurrentItemProperty, value);
    }
    #endregion //AutoScrollToCurrentItem

    #region AutoScrollOnDataChange

    /// <summary>
    /// Static, so it is shared by every grid. A click on an unselected row sets it, and the next
    /// SelectionChanged handled by OnAutoScrollToCurrentItem on any grid consumes it.
    /// </summary>
    private static bool userChanged;

    /// <summary>
    /// Each mode removes a handler before adding it, so re-entering a mode does not subscribe
    /// SelectionChanged twice. Enabled drops the mouse hook, so clicks never suppress scrolling.
    /// Any other value removes both handlers.
    /// </summary>
    public static void OnAutoScrollToCurrentItemChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        var grid = (DataGrid)s;
        var mode = (AutoScrollToCurrentItem)e.NewValue;
        if (mode == AutoScrollToCurrentItem.Enabled)
        {
            grid.SelectionChanged -= OnAutoScrollToCurrentItem;
            grid.SelectionChanged += OnAutoScrollToCurrentItem;
            grid.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        }
        else if (mode == AutoScrollToCurrentItem.DisableOnUserAction)
        {
            grid.SelectionChanged -= OnAutoScrollToCurrentItem;
            grid.SelectionChanged += OnAutoScrollToCurrentItem;
            grid.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
        }
        else
        {
            grid.SelectionChanged -= OnAutoScrollToCurrentItem;
            grid.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        }
    }

    /// <summary>
    /// Skips exactly one selection change after a user click and clears the flag, so later
    /// programmatic changes scroll again.
    /// </summary>
    private static void OnAutoScrollToCurrentItem(object o, SelectionChangedEventArgs args)
    {
        if (userChanged)
        {
            // If user changed selection, we disable autoscroll.
            userChanged = false;
            return;
        }

        if (o is not DataGrid grid)
        {
            return;
        }

#pragma warning disable IDE0001
        // Only selected items implementing IItemVM with IsSelected true count. If there are none,
        // nothing scrolls.
        var item =
            grid.SelectedItems.OfType<IItemVM>()
                .FirstOrDefault(x => x.IsSelected);
#pragma warning restore IDE0001

        if (item != null)
        {
            grid.ScrollIntoView(item);
        }
    }

    private static void OnPreviewMouseLeftButtonDown(object o, MouseButtonEventArgs args)
    {
        // The click's original source is usually an element inside a cell, so the row is found by
        // walking up the visual tree.
        var row = ((DependencyObject)args.OriginalSource).FindVisualParent<DataGridRow>();
        if (row != null)
        {
            // If we click a row, that is not already selected, then assume user has changed the selection.
            if (!row.IsSelected)
            {
                userChanged = true;
                // The click changes the selection while it is handled, or not at all.
                row.Dispatcher.BeginInvoke(new Action(() => userChanged = false), DispatcherPriority.Input);
            }
        }
    }
    #endregion //AutoScrollOnDataChange

    #region MultiSelection
    /// <summary>
    /// The default is false. The callback only fires on an actual change, so setting true twice
    /// does not add the handler twice.
    /// </summary>
    public static readonly DependencyProperty MultiSelectionProperty =
        DependencyProperty.RegisterAttached(
            "MultiSelection", typeof(bool),
            typeof(DataGridExtenders), new UIPropertyMetadata(false, RegisterMultiSelectionChanged));

    public static bool GetMultiSelection(DependencyObject obj)
        => (bool)obj.GetValue(MultiSelectionProperty);

    public static void SetMultiSelection(DependencyObject obj, bool value)
        => obj.SetValue(MultiSelectionProperty, value);

    public static void RegisterMultiSelectionChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        var grid = s as DataGrid;
        var newValue = (bool)e.NewValue;
        if (newValue)
        {
            grid.SelectionChanged += OnMultiSelectionChanged;
        }
        else
        {
            grid.SelectionChanged -= OnMultiSelectionChanged;
        }
    }

    public static void OnMultiSelectionChanged(object s, SelectionChangedEventArgs args)
    {
        // SelectionChanged is routed, so changes bubbling up from selectors nested in cells also
        // arrive here. Only the grid's own changes are handled.
        if (args.OriginalSource != s)
        {
            return;
        }

        var grid = s as DataGrid;

        var isVirtualizing = VirtualizingPanel.GetIsVirtualizing(grid);
        var isSelectable = grid.SelectionMode != DataGridSelectionMode.Single;
        // Acts only when the grid virtualizes and allows more than one selected item. View-model
        // flags are then set directly from the event's item lists, not through row containers,
        // which may not exist for rows scrolled out of view.
        if (isVirtualizing && isSelectable)
        {
            foreach (var item in args.AddedItems.OfType<IItemVM>())
            {
                item.IsSelected = true;
            }

            foreach (var item in args.RemovedItems.OfType<IItemVM>())
            {
                item.IsSelected = false;
            }
        }
    }

    #endregion //MultiSelection

    #region CustomSorter

    /// <summary>
    ///   Allow clients to supply their own sort implementations.
    /// </summary>
    public static readonly DependencyProperty CustomSorterProperty =
        DependencyProperty.RegisterAttached(
            "CustomSorter", typeof(IComparer),
            typeof(DataGridExtenders));

    public static IComparer GetCustomSorter(DataGridColumn column)
        => (IComparer)column.GetValue(CustomSorterProperty);

    public static void SetCustomSorter(DataGridColumn column, IComparer value)
        => column.SetValue(CustomSorterProperty, value);

    public static bool GetAllowCustomSort(DataGrid grid)
        => (bool)grid.GetValue(AllowCustomSortProperty);

    public static void SetAllowCustomSort(DataGrid grid, bool value)
        => grid.SetValue(AllowCustomSortProperty, value);

    public static readonly DependencyProperty AllowCustomSortProperty =
        DependencyProperty.RegisterAttached(
            "AllowCustomSort", typeof(bool),
            typeof(DataGridExtenders), new UIPropertyMetadata(false, OnAllowCustomSortChanged));

    /// <summary>
    /// Returns false when the column has no comparer, so the caller can leave the sort to the grid.
    /// A null SortDirection counts as Ascending, the enum's default. A non-ListCollectionView
    /// default view throws, because CustomSort exists only on ListCollectionView.
    /// </summary>
    public static bool ApplySort(DataGrid grid, DataGridColumn column)
    {
        var comparer = GetCustomSorter(column);
        if (comparer == null)
        {
            return false;
        }

        if (CollectionViewSource.GetDefaultView(grid.ItemsSource) is not ListCollectionView view)
        {
            throw new InvalidOperationException("The ICollectionView associated with the DataGrid must be of type, ListCollectionView");
        }

        // Setting CustomSort on a ListCollectionView clears its SortDescriptions, so this comparer
        // alone orders the view.
        view.CustomSort = new DataGridSortComparer(comparer, column.SortDirection.GetValueOrDefault(), column.SortMemberPath);
        return true;
    }

    private static void OnAllowCustomSortChanged(DependencyObject s, DependencyPropertyChangedEventArgs args)
    {
        var grid = (DataGrid)s;
        var oldAllow = (bool)args.OldValue;
        var newAllow = (bool)args.NewValue;
        // Subscribes only on a false-to-true change. Every other change unsubscribes, so turning
        // the property off detaches the handler.
        if (!oldAllow && newAllow)
        {
            grid.Sorting += HandleCustomSorting;
        }
        else
        {
            grid.Sorting -= HandleCustomSorting;
        }
    }

    /// <summary>
    /// Toggles the column's direction before sorting: Ascending becomes Descending, and Descending
    /// or unsorted (null) becomes Ascending. A first click on an unsorted column therefore sorts
    /// ascending.
    /// </summary>
    private static void HandleCustomSorting(object s, DataGridSortingEventArgs args)
    {
        var customSorter = GetCustomSorter(args.Column);
        if (customSorter == null)
        {
            // Let the DataGrid handle the sort.
            return;
        }

        var grid = (DataGrid)s;

        // Apply the new sort direction to the column.
        args.Column.SortDirection =
            args.Column.SortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;

        // Create and assign a new DataGridSortComparer based on the sort column(s) and direction.
        if (ApplySort(grid, args.Column))
        {
            // Marking the event handled stops the DataGrid from also running its built-in sort for
            // this column.
            args.Handled = true;
        }
    }

    #endregion //CustomSorter
}

/// <summary>
/// Type must be set before use, because Undef throws. When there is no provider, the item is null,
/// or the provider returns null, DefaultTemplate is used.
/// </summary>
public class DataGridTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Found on the first SelectTemplate call and kept for this selector's lifetime, even for later
    /// containers. A failed search (null) is retried on the next call.
    /// </summary>
    private IDataGridTemplateProvider provider;

    public DataGridTemplateSelector()
    {
        Type = DataGridColumnTemplateType.Undef;
    }

    #region ============== PUBLIC PROPERTIES =================
    public DataTemplate DefaultTemplate { get; set; }

    public DataGridColumnTemplateType Type { get; set; }

    #endregion

    #region ============== PUBLIC METHODS ====================
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (Type == DataGridColumnTemplateType.Undef)
        {
            throw new InvalidOperationException("Type of a template type is undefined.");
        }

        if (provider == null)
        {
            provider = FindTemplateProvider(container);
        }

        if (provider != null && item != null)
        {
            return provider.SelectTemplate(item, Type)??DefaultTemplate;
        }

        return DefaultTemplate;
    }
    #endregion

    #region ============== PRIVATE METHODS ===================
    /// <summary>
    /// Checks the container itself first, then recurses through each nearest FrameworkElement
    /// visual parent. It returns null once the top of the tree is passed.
    /// </summary>
    private IDataGridTemplateProvider FindTemplateProvider(DependencyObject container)
    {
        if (container is not IDataGridTemplateProvider provider)
        {
            container = container.FindVisualParent<FrameworkElement>();
            if (container == null)
            {
                return null;
            }

            return FindTemplateProvider(container);
        }

        return provider;
    }
    #endregion
}
