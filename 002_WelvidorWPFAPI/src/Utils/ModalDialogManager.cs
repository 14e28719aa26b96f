/*
 * A Control placed in a view that opens a modal ModalWindow when IsOpen becomes true and closes it
 * when IsOpen becomes false. Show copies the control's DataContext, title, icon, size limits and
 * resize mode onto the new window, hands the window to the IModalDlgVM view model, and blocks in
 * ShowDialog. When the user closes the window directly, OnWindowClosing runs CloseCommand. The
 * internalClose and externalClose flags keep Close and the window's Closing event from closing the
 * same window twice. When the window that hosts the manager closes, the manager's DataContext is
 * cleared.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Welvidor.WPFAPI.ViewModels.Interfaces;
using Welvidor.WPFAPI.Views.Windows;

namespace Welvidor.WPFAPI.Utils;

public class ModalDialogManager : Control
{
    public static readonly DependencyProperty CloseCommandProperty =
        DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(ModalDialogManager),
                                    new UIPropertyMetadata(null));

    public ICommand CloseCommand
    {
        get { return (ICommand)GetValue(CloseCommandProperty); }
        set { SetValue(CloseCommandProperty, value); }
    }

    public static readonly DependencyProperty IsOpenProperty =
        DependencyProperty.Register("IsOpen", typeof(bool), typeof(ModalDialogManager),
                                    new UIPropertyMetadata(false, IsOpenChanged));

    public bool IsOpen
    {
        get { return (bool)GetValue(IsOpenProperty); }
        set { SetValue(IsOpenProperty, value); }
    }

    public static readonly DependencyProperty DialogHeightProperty =
        DependencyProperty.Register("DialogHeight", typeof(double), typeof(ModalDialogManager));

    public double DialogHeight
    {
        get { return (double)GetValue(DialogHeightProperty); }
        set { SetValue(DialogHeightProperty, value); }
    }

    public static readonly DependencyProperty DialogWidthProperty =
        DependencyProperty.Register("DialogWidth", typeof(double), typeof(ModalDialogManager));

    public double DialogWidth
    {
        get { return (double)GetValue(DialogWidthProperty); }
        set { SetValue(DialogWidthProperty, value); }
    }

    public static readonly DependencyProperty DialogResizeModeProperty =
        DependencyProperty.Register("DialogResizeMode", typeof(ResizeMode), typeof(ModalDialogManager));

    public ResizeMode DialogResizeMode
    {
        get { return (ResizeMode)GetValue(DialogResizeModeProperty); }
        set { SetValue(DialogResizeModeProperty, value); }
    }

    public static readonly DependencyProperty IconProperty =
        DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ModalDialogManager),
                                    new UIPropertyMetadata(null, null));

    public ImageSource Icon
    {
        get { return (ImageSource)GetValue(IconProperty); }
        set { SetValue(IconProperty, value); }
    }

    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(ModalDialogManager),
                                    new UIPropertyMetadata(null, null));

    public string Title
    {
        get { return (string)GetValue(TitleProperty); }
        set { SetValue(TitleProperty, value); }
    }

    /// <summary>
    /// Passed on unchanged to each new ModalWindow.
    /// </summary>
    public Func<IntPtr, object, int> ExternalUICallback { get; set; }

    public static void IsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var manager = d as ModalDialogManager;
        bool newValue = (bool)e.NewValue;
        if (newValue)
        {
            manager.Show();
        }
        else
        {
            manager.Close();
        }
    }

    /// <summary>
    /// The currently shown dialog, or null when none is open.
    /// </summary>
    Window? window = null;
    bool internalClose = false;
    bool externalClose = false;
    public ModalDialogManager()
    {
        Loaded += OnManagerLoaded;
    }

    #region Implementation
    /// <summary>
    /// A dialog that is still open is closed before a new one is created, so only one window exists
    /// per manager.
    /// </summary>
    void Show()
    {
        if (window != null)
        {
            Close();
        }

        ModalWindow newWindow = new();
        window = newWindow;
        window.Closing += OnWindowClosing;

        window.Owner = StaticDialogUtils.GetParentWindow(this);
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        window.ShowInTaskbar = false;

        var dialogVM = DataContext as IModalDlgVM;
        // DataContext must implement IModalDlgVM here, because HostWindow is assigned without a
        // null check.
        dialogVM.HostWindow = window;
        window.DataContext = DataContext;
        // A binding with an empty path binds Content to the DataContext itself. The view model is
        // shown through whatever template matches its type.
        window.SetBinding(ContentControl.ContentProperty, string.Empty);
        window.Title = Title;
        window.Icon = Icon;
        newWindow.ExternalUICallback = ExternalUICallback;

        // Zero for both sizes means the window sizes to its content. Both positive means a fixed
        // size. With only one positive, that side is fixed and the other sizes to content. For
        // example, height 300 with width 0 gives Height 300 and SizeToContent.Width.
        if (DialogHeight == 0 && DialogWidth == 0)
        {
            window.SizeToContent = SizeToContent.WidthAndHeight;
        }
        else if (DialogHeight > 0 && DialogWidth > 0)
        {
            window.SizeToContent = SizeToContent.Manual;
            window.Height = DialogHeight;
            window.Width = DialogWidth;
        }
        else
        {
            if (DialogHeight > 0)
            {
                window.Height = DialogHeight;
                window.SizeToContent = SizeToContent.Width;
            }
            if (DialogWidth > 0)
            {
                window.Width = DialogWidth;
                window.SizeToContent = SizeToContent.Height;
            }
        }

        window.MinHeight = MinHeight;
        window.MinWidth = MinWidth;
        window.ResizeMode = DialogResizeMode;
        // Blocks until the window closes. A nested Close call during this time may already have
        // set window to null.
        window.ShowDialog();

        // The local newWindow is used because the window field may already be null at this point.
        newWindow.DataContext = null;
    }

    /// <summary>
    /// externalClose is true when this runs from a CloseCommand started by the window's own Closing
    /// event. In that case the window is already closing and is not closed again.
    /// </summary>
    void Close()
    {
        internalClose = true;
        if (!externalClose)
        {
            window.Close();
        }
        window = null;
        internalClose = false;
    }

    void OnWindowClosing(object sender, CancelEventArgs e)
    {
        // Closing caused by Close is ignored. Other closes, such as the title bar button, run
        // CloseCommand. If that command sets IsOpen to false, Close runs re-entrantly with
        // externalClose set. The window closes either way, because the event is not cancelled.
        if (!internalClose)
        {
            externalClose = true;
            if (CloseCommand != null)
            {
                CloseCommand.Execute(null);
            }
            externalClose = false;
        }
    }

    void OnManagerLoaded(object sender, RoutedEventArgs eventArgs)
    {
        // Detaches itself, so the owner hook is added only on the first load.
        Loaded -= OnManagerLoaded;
        var ownerWindow = StaticDialogUtils.FindVisualParent<Window>(this);
        if (ownerWindow != null)
        {
            ownerWindow.Closed += (s, e) =>
            {
                DataContext = null;
            };
        }
    }
    #endregion
}
