using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Welvidor.WPFAPI.Utils;
using Welvidor.WPFAPI.Utils.Interfaces;
using Welvidor.WPFAPI.ViewModels.Interfaces;

namespace Welvidor.WPFAPI.ViewModels
{   /// <summary>
    /// Generic model class for an input field.
    /// </summary>
    /// <typeparam name="TInput">The type of the value to input.</typeparam>
    public class InputFieldVM<TInput> : VMBase, ICloneable, IEquatable<TInput>, IRestorablePropertyHolder
    {   private string invalidString;

        /// <summary>
        /// While true, SendValueChanged raises nothing. Only SetValueInternal sets it.
        /// </summary>
        private bool internalValueChange;

        /// <summary>
        /// True while the Value setter runs. The nested ValueString assignment then neither writes
        /// Value again nor reports a second change.
        /// </summary>
        private bool selfChange;

        public delegate bool ValidationDelegate(TInput val, out string err);

        public event EventHandler ValueChanged;

        /// <summary>
        /// Initializes a new instance of the InputFieldVM class.
        /// </summary>
        /// <param name="inputFormatError">Format error of the input field.</param>
        /// <param name="defaultValue">A default value in case the entered input is invalid.</param>
        public InputFieldVM(string inputFormatError, TInput defaultValue)
        {   this.Value = defaultValue;
            this.DefaultValue = defaultValue;
            // Boxed to object so it can be cast to string whatever TInput is.
            object val = this.Value;
            if(typeof(TInput).Equals(typeof(string)))
            {   if(string.IsNullOrEmpty((string)val))
                {   this.SetPropertyValue("Value", string.Empty);
                    // These writes bypass the Value setter, so ValueString is not rebuilt here.
                    // For a null default, the setter has already returned early and left
                    // ValueString unset.
                    this.SetPropertyValue("DefaultValue", string.Empty);
                }
            }

            this.FormatErrorMessage = inputFormatError;
            this.IsEnabled = true;
            this.InformFormatError = false;
        }

        /// <summary>
        /// Initializes a new instance of the InputFieldVM class.
        /// </summary>
        /// <param name="inputFormatError">Format error of the input field.</param>
        public InputFieldVM(string inputFormatError) : this(inputFormatError, default(TInput))
        {   // Nothing to do.
        }

        /// <summary>
        /// Initializes a new instance of the InputFieldVM class.
        /// </summary>
        /// <param name="inputFormatError">Format error of the input field.</param>
        /// <param name="validation">Validation delegate.</param>
        /// <param name="defaultValue">A default value in case the entered input is invalid.</param>
        public InputFieldVM(string inputFormatError, ValidationDelegate validation, TInput defaultValue) : this(inputFormatError, defaultValue)
        {   this.ValueValidation = validation;
            this.IsEnabled = true;
            this.InformFormatError = false;
        }

        /// <summary>
        /// Initializes a new instance of the InputFieldVM class.
        /// </summary>
        /// <param name="inputFormatError">Format error of the input field.</param>
        /// <param name="validation">Validation delegate.</param>
        public InputFieldVM(string inputFormatError, ValidationDelegate validation) : this(inputFormatError, validation, default(TInput))
        {   // Nothing to do.
        }

        /// <summary>
        /// True, if the input constraint violation shall be indicated by requesting a validity check.
        /// </summary>
        public bool InformFormatError
        { get; set; }

        /// <summary>
        /// Defines a validation rule, useful in case the validation is the same for all instances.
        /// Usage can prevent usage of a validation delegate.
        /// </summary>
        public ValidationDelegate ValueValidation
        { get; set; }

        /// <summary>
        /// Checked before ValueValidation in ValidateValue. If both fail, the rule's error wins.
        /// </summary>
        public IValidationRule<TInput> ValidationRule
        { get; set; }

        /// <summary>
        /// The format string for conversion to/from strings.
        /// </summary>
        public string StringRepresentationFormat
        { get; set; }

        /// <summary>
        /// Indicates, if the input is according to validation rules.
        /// </summary>
        public bool IsValueValid
        {
            get
            {
                // A disabled field always reports valid, even with unparsable text pending.
                if (this.IsEnabled == false)
                {
                    return true;
                }

                // Text that could not be parsed makes the field invalid, whatever the last good
                // Value was.
                if(this.invalidString != null)
                {   return false;
                }

                return this.ValidateValue(out _);
            }
        }

        /// <summary>
        /// The input value.
        /// </summary>
        public TInput Value
        {
            get { return this.PropertyValue(() => this.Value); }
            set
            {
                this.selfChange = true;
                try
                {
                    TInput val = this.PropertyValue(() => this.Value);

                    // Null to null is no change: no PreviousValue update, no event.
                    if (val == null && value == null)
                    {   return;
                    }

                    // An equal value is skipped only when no invalid text is pending. If the user
                    // typed "abc" while Value is 5, setting 5 again still runs, so the text shows
                    // "5".
                    if (this.invalidString == null && this.ValueString != null && val is IEquatable<TInput> equatable && equatable.Equals(value))
                    {   return;
                    }

                    this.PreviousValue = this.Value;
                    this.SetPropertyValue(() => this.Value, value);
                    // The ValueString setter parses this text back. Because selfChange is set, it
                    // cannot write Value or raise a second ValueChanged.
                    this.ValueString = this.ConvertToString(value);
                    // Cleared after the round trip, because the formatted text may not parse back
                    // and would otherwise leave invalidString set.
                    this.invalidString = null;
                    this.SendValueChanged();
                }
                finally
                {
                    this.selfChange = false;
                }
            }
        }

        /// <summary>
        /// A default value in case the entered input is invalid.
        /// </summary>
        public TInput DefaultValue
        {
            get { return this.PropertyValue(() => this.DefaultValue); }
            set { this.SetPropertyValue(() => this.DefaultValue, value); }
        }

        /// <summary>
        /// The input value in string format.
        /// </summary>
        public string ValueString
        {
            get { return this.PropertyValue(() => this.ValueString); }
            set
            {
                if (!string.Equals(this.ValueString, value))
                {
                    // The text is stored before parsing, so invalid input stays visible and the
                    // validation binding sees it.
                    this.SetPropertyValue(() => this.ValueString, value);

                    // Only text that parses to a different value raises ValueChanged.
                    if (this.TrySetValueString(value))
                    {   this.SendValueChanged();
                    }
                }
            }
        }

        /// <summary>
        /// (Re)sets the input value in string format some formatting might has been done.
        /// </summary>
        public string CommitValueString
        {
            get { return this.PropertyValue(() => this.CommitValueString); }
            set
            {
                this.SetPropertyValue(() => this.CommitValueString, value);

                // Re-set default, only when empty value is set/ end input.
                if (string.Equals(value, string.Empty) && string.Equals(this.invalidString, string.Empty))
                {
                    // A default whose string form is empty, such as null, is not restored. A
                    // double default of 0 gives "0" and is restored.
                    if (!string.IsNullOrEmpty(Convert.ToString(this.DefaultValue)))
                    {   this.Value = this.DefaultValue;
                    }
                }
           }
        }

        /// <summary>
        /// The input value without forced invalid and newly assigned value.
        /// </summary>
        public TInput PreviousValue
        { get; protected set; }

        /// <summary>
        /// Indicates, of this instance is was/is to be used.
        /// </summary>
        public bool IsEnabled
        {
            get { return this.PropertyValue(() => this.IsEnabled); }
            set { this.SetPropertyValue(() => this.IsEnabled, value); }
        }

        /// <summary>
        /// The label string to be displayed beneath a DataGrid entry field.
        /// </summary>
        public string LabelString
        {
            get { return this.PropertyValue(() => this.LabelString); }
            set { this.SetPropertyValue(() => this.LabelString, value); }
        }

        /// <summary>
        /// An arbitrary group id which can be assigned to a value.
        /// </summary>
        public int GroupId
        {
            get { return this.PropertyValue(() => this.GroupId); }
            set { this.SetPropertyValue(() => this.GroupId, value); }
        }

        /// <summary>
        /// A header string to be displayed above a DataGrid entry field.
        /// </summary>
        public string HeaderString
        {
            get { return this.PropertyValue(() => this.HeaderString); }
            set { this.SetPropertyValue(() => this.HeaderString, value); }
        }

        /// <summary>
        /// A new list on each read, naming only Value.
        /// </summary>
        public List<string> RestorableProperties
        {   get { return new List<string> { "Value" };  }
        }

        /// <summary>
        /// The format error message.
        /// </summary>
        protected string FormatErrorMessage
        { get; set; }

        /// <summary>
        /// Built with default(double), so the default value is 0.
        /// </summary>
        public static InputFieldVM<double> CreateForDouble(string inputFormatError, double min, double max)
        {   var retval = new InputFieldVM<double>(inputFormatError);
            retval.ValidationRule = new MinMaxValidationRule(min, max);
            return retval;
        }

        /// <summary>
        /// Compares the current Value with a raw TInput, not with another InputFieldVM.
        /// </summary>
        public virtual bool Equals(TInput other)
        {   var localVal = this.PropertyValue(() => this.Value);

            // Trivial cases.
            if (localVal == null && other == null)
            {   return true;
            }

            if (localVal is IEquatable<TInput> equatable)
            {   return equatable.Equals(other);
            }

            return localVal != null && localVal.Equals(other);
        }

        public virtual object Clone()
        {   var cloned = new InputFieldVM<TInput>(this.FormatErrorMessage?.Clone().ToString(), this.ValueValidation);
            cloned.ValidationRule = this.ValidationRule;
            cloned.DefaultValue = this.DefaultValue;
            cloned.IsEnabled = this.IsEnabled;
            cloned.InformFormatError = this.InformFormatError;
            var clonable = this.Value as ICloneable;
            // Written directly, bypassing the setter: no PreviousValue, no ValueChanged. A null
            // Value is not copied, and the clone keeps what its constructor stored.
            if (clonable != null)
            {   cloned.SetPropertyValue(() => cloned.Value, (TInput)clonable.Clone());
            }
            else if(this.Value != null)
            {   cloned.SetPropertyValue(() => cloned.Value, this.Value);
            }

            // Must be copied before UpdateValueString, so the clone's text uses the same format.
            if (this.StringRepresentationFormat != null)
            {   cloned.StringRepresentationFormat = this.StringRepresentationFormat.Clone().ToString();
            }

            // The text is rebuilt from the value. Pending invalid text of the source is not
            // carried over.
            cloned.UpdateValueString();
            return cloned;
        }

        /// <summary>
        /// Raising PropertyChanged for ValueString makes WPF query the IDataErrorInfo indexer
        /// again, which runs OnValidate.
        /// </summary>
        public void ForceValidation()
        {   this.NotifyPropertyChanged("ValueString");
        }

        public void SetValueInternal(TInput value)
        {   this.internalValueChange = true;
            // The finally restores the flag even if the setter or a handler throws.
            try
            {   this.Value = value;
            }
            finally
            {   this.internalValueChange = false;
            }
        }

        public void UpdateValueString()
        {   this.ValueString = this.ConvertToString(this.Value);
        }

        public virtual bool ValidateValue(out string errStr)
        {   errStr = string.Empty;

            if (this.invalidString != null)
            {   if (this.ValueValidation != null && this.InformFormatError)
                {   var formatError = this.FormatErrorMessage;
                    // The delegate is only called so it can react to the format error. Its out
                    // error is not used; FormatErrorMessage is returned.
                    this.ValueValidation(default(TInput), out formatError);
                }

                errStr = this.FormatErrorMessage;
                return false;
            }

            var ret = true;
            if (this.ValidationRule != null)
            {   ret = this.ValidationRule.Validate(this.Value, out errStr);
            }

            if (this.ValueValidation != null)
            {
                // Propagate err string only for formatting.
                var ruleErrStr = errStr;
                // Both checks always run. If the rule failed, its error is reported; otherwise the
                // delegate's. For example, if both fail, the rule's message is shown.
                if (this.ValueValidation(this.Value, out errStr) == false || !ret)
                {   errStr = ret ? errStr : ruleErrStr;
                    ret = false;
                }
            }

            return ret;
        }

        public override string ToString()
        {   return this.ValueString;
        }

        protected override string OnValidate(string propertyName)
        {
            if(this.IsEnabled == false)
            {   return string.Empty;
            }

            // Only ValueString is validated, because it is the property the edit field binds to.
            if (string.Equals(propertyName, "ValueString", StringComparison.Ordinal))
            {   string errStr = null;
                ValidateValue(out errStr);
                return errStr;
            }

            return base.OnValidate(propertyName);
        }

        protected virtual string ConvertToString(TInput val)
        {   if(val == null)
            {   return string.Empty;
            }

            string valStr;
            // A null provider means the current culture formats the value.
            if (val is IFormattable formattable && string.IsNullOrEmpty(this.StringRepresentationFormat) == false)
            {   valStr = formattable.ToString(this.StringRepresentationFormat, null);
            }
            else
            {   valStr = val.ToString();
            }

            return valStr;
        }

        protected virtual TInput ConvertFromString(string input)
        {   var attempt = 0;
            // First the current culture, then invariant. A double always uses invariant culture
            // with comma turned into dot, so "1,5" gives 1.5, but "1.234,5" becomes "1.234.5" and
            // fails.
            while (attempt < 2)
            {   try
                {   if (typeof(TInput).Equals(typeof(double)))
                    {   // On double, replace comma ',' by dot '.', to also support US number representation.
                        return (TInput)Convert.ChangeType(input.Replace(',', '.'), typeof(TInput), CultureInfo.InvariantCulture);
                    }

                    return (TInput)Convert.ChangeType(input, typeof(TInput), (attempt == 0) ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
                }
                catch (InvalidCastException ice)
                {   throw new FormatException("Value not convertible - see inner exception.", ice);
                }
                catch (OverflowException oe)
                {   throw new FormatException("Value not convertible - see inner exception.", oe);
                }
                catch (FormatException)
                {   attempt++;
                    continue;
                }
            }

            // Reached only after both attempts failed to parse.
            throw new FormatException("Value in invalid format");
        }

        #region Private helpers

        private bool TrySetValueString(string val)
        {
            // Ignore empty string input for numerical values
            if (typeof(TInput) != typeof(string) && string.IsNullOrEmpty(val))
            {   this.invalidString = val;
                return false;
            }

            try
            {   var value = this.ConvertFromString(val);
                    this.invalidString = null;
                // Compares with the current Value. Text such as "5.0" for a value of 5 changes
                // nothing and raises no event.
                var isEqual = this.Equals(value);
                if (!this.selfChange && !isEqual)
                {   this.PreviousValue = this.Value;
                    this.SetPropertyValue(() => this.Value, value);
                    return true;
                }

                return false;
            }
            catch (FormatException)
            {   this.invalidString = val;
                return false;
            }
        }

        /// <summary>
        /// Nothing is raised while SetValueInternal is running.
        /// </summary>
        private void SendValueChanged()
        {   if (!this.internalValueChange && this.ValueChanged != null)
            {   this.ValueChanged(this, EventArgs.Empty);
            }
        }
        #endregion Private helpers
    } // End InputFieldVM
}
