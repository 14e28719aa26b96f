using System.Windows;

using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.ViewModels.Interfaces;


namespace Welvidor.WPFAPI.ViewModels
{   /// <summary>
    /// Basic view model class for a modal dialog.
    /// </summary>
    public class ModalDlgVM : WindowVM, IModalDlgVM
    {   public ModalDlgVM()
        {   this.CloseCommand = new RelayCommand(param => this.CloseCommandExecute(), param => this.CanCloseCommandExecute());
            // Both commands forward to protected virtual methods, so a derived class can override
            // both execute and can-execute.
            this.CloseOKCommand = new RelayCommand(param => this.OKCloseCommandExecute(), param => this.CanOKCloseCommandExecute());
            this.CheckBoxVisible = false;
            this.DoNotShowAnymore = false;
            this.Image = MessageBoxImage.None;
        }

        /// <summary>
        /// Used to (externally, for this view model) indicate visibility of a 'ReportGeneration' check box, used by HV applications.
        /// </summary>
        public bool CheckBoxVisible
        { get; set; }

        /// <summary>
        /// Returns the result on modal dialog destruction, which is Ok, close or NA (Not assigned) per default.
        /// </summary>
        public int DialogResult
        { get; set; }

        /// <summary>
        /// Used to (externally, for this view model) query a 'do not show anymore' design (before 'ShowDialog' is invoked),
        /// as used by HV applications. Typically, this is called when the current dialog is a modeless one.
        /// </summary>
        public bool DoNotShowAnymore
        { get; set; }

        /// <summary>
        /// A switch to be set by external code in case the view respectively modal dlg needs to display additional
        /// UI elements, which cannot be accomplished by secondary modal dialog or window intrinsics (only annotated
        /// parameters supported).
        /// </summary>
        public bool ExecuteShowExternalUI
        { get { return this.PropertyValue(() => this.ExecuteShowExternalUI); }
            set { this.SetPropertyValue(() => this.ExecuteShowExternalUI, value); }
        }

        /// <summary>
        /// An object typically to be set by the external application, in case the view, respectively, the modal dlg
        /// needs to display additional UI elements, which cannot be accomplished by secondary modal dialog or window
        /// intrinsics (only annotated parameters supported).
        /// </summary>
        public object ExternalDialogAction
        { get { return this.PropertyValue(() => this.ExternalDialogAction); }
            set { this.SetPropertyValue(() => this.ExternalDialogAction, value); }
        }

        /// <summary>
        /// Analogous to WPF 'DailogResult'. This property can be checked/set by external VMs in case the modal dialog has 
        /// been destroyed. It uses Windows message box command values, including also Ok.
        /// </summary>
        public int ExternalDialogResult
        {
            // Separate from DialogResult. The close commands shown here never set it.
            get { return this.PropertyValue(() => ExternalDialogResult); }
            set { this.SetPropertyValue(() => ExternalDialogResult, value); }
        }

        /// <summary>
        /// Overridden to ensure setting of appropriate dialog results.
        /// </summary>
        public new bool IsOpen
        {
            get { return this.PropertyValue(() => this.IsOpen); }
            // Hides WindowVM.IsOpen but reads and writes the same "IsOpen" value. Setting it
            // through a WindowVM reference skips this DialogResult reset.
            set
            {   if (this.IsOpen == false)
                {   if (value == true)
                    {   this.DialogResult = (int)MessageBoxResult.None;
                    }
                }

                this.SetPropertyValue(() => this.IsOpen, value);
            }
        }

        /// <summary>
        /// Supports and displays an optional message box image.
        /// </summary>
        public MessageBoxImage Image
        {
            get { return this.PropertyValue(() => this.Image); }
            set { this.SetPropertyValue(() => this.Image, value); }
        }

        public string Message
        {
            get { return this.PropertyValue(() => this.Message); }
            set { this.SetPropertyValue(() => this.Message, value); }
        }

        public string Tittle
        {
            get { return this.PropertyValue(() => this.Tittle); }
            set { this.SetPropertyValue(() => this.Tittle, value); }
        }

        public Window HostWindow
        { get; set; }

        public RelayCommand CloseCommand
        { get; set; }

        public RelayCommand CloseOKCommand
        { get; set; }

        protected virtual void ExecuteOKCloseCommand()
        {
            // The confirm interface can veto closing. The dialog then stays open and DialogResult
            // is unchanged.
            if (this is IConfirmOnExitVM confirm &&
                !confirm.ConfirmOnOK())
            {   return;
            }

            // The result is set before closing, so listeners to the IsOpen change already see it.
            this.DialogResult = (int)MessageBoxResult.OK;
            this.IsOpen = false;
        }

        protected virtual bool CanExecuteOKCloseCOmmand()
        {
            return true;
        }

        protected virtual bool CanExecuteCloseCommand()
        {
            return true;
        }

        protected virtual void ExecuteCloseCommand()
        {   if (this is IConfirmOnExitVM confirm &&
                !confirm.ConfirmOnCancel())
            {   return;
            }

            // As with OK, the result is set before IsOpen changes.
            this.DialogResult = (int)MessageBoxResult.Cancel;
            this.IsOpen = false;
        }

        private void CloseCommandExecute()
        { this.ExecuteCloseCommand();
        }

        private void OKCloseCommandExecute()
        { this.ExecuteOKCloseCommand();
        }

        private bool CanOKCloseCommandExecute()
        {   return this.CanExecuteOKCloseCOmmand();
        }

        private bool CanCloseCommandExecute()
        {   return this.CanExecuteCloseCommand();
        }
    } // End ModalDlgVM
}
