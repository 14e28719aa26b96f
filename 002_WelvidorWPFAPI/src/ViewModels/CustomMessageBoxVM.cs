/*
 * Holds the state of a modal message box: message, title, optional image and which of the OK,
 * Cancel, Yes and No buttons are shown. Each constructor fills these values, picks the buttons
 * through DisplayButtons and then wires the Yes and No relay commands. Those commands store
 * MessageBoxResult.Yes or No as the int DialogResult and close the dialog by setting the base
 * IsOpen to false. The OK and Cancel commands come from ModalDlgVM. Virtual Execute and CanExecute
 * hooks let a derived class change what Yes and No do.
 */
using System.Windows;

using Welvidor.WPFAPI.Utils;

namespace Welvidor.WPFAPI.ViewModels
{   /// <summary>
    /// Message box for internal welvidor wpf GUI.
    /// </summary>
    public class CustomMessageBoxVM : ModalDlgVM
    {   public CustomMessageBoxVM()
        {
            // This constructor never calls DisplayButtons or DisplayImage, so all visibilities
            // stay at whatever PropertyValue returns for a property that was never set.
            CloseNoCommand = new RelayCommand(param => NoCloseCommandExecute(), param => CanNoCloseCommandExecute());
            CloseYesCommand = new RelayCommand(param => YesCloseCommandExecute(), param => CanYesCloseCommandExecute());
        }

        /// <summary>
        /// Message-only variant: the image is hidden and only the OK button is shown, because
        /// MessageBoxButton.OK falls to the default branch of DisplayButtons.
        /// </summary>
        public CustomMessageBoxVM(string message)
        {   this.Message = message;
            this.ImageVisibility = Visibility.Collapsed;
            this.DisplayButtons(MessageBoxButton.OK);
            CloseNoCommand = new RelayCommand(param => NoCloseCommandExecute(), param => CanNoCloseCommandExecute());
            CloseYesCommand = new RelayCommand(param => YesCloseCommandExecute(), param => CanYesCloseCommandExecute());
        }

        public CustomMessageBoxVM(string message, string tittle)
        {
            this.Message = message;
            this.Tittle = tittle;
            this.ImageVisibility = Visibility.Collapsed;
            this.DisplayButtons(MessageBoxButton.OK);
            CloseNoCommand = new RelayCommand(param => NoCloseCommandExecute(), param => CanNoCloseCommandExecute());
            CloseYesCommand = new RelayCommand(param => YesCloseCommandExecute(), param => CanYesCloseCommandExecute());
        }

        /// <summary>
        /// The caller picks the button set, for example YesNo shows Yes and No and hides OK and
        /// Cancel, while the image stays collapsed.
        /// </summary>
        public CustomMessageBoxVM(string message, string tittle, MessageBoxButton button)
        {
            this.Message = message;
            this.Tittle = tittle;
            this.ImageVisibility = Visibility.Collapsed;
            this.DisplayButtons(button);
            CloseNoCommand = new RelayCommand(param => NoCloseCommandExecute(), param => CanNoCloseCommandExecute());
            CloseYesCommand = new RelayCommand(param => YesCloseCommandExecute(), param => CanYesCloseCommandExecute());
        }

        /// <summary>
        /// DisplayImage both stores the image kind in the base Image property and makes it visible,
        /// so no explicit ImageVisibility assignment is needed here.
        /// </summary>
        public CustomMessageBoxVM(string message, string tittle, MessageBoxImage image)
        {
            this.Message = message;
            this.Tittle = tittle;
            this.DisplayImage(image);
            this.DisplayButtons(MessageBoxButton.OK);
            CloseNoCommand = new RelayCommand(param => NoCloseCommandExecute(), param => CanNoCloseCommandExecute());
            CloseYesCommand = new RelayCommand(param => YesCloseCommandExecute(), param => CanYesCloseCommandExecute());
        }

        public CustomMessageBoxVM(string message, string tittle, MessageBoxButton button, MessageBoxImage image)
        {
            this.Message = message;
            this.Tittle = tittle;
            // DisplayImage runs two lines later and sets ImageVisibility back to Visible, so with
            // this constructor the image always ends up shown.
            this.ImageVisibility = Visibility.Collapsed;
            this.DisplayButtons(button);
            this.DisplayImage(image);
            CloseNoCommand = new RelayCommand(param => NoCloseCommandExecute(), param => CanNoCloseCommandExecute());
            CloseYesCommand = new RelayCommand(param => YesCloseCommandExecute(), param => CanYesCloseCommandExecute());
        }

        /// <summary>
        /// No constructor sets the four button texts, so captions must be assigned after
        /// construction.
        /// </summary>
        public string OkButtonText
        {
            get { return this.PropertyValue(() => this.OkButtonText); }
            set { this.SetPropertyValue(() => this.OkButtonText, value); }
        }

        public string CancelButtonText
        {
            get { return this.PropertyValue(() => this.CancelButtonText); }
            set { this.SetPropertyValue(() => this.CancelButtonText, value); }
        }

        public string YesButtonText
        {
            get { return this.PropertyValue(() => this.YesButtonText); }
            set { this.SetPropertyValue(() => this.YesButtonText, value); }
        }

        public string NoButtonText
        {
            get { return this.PropertyValue(() => this.NoButtonText); }
            set { this.SetPropertyValue(() => this.NoButtonText, value); }
        }

        public Visibility OkButtonVisibility
        {
            get { return this.PropertyValue(() => this.OkButtonVisibility); }
            set { this.SetPropertyValue(() => this.OkButtonVisibility, value); }
        }

        public Visibility CancelButtonVisibility
        {
            get { return this.PropertyValue(() => this.CancelButtonVisibility); }
            set { this.SetPropertyValue(() => this.CancelButtonVisibility, value); }
        }

        public Visibility YesButtonVisibility
        {
            get { return this.PropertyValue(() => this.YesButtonVisibility); }
            set { this.SetPropertyValue(() => this.YesButtonVisibility, value); }
        }

        public Visibility NoButtonVisibility
        {
            get { return this.PropertyValue(() => this.NoButtonVisibility); }
            set { this.SetPropertyValue(() => this.NoButtonVisibility, value); }
        }

        public Visibility ImageVisibility
        {
            get { return this.PropertyValue(() => this.ImageVisibility); }
            set { this.SetPropertyValue(() => this.ImageVisibility, value); }
        }

        public System.Windows.Media.ImageSource ImageSource
        { get { return this.PropertyValue(() => this.ImageSource); }
          set { this.SetPropertyValue(() => this.ImageSource, value); }
        }

        /// <summary>
        /// Every constructor assigns this public, settable command, so a caller that replaces it
        /// also bypasses the virtual Yes and No hooks.
        /// </summary>
        public RelayCommand CloseNoCommand
        { get; set; }

        public RelayCommand CloseYesCommand
        { get; set; }

        /// <summary>
        /// DialogResult must be set before IsOpen becomes false. The base IsOpen setter resets
        /// DialogResult to None only when the dialog goes from closed to open, so closing keeps the
        /// value set here. Unlike the base OK and Cancel handlers, this does not consult
        /// IConfirmOnExitVM.
        /// </summary>
        protected virtual void ExecuteNoCloseCommand()
        {   this.DialogResult = (int)MessageBoxResult.No;
            this.IsOpen = false;
        }

        /// <summary>
        /// Returns true unconditionally, so the No command is always enabled unless a subclass
        /// overrides this.
        /// </summary>
        protected virtual bool CanExecuteNoCloseCOmmand()
        {   return true;
        }

        protected virtual bool CanExecuteYesCloseCommand()
        {   return true;
        }

        protected virtual void ExecuteYesCloseCommand()
        {   this.DialogResult = (int)MessageBoxResult.Yes;
            this.IsOpen = false;
        }

        /// <summary>
        /// These private wrappers exist so the lambdas passed to RelayCommand reach the virtual
        /// hooks, letting overrides take effect at execution time.
        /// </summary>
        private void NoCloseCommandExecute()
        {   this.ExecuteNoCloseCommand();
        }

        private void YesCloseCommandExecute()
        { this.ExecuteYesCloseCommand();
        }

        private bool CanNoCloseCommandExecute()
        {   return this.CanExecuteNoCloseCOmmand();
        }

        private bool CanYesCloseCommandExecute()
        {   return this.CanExecuteYesCloseCommand();
        }

        /// <summary>
        /// The image kind goes into the base Image property, while the ImageSource shown by the
        /// view is separate and is not set here.
        /// </summary>
        private void DisplayImage(MessageBoxImage image)
        {   this.Image = image;
            this.ImageVisibility = Visibility.Visible;
        }

        private void DisplayButtons(MessageBoxButton button)
        {
            // Each branch sets all four visibilities explicitly, so calling DisplayButtons again
            // fully replaces the earlier button layout.
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    this.OkButtonVisibility = Visibility.Visible;
                    this.CancelButtonVisibility = Visibility.Visible;
                    this.YesButtonVisibility = Visibility.Collapsed;
                    this.NoButtonVisibility = Visibility.Collapsed;
                    break;

                case MessageBoxButton.YesNo:
                    this.YesButtonVisibility = Visibility.Visible;
                    this.NoButtonVisibility = Visibility.Visible;
                    this.OkButtonVisibility = Visibility.Collapsed;
                    this.CancelButtonVisibility = Visibility.Collapsed;
                    break;

                // YesNoCancel shows three buttons: Yes, No and Cancel, with only OK collapsed.
                case MessageBoxButton.YesNoCancel:
                    this.YesButtonVisibility = Visibility.Visible;
                    this.NoButtonVisibility = Visibility.Visible;
                    this.CancelButtonVisibility = Visibility.Visible;
                    this.OkButtonVisibility = Visibility.Collapsed;
                    break;

                // MessageBoxButton.OK and any value not matched above land here and show only the
                // OK button.
                default:
                    this.OkButtonVisibility = Visibility.Visible;
                    this.YesButtonVisibility = Visibility.Collapsed;
                    this.NoButtonVisibility = Visibility.Collapsed;
                    this.CancelButtonVisibility = Visibility.Collapsed;
                    break;
            }
        }
    } // End CustomMessageBoxVM
}
