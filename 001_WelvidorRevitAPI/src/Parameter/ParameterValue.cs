using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;
using System;
using System.Text;

namespace Welvidor.RevitAPI.Parameter
{
    /// <summary>
    /// The ParameterValue class represents a revit element parameter value.
    /// A parameter value has a type (an integer, double, string or element id),
    /// a value of the specific type and possibly an unit (for double values).
    /// </summary>
    public class ParameterValue : IEquatable<ParameterValue>
    {
        /// <summary>
        /// paramType decides which ValueAsX getter may be called; paramValue holds a boxed value of
        /// the matching type, and it is null only when paramType is None.
        /// </summary>
        private StorageType paramType;
        private object paramValue;
        /// <summary>
        /// unit is set only by the double-and-unit constructor. It takes no part in Equals,
        /// IsAlmostEqual or GetHashCode, so the same double in two different units compares equal.
        /// </summary>
        private ForgeTypeId unit;

        /// <summary>
        /// Class constructor - Creates an invalid parameter value, with
        /// StorageType.None type.
        /// </summary>
        public ParameterValue()
        {
            paramType = StorageType.None;
            paramValue = null;
            unit = null;
        }

        /// <summary>
        /// Class constructor - Creates a parameter value from a double.
        /// </summary>
        /// <param name="value"></param>
        public ParameterValue(double value)
        {
            paramType = StorageType.Double;
            paramValue = value;
            unit = null;
        }

        /// <summary>
        /// Class constructor - Creates a parameter value from a double and an
        /// unit.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        public ParameterValue(double value, ForgeTypeId unit)
        {
            paramType = StorageType.Double;
            paramValue = value;
            this.unit = unit;
        }

        /// <summary>
        /// Class constructor - Creates a parameter value from an integer.
        /// </summary>
        /// <param name="value"></param>
        public ParameterValue(int value)
        {
            paramType = StorageType.Integer;
            paramValue = value;
            unit = null;
        }

        /// <summary>
        /// Class constructor - Creates a parameter value from a string.
        /// </summary>
        /// <param name="value"></param>
        public ParameterValue(string value)
        {
            // A null string gives an invalid (None) value, not a String value holding null.
            // HasValue then stays false, and ValueAsString never returns null.
            if (value == null)
            {
                paramType = StorageType.None;
                paramValue = null;
            }
            else
            {
                paramType = StorageType.String;
                paramValue = value;
            }

            unit = null;
        }

        /// <summary>
        /// Class constructor - Creates a parameter value from an element id.
        /// </summary>
        /// <param name="value"></param>
        public ParameterValue(ElementId value)
        {
            // Same rule as for strings: a null id yields a None value.
            if (value == null)
            {
                paramType = StorageType.None;
                paramValue = null;
            }
            else
            {
                paramType = StorageType.ElementId;
                paramValue = value;
            }

            unit = null;
        }

        /// <summary>
        /// HasValue is true if this parameter value is valid, i.e,
        /// if this parameter value was initialized upon a valid value. A
        /// parameter value is valid if it was not created with type
        /// StorageType.None and the value passed to the constructor is not null.
        /// </summary>
        public bool HasValue => paramType != StorageType.None;

        /// <summary>
        /// ValueType stores the type of value of this parameter value and will
        /// qualify the ValueAsX properties.
        /// </summary>
        public StorageType ValueType => paramType;

        /// <summary>
        /// Value returns the parameter value as an object instance.
        /// </summary>
        public object Value => paramValue;

        /// <summary>
        /// ValueAsDouble returns the value as a double.
        /// ValueType needs to be a valid parameter value type
        /// (i.e., ValueType == StorageType.Double).
        /// </summary>
        public double ValueAsDouble
        {
            get
            {
                if (paramType != StorageType.Double)
                {
                    throw new System.InvalidOperationException("Invalid value type");
                }

                // The type check above ensures the boxed object is a double, so this unboxing cast
                // cannot fail.
                return (double)paramValue;
            }
        }

        /// <summary>
        /// ValueAsInteger returns the value as an integer.
        /// ValueType needs to be a valid parameter value type
        /// (i.e., ValueType == StorageType.Integer).
        /// </summary>
        public int ValueAsInteger
        {
            get
            {
                if (paramType != StorageType.Integer)
                {
                    throw new System.InvalidOperationException("Invalid value type");
                }

                return (int)paramValue;
            }
        }

        /// <summary>
        /// ValueAsString returns the value as a string.
        /// ValueType needs to be a valid parameter value type
        /// (i.e., ValueType == StorageType.String).
        /// </summary>
        public string ValueAsString
        {
            get
            {
                if (paramType != StorageType.String)
                {
                    throw new System.InvalidOperationException("Invalid value type");
                }

                return paramValue as string;
            }
        }

        /// <summary>
        /// ValueAsElementId returns the value as an element id.
        /// ValueType needs to be a valid parameter value type
        /// (i.e., ValueType == StorageType.ElementId).
        /// </summary>
        public ElementId ValueAsElementId
        {
            get
            {
                if (paramType != StorageType.ElementId)
                {
                    throw new System.InvalidOperationException("Invalid value type");
                }

                return paramValue as ElementId;
            }
        }

        /// <summary>
        /// Unit for a double parameter value, possibly null.
        /// </summary>
        public ForgeTypeId Unit => unit;

        /// <summary>
        /// Equality comparison operator for objects of ParameterValue type.
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns>True if both object are equal</returns>
        public static bool operator ==(ParameterValue o1, ParameterValue o2)
        {
            // The same instance, or two nulls, are equal. A null left side with a non-null right
            // side is not equal. A null right side is handled inside Equals.
            if (ReferenceEquals(o1, o2))
            {
                return true;
            }

            if (ReferenceEquals(o1, null))
            {
                return false;
            }

            return o1.Equals(o2);
        }

        /// <summary>
        /// Inequality comparison operator for objects of ParameterValue type.
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns>True if both object are not equal</returns>
        public static bool operator !=(ParameterValue o1, ParameterValue o2)
        {
            // Kept as the exact negation of ==, including the null cases.
            if (ReferenceEquals(o1, o2))
            {
                return false;
            }

            if (ReferenceEquals(o1, null))
            {
                return true;
            }

            return !o1.Equals(o2);
        }

        /// <summary>
        /// AreAlmostEqual compares two ParameterValue objects like the Equals()
        /// method, but using a less accurate comparison for double values.
        /// Double values less that the epsilon parameter are evaluated as equals.
        /// </summary>
        /// <param name="o1">ParameterValue</param>
        /// <param name="o2">ParameterValue</param>
        /// <returns>True if both ParameterValue objects are almost equals</returns>
        public static bool AreAlmostEqual(ParameterValue o1, ParameterValue o2)
        {
            // Uses the shared CYRALIAConnectConsts.Eps tolerance; call the overload with epsilon
            // to use another tolerance.
            return AreAlmostEqual(o1, o2, CYRALIAConnectConsts.Eps);
        }

        /// <summary>
        /// AreAlmostEqual compares two ParameterValue objects like the Equals()
        /// method, but using a less accurate comparison for double values.
        /// Double value differences less that the epsilon parameter are
        /// evaluated as equals.
        /// </summary>
        /// <param name="o1">ParameterValue</param>
        /// <param name="o2">ParameterValue</param>
        /// <param name="epsilon">Double comparison accuracy</param>
        /// <returns>True if both ParameterValue objects are almost equals</returns>
        public static bool AreAlmostEqual(ParameterValue o1, ParameterValue o2,
            double epsilon)
        {
            // Nulls are handled as in the == operator, so two null references count as almost
            // equal.
            if (ReferenceEquals(o1, o2))
            {
                return true;
            }

            if (ReferenceEquals(o1, null))
            {
                return false;
            }

            return o1.IsAlmostEqual(o2, epsilon);
        }

        /// <summary>
        /// Creates a ParameterValue from a parameter.
        /// </summary>
        /// <param name="param">Parameter</param>
        /// <returns>ParameterValue</returns>
        public static ParameterValue FromParameter(Autodesk.Revit.DB.Parameter param)
        {
            // A null parameter throws. A parameter without a value, or with a storage type not
            // listed below, returns null rather than a None ParameterValue.
            if (param == null)
            {
                throw new ArgumentException("param is null");
            }

            if (!param.HasValue)
            {
                return null;
            }

            switch (param.StorageType)
            {
                case StorageType.Integer:
                    return new ParameterValue(param.AsInteger());

                case StorageType.Double:
                    // The double is stored without a unit, so Unit is null for values read this
                    // way.
                    return new ParameterValue(param.AsDouble());

                case StorageType.String:
                    // If AsString returns null, the string constructor turns it into a None value
                    // instead of returning null.
                    return new ParameterValue(param.AsString());

                case StorageType.ElementId:
                    return new ParameterValue(param.AsElementId());

                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Equals compares this parameter value with the specified one.
        /// </summary>
        /// <param name="o">ParameterValue object to compare.</param>
        /// <returns>True if both parameter values are equal</returns>
        public bool Equals(ParameterValue o)
        {
            if (ReferenceEquals(this, o))
            {
                return true;
            }

            if (ReferenceEquals(o, null))
            {
                return false;
            }

            // Values of different storage types are never equal, e.g. Integer 1 and Double 1.0.
            // This check also stops the ValueAsX getters below from throwing.
            if (paramType != o.paramType)
            {
                return false;
            }

            switch (paramType)
            {
                // Two invalid values are equal to each other.
                case StorageType.None:
                    return true;

                case StorageType.Double:
                    // Exact comparison; use IsAlmostEqual for computed doubles.
                    return ValueAsDouble == o.ValueAsDouble;

                case StorageType.Integer:
                    return ValueAsInteger == o.ValueAsInteger;

                case StorageType.String:
                    return ValueAsString == o.ValueAsString;

                case StorageType.ElementId:
                    return ValueAsElementId == o.ValueAsElementId;

                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Equals compares this parameter value with the specified
        /// one.
        /// </summary>
        /// <param name="o">Object to compare.</param>
        /// <returns>True if both parameter values are equal</returns>
        public override bool Equals(object o)
        {
            if (o == null)
            {
                return false;
            }

            // Requires an exact runtime type match, so an instance of a derived class never equals
            // a plain ParameterValue through this overload.
            if (GetType() != o.GetType())
            {
                return false;
            }

            return Equals((ParameterValue)o);
        }

        /// <summary>
        /// IsAlmostEqual compares two ParameterValue objects like the Equals()
        /// method, but using a less accurate comparison for double values.
        /// Double values less that the epsilon parameter are evaluated as equals.
        /// </summary>
        /// <param name="o">ParameterValues</param>
        /// <returns>True if both ParameterValue objects are almost equals</returns>
        public bool IsAlmostEqual(ParameterValue o)
        {
            return IsAlmostEqual(o, CYRALIAConnectConsts.Eps);
        }

        /// <summary>
        /// IsAlmostEqual compares two ParameterValue objects like the Equals()
        /// method, but using a less accurate comparison for double values.
        /// Double value differences less that the epsilon parameter are
        /// evaluated as equals.
        /// </summary>
        /// <param name="o">ParameterValue</param>
        /// <param name="epsilon">Double comparison accuracy</param>
        /// <returns>True if both ParameterValue objects are almost equals</returns>
        public bool IsAlmostEqual(ParameterValue o, double epsilon)
        {
            if (ReferenceEquals(this, o))
            {
                return true;
            }

            if (ReferenceEquals(o, null))
            {
                return false;
            }

            if (paramType != o.paramType)
            {
                return false;
            }

            switch (paramType)
            {
                case StorageType.None:
                    return true;

                case StorageType.Double:
                    // Strict less-than: with epsilon 0.001, the values 1.0 and 1.0005 match but
                    // 1.0 and 1.002 do not. An epsilon of zero or less never matches.
                    return Math.Abs(ValueAsDouble - o.ValueAsDouble) < epsilon;

                case StorageType.Integer:
                    return ValueAsInteger == o.ValueAsInteger;

                case StorageType.String:
                    return ValueAsString == o.ValueAsString;

                case StorageType.ElementId:
                    return ValueAsElementId == o.ValueAsElementId;

                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// GetHashCode returns the hash code for this instance.
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Hashes only the stored value, which fits Equals: equal values give equal hashes, and
            // None always hashes to 0. Values that are only almost equal may hash differently, so
            // hash-based collections use exact equality.
            switch (paramType)
            {
                case StorageType.Double:
                    return (ValueAsDouble).GetHashCode();

                case StorageType.Integer:
                    return (ValueAsInteger).GetHashCode();

                case StorageType.String:
                    return ValueAsString.GetHashCode();

                case StorageType.ElementId:
                    return ValueAsElementId.GetHashCode();

                case StorageType.None:
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns a string representation of this instance.
        /// </summary>
        /// <returns>String representation</returns>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("ParameterValue (");
            switch (paramType)
            {
                case StorageType.Double:
                    builder.Append("Type: Double, Value: ");
                    builder.Append(ValueAsDouble);
                    break;

                case StorageType.Integer:
                    builder.Append("Type: Int, Value: ");
                    builder.Append(ValueAsInteger);
                    break;

                case StorageType.String:
                    builder.Append("Type: String, Value: ");
                    builder.Append(ValueAsString);
                    break;

                case StorageType.ElementId:
                    builder.Append("Type: ElementId, Value: ");
                    // ElementId values are written through ElemId.ValueToStr rather than
                    // ElementId.ToString.
                    builder.Append(ElemId.ValueToStr(ValueAsElementId));
                    break;

                case StorageType.None:
                    builder.Append("Type: None");
                    break;
            }
            builder.Append(")");

            return builder.ToString();
        }
    }
}
