/*
 * Attached properties that extend a ListBox. MultiSelection copies selection changes into each
 * item view model's IsSelected flag. AutoScrollToCurrentItem scrolls the selected item into view,
 * and can skip the scroll when the user clicks an item. SelectionObserver and
 * SmartSelectionObserver set an observer view model's SelectionHasChanged flag, the first on every
 * change and the second after a 50 ms timer. Each property change callback subscribes to or
 * unsubscribes from the list box's SelectionChanged event. The static state (a click flag, an
 * observer dictionary and a handler table) is shared by every list box that uses these properties.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Welvidor.WPFAPI.ViewModels.Interfaces;

namespace Welvidor.WPFAPI.Utils;

public class ListBoxExtenders : DependencyObject
{
    #region Attached Property - MultiSelection
    public static readonly DependencyProperty MultiSelectionProperty =
        DependencyProperty.RegisterAttached("MultiSelection", typeof(bool), typeof(ListBoxExtenders),
                                            new UIPropertyMetadata(false, RegisterMultiSelectionChanged));

    public static bool GetMultiSelection(DependencyObject obj)
    {
        return (bool)obj.GetValue(MultiSelectionProperty);
    }

    public static void SetMultiSelection(DependencyObject obj, bool value)
    {
        obj.SetValue(MultiSelectionProperty, value);
    }

    /// <summary>
    /// Subscribes when the property becomes true and unsubscribes when it becomes false. Setting
    /// true twice in a row is still one subscription, because the value only changes once.
    /// </summary>
    public static void RegisterMultiSelectionChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        var listBox = s as ListBox;
        bool newValue = (bool)e.NewValue;
        if (newValue)
        {
            listBox.SelectionChanged += OnMultiSelectionChanged;
        }
        else
        {
            listBox.SelectionChanged -= OnMultiSelectionChanged;
        }
    }

    public static void OnMultiSelectionChanged(object s, SelectionChangedEventArgs args)
    {
        // SelectionChanged is a routed event that also bubbles up from nested selectors such as a
        // ComboBox inside an item template. Only changes raised by this list box itself are
        // handled.
        if (args.OriginalSource != s)
        {
            return;
        }

        var listBox = s as ListBox;
        bool isVirtualizing = VirtualizingPanel.GetIsVirtualizing(listBox);
        bool selectionEnabled = listBox.SelectionMode != SelectionMode.Single;
        // Items are written back only when the panel virtualizes and SelectionMode is Multiple or
        // Extended. In any other case the handler does nothing.
        if (!(isVirtualizing && selectionEnabled))
        {
            return;
        }

        // Items that are not IItemVM are skipped by OfType.
        foreach (IItemVM itemVM in args.AddedItems.OfType<IItemVM>())
        {
            itemVM.IsSelected = true;
        }
        foreach (IItemVM itemVM in args.RemovedItems.OfType<IItemVM>())
        {
            itemVM.IsSelected = false;
        }
    }
    #endregion

    #region Attached Property - AutoScrollToCurrentItem
    public static readonly DependencyProperty AutoScrollToCurrentItemProperty =
        DependencyProperty.RegisterAttached("AutoScrollToCurrentItem", typeof(AutoScrollToCurrentItem),
                                            typeof(ListBoxExtenders),
                                            new UIPropertyMetadata(AutoScrollToCurrentItem.Disabled, OnAutoScrollToCurrentItemChanged));

    public static AutoScrollToCurrentItem GetAutoScrollToCurrentItem(DependencyObject obj)
    {
        return (AutoScrollToCurrentItem)obj.GetValue(AutoScrollToCurrentItemProperty);
    }

    public static void SetAutoScrollToCurrentItem(DependencyObject obj, AutoScrollToCurrentItem value)
    {
        obj.SetValue(AutoScrollToCurrentItemProperty, value);
    }

    /// <summary>
    /// Each branch removes the SelectionChanged handler before adding it. Switching between Enabled
    /// and DisableOnUserAction therefore leaves exactly one subscription. Enabled also drops the
    /// mouse hook that DisableOnUserAction may have added.
    /// </summary>
    public static void OnAutoScrollToCurrentItemChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
    {
        var listBox = s as ListBox;
        var value = (AutoScrollToCurrentItem)e.NewValue;
        if (value == AutoScrollToCurrentItem.Enabled)
        {
            listBox.SelectionChanged -= OnAutoScrollToCurrentItem;
            listBox.SelectionChanged += OnAutoScrollToCurrentItem;
            listBox.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        }
        else if (value == AutoScrollToCurrentItem.DisableOnUserAction)
        {
            listBox.SelectionChanged -= OnAutoScrollToCurrentItem;
            listBox.SelectionChanged += OnAutoScrollToCurrentItem;
            listBox.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
        }
        else
        {
            listBox.SelectionChanged -= OnAutoScrollToCurrentItem;
            listBox.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        }
    }

    static void OnPreviewMouseLeftButtonDown(object o, MouseButtonEventArgs args)
    {
        // Walks up from the clicked visual to the ListBoxItem that contains it. Clicks on empty
        // space or scrollbars find none and are ignored.
        var listBoxItem = StaticDialogUtils.FindVisualParent<ListBoxItem>(args.OriginalSource as DependencyObject);
        if (listBoxItem == null)
        {
            return;
        }
        // Clicking an item that is already selected changes nothing, so no flag is set.
        if (!listBoxItem.IsSelected)
        {
            userChanged = true;
            // The click changes the selection while it is handled, or not at all.
            listBoxItem.Dispatcher.BeginInvoke(new Action(() => userChanged = false), DispatcherPriority.Input);
        }
    }

    /// <summary>
    /// A single flag shared by all list boxes. It tells OnAutoScrollToCurrentItem to skip one
    /// selection change caused by a click.
    /// </summary>
    static bool userChanged = false;
    static void OnAutoScrollToCurrentItem(object o, SelectionChangedEventArgs args)
    {
        if (args.OriginalSource != o)
        {
            return;
        }

        // The flag is consumed by the first change after a click. That change is not scrolled, so
        // the view stays where the user clicked.
        if (userChanged)
        {
            userChanged = false;
            return;
        }

        if (o is not ListBox listBox)
        {
            return;
        }
        // Takes the first selected item whose view model also reports IsSelected. For example,
        // with SelectedItems [A, B] where only B.IsSelected is true, the list scrolls to B. With
        // no match, nothing scrolls.
        var currentVM = listBox.SelectedItems.OfType<IItemVM>().FirstOrDefault(x => x.IsSelected);
        if (currentVM != null)
        {
            listBox.ScrollIntoView(currentVM);
        }
    }
    #endregion

    #region Attached Property - SelectionObserver
    /// <summary>
    /// Maps a list box Uid to its observer. List boxes with the same Uid share one entry, and the
    /// latest assignment wins.
    /// </summary>
    static readonly Dictionary<string, ISelectionObserverVM> Observers = [];

    public static readonly DependencyProperty SelectionObserverProperty =
        DependencyProperty.RegisterAttached("SelectionObserver", typeof(ISelectionObserverVM), typeof(ListBoxExtenders),
                                            new PropertyMetadata(null, OnSelectionObserverChanged));

    public static ISelectionObserverVM GetSelectionObserver(DependencyObject obj)
    {
        return (ISelectionObserverVM)obj.GetValue(SelectionObserverProperty);
    }

    public static void SetSelectionObserver(DependencyObject obj, ISelectionObserverVM value)
    {
        obj.SetValue(SelectionObserverProperty, value);
    }

    static void OnSelectionObserverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if(d is not ListBox listBox)
        {
            return;
        }
        // The handler is removed first so that reassigning an observer never subscribes twice.
        listBox.SelectionChanged -= HandleListBoxSelectionChanged;
        if (e.NewValue is ISelectionObserverVM observer)
        {
            listBox.SelectionChanged += HandleListBoxSelectionChanged;
            Observers[listBox.Uid] = observer;
        }
        else
        {
            // A null or non-observer value removes the entry and leaves the list box unsubscribed.
            Observers.Remove(listBox.Uid);
        }
    }
    #endregion

    #region Attached Property - SmartSelectionObserver
    public static readonly DependencyProperty SmartSelectionObserverProperty =
        DependencyProperty.RegisterAttached("SmartSelectionObserver", typeof(ISelectionObserverVM), typeof(ListBoxExtenders),
                                            new PropertyMetadata(null, OnSmartSelectionObserverChanged));

    public static ISelectionObserverVM GetSmartSelectionObserver(DependencyObject element)
    {
        return (ISelectionObserverVM)element.GetValue(SmartSelectionObserverProperty);
    }

    public static void SetSmartSelectionObserver(DependencyObject element, ISelectionObserverVM value)
    {
        element.SetValue(SmartSelectionObserverProperty, value);
    }

    /// <summary>
    /// Keeps each list box's closure so it can be unsubscribed when the observer changes. The weak
    /// table does not keep the list box alive.
    /// </summary>
    static readonly ConditionalWeakTable<ListBox, SelectionChangedEventHandler> SmartSelectionHandlers = new();

    static void OnSmartSelectionObserverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ListBox listBox)
        {
            return;
        }
        // Any handler from an earlier observer is detached before a new one is attached. This
        // means one list box drives at most one observer at a time.
        if (SmartSelectionHandlers.TryGetValue(listBox, out var oldHandler))
        {
            listBox.SelectionChanged -= oldHandler;
            SmartSelectionHandlers.Remove(listBox);
        }
        if(e.NewValue is ISelectionObserverVM observer)
        {
            DispatcherTimer timer = new()
            {
                Interval = TimeSpan.FromMilliseconds(50)
            };
            // The tick disables the timer, so each start produces one notification. Changes that
            // arrive while the timer is running add no extra tick, so a burst of changes is
            // reported once.
            timer.Tick += (_, _) =>
            {
                timer.IsEnabled = false;
                observer.SelectionHasChanged = true;
            };
            // Unlike HandleListBoxSelectionChanged, this handler does not filter by
            // OriginalSource. Changes bubbling up from nested selectors also start the timer.
            SelectionChangedEventHandler handler = (_, _) =>
            {
                timer.Start();
            };
            listBox.SelectionChanged += handler;
            SmartSelectionHandlers.Add(listBox, handler);
        }
    }

    static void HandleListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if(e.OriginalSource != sender)
        {
            return;
        }
        if (sender is not ListBox listBox)
        {
            return;
        }

        string id = listBox.Uid;
        // List boxes whose Uid has no entry are ignored.
        if (Observers.ContainsKey(id))
        {
            Observers[id].SelectionHasChanged = true;
        }
    }
    #endregion
}
