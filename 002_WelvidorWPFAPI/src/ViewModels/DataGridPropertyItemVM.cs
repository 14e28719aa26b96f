using System.Linq;
using System.Windows.Data;

using Welvidor.WPFAPI.ViewModels.Interfaces;

namespace Welvidor.WPFAPI.ViewModels
{   /// <summary>
    /// Helper class for combining double, integer or string values with (double.)NAN.-useability at an uniform DataGridCell editing interface.
    /// </summary>
    public abstract class DataGridPropertyItemVM : SimpleItemVM, IDataGridCellItemVM, IModelDataSynchronizableVM
    {   /// <summary>
        /// Abstract function to be implemented by a derived class.
        /// </summary>
        /// <returns>True, if model synch. was successful.</returns>
        public abstract bool SynchToModel();

        /// <summary>
        /// Abstract function to be implemented by a derived class.
        /// </summary>
        public abstract void InitEdit();

        /// <summary>
        /// Ctor for DataGrid-container display only.
        /// </summary>
        /// <param name="propName">The property name.</param>
        public DataGridPropertyItemVM(string propName) : base()
        {
            // Writing the defaults stores them and raises PropertyChanged. Reading an unset
            // property would already yield false.
            this.PropertyName = propName;
            this.HasValueChanged = false;
            this.IsReadOnly = false;
        }

        /// <summary>
        /// The editor type, to be defined by derived classes.
        /// </summary>
        public DataGridCellEditType EditType
        { get; protected set; }

        /// <summary>
        /// The property/parameter name. Must be set by the implementor.
        /// </summary>
        public string PropertyName
        {   get { return this.PropertyValue(() => PropertyName); }
            set { this.SetPropertyValue(() => PropertyName, value); }
        }

        /// <summary>
        /// The property/parameter unit label.
        /// </summary>
        public string UnitLabel
        {   get { return this.PropertyValue(() => UnitLabel); }
            set { this.SetPropertyValue(() => UnitLabel, value); }
        }

        /// <summary>
        /// The group name, thus the DataGrid display is structured in groups/regions.
        /// </summary>
        public string GroupName
        {   get { return this.PropertyValue(() => GroupName); }
            set { this.SetPropertyValue(() => GroupName, value); }
        }

        /// <summary>
        /// Indicates, if property value may be null.
        /// </summary>
        public bool IsValueOptional
        {   get { return this.PropertyValue(() => IsValueOptional); }
            set { this.SetPropertyValue(() => IsValueOptional, value); }
        }

        /// <summary>
        /// Indicates validity of the property value.
        /// </summary>
        public bool IsValueValid
        {   get { return this.PropertyValue(() => IsValueValid); }
            set { this.SetPropertyValue(() => IsValueValid, value); }
        }

        /// <summary>
        /// Indicates, whether property value changing is allowed by user.
        /// </summary>
        public bool IsReadOnly
        {   get { return this.PropertyValue<bool>(() => IsReadOnly); }
            // The explicit type argument is not needed: the lambda already fixes T as bool.
            set { this.SetPropertyValue(() => IsReadOnly, value); }
        }

        /// <summary>
        /// Indicates, if the past value differs from the current one.
        /// </summary>
        public bool HasValueChanged
        {   get { return this.PropertyValue<bool>(() => HasValueChanged); }
            set { this.SetPropertyValue(() => HasValueChanged, value); }
        }

        /// <summary>
        /// The list view needed to display valid string values of this class / property.
        /// </summary>
        public ListCollectionView ListItemsView
        { get; protected set; }

        /// <summary>
        /// The double value editor.
        /// </summary>
        public InputFieldVM<double> DoubleEdit
        { get; protected set; }

        /// <summary>
        /// The integer value editor.
        /// </summary>
        public InputFieldVM<int> IntEdit
        { get; protected set; }

        /// <summary>
        /// The string value editor.
        /// </summary>
        public InputFieldVM<string> StringEdit
        { get; protected set; }

        /// <summary>
        /// The boolean value editor.
        /// </summary>
        public bool BoolEdit
        { get { return this.PropertyValue(() => ValueBool); }
            // Only a real change is stored and passed to BoolValueChanged. The value lives under
            // the ValueBool key, so PropertyChanged is raised for ValueBool, not BoolEdit.
            set { if (value != ValueBool)
                {   this.SetPropertyValue(() => ValueBool, value);
                    this.BoolValueChanged();
                }
            }
        }

        /// <summary>
        /// The property value as string.
        /// </summary>
        public virtual string Value
        {   get { return this.PropertyValue(() => Value); }
            // Virtual, so a derived class can convert or check the string before or after it is
            // stored.
            set { this.SetPropertyValue(() => Value, value); }
        }

        /// <summary>
        /// The property value as bool (BoolEdit sets it).
        /// </summary>
        public bool ValueBool
        {   get { return this.PropertyValue(() => ValueBool); }
        }

        /// <summary>
        /// Bool value has changed.
        /// </summary>
        protected virtual void BoolValueChanged()
        {
            // Nothing to do.
        }

        /// <summary>
        /// Validates entered input.
        /// </summary>
        /// <param name="error">Returns an error string, if appropriate.</param>
        /// <returns>True, if input is valid.</returns>
        protected bool ValidateInput(out string error)
        {   if (this.DoubleEdit != null)
            {   return this.DoubleEdit.ValidateValue(out error);
            }

            // Only the first non-null editor is checked, in the order double, int, string. Any
            // later editor is ignored.
            if (this.IntEdit != null)
            {   return this.IntEdit.ValidateValue(out error);
            }

            if (this.StringEdit != null)
            {   return this.StringEdit.ValidateValue(out error);
            }

            // With no editor assigned, the input counts as valid and the error is the empty
            // string, never null.
            error = string.Empty;
            return true;
        }
    } // End DataGridPropertyItemVM
}
