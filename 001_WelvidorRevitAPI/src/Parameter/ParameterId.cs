using Autodesk.Revit.DB;
using System;

namespace Welvidor.RevitAPI.Parameter
{
    /// <summary>
    /// The ParameterId class represents a unique revit element parameter identifier.
    /// </summary>
    public class ParameterId : IEquatable<ParameterId>
    {
        /// <summary>
        /// ParameterType represents the type of parameter identifier, where
        /// BuiltIn identifies a Revit BuiltInParameter, Guid identifies a
        /// shared parameter GUID and Name identifies any other parameter by it's
        /// name.
        /// </summary>
        public enum ParameterIdType
        {
            /// <summary>
            /// Invalid parameter identifier
            /// </summary>
            None = 0,

            /// <summary>
            /// Revit BuiltInParameter identifier
            /// </summary>
            BuiltIn,

            /// <summary>
            /// Shared parameter GUID identifier
            /// </summary>
            Guid,

            /// <summary>
            /// Parameter name identifier
            /// </summary>
            Name
        }

        /// <summary>
        /// Both fields are set only in the constructors and never change. The runtime type of id
        /// matches idType: BuiltInParameter, Guid, or string (possibly null for Name).
        /// </summary>
        private ParameterIdType idType;
        private object id;

        /// <summary>
        /// Class constructor - Creates an invalid parameter identifier, with
        /// ParameterIdType.None type.
        /// </summary>
        public ParameterId()
        {
            idType = ParameterIdType.None;
            id = null;
        }

        /// <summary>
        /// Class constructor - Creates a parameter identifier from a BuiltIn
        /// identifier.
        /// </summary>
        /// <param name="id"></param>
        public ParameterId(BuiltInParameter id)
        {
            idType = ParameterIdType.BuiltIn;
            this.id = id;
        }

        /// <summary>
        /// Class constructor - Creates a parameter identifier from a
        /// shared parameter Guid.
        /// </summary>
        /// <param name="guid">Shared parameter guid</param>
        public ParameterId(Guid guid)
        {
            idType = ParameterIdType.Guid;
            id = guid;
        }

        /// <summary>
        /// Class constructor - Creates a parameter identifier from a parameter name.
        /// </summary>
        /// <param name="name">Parameter name</param>
        public ParameterId(string name)
        {
            // A null name is kept as is. Name then reads it as empty, so ids made from null and
            // from "" compare equal and hash alike.
            idType = ParameterIdType.Name;
            id = name;
        }

        /// <summary>
        /// IsValid is true if this parameter identifier is valid, i.e,
        /// if it wasn't created with type ParameterIdType.None.
        /// </summary>
        public bool IsValid => idType != ParameterIdType.None;

        /// <summary>
        /// IdType is the parameter identifier type.
        /// </summary>
        public ParameterIdType IdType => idType;

        /// <summary>
        /// IsBuiltIn is true if the parameter identifier is a BuiltIn identifier.
        /// </summary>
        public bool IsBuiltIn => idType == ParameterIdType.BuiltIn;

        /// <summary>
        /// IsGuid is true if the parameter identifier is a shared parameter guid.
        /// </summary>
        public bool IsGuid => IdType == ParameterIdType.Guid;

        /// <summary>
        /// IsName is true if the parameter identifier is a parameter name.
        /// </summary>
        public bool IsName => idType == ParameterIdType.Name;

        /// <summary>
        /// Returns the BuiltInParameter parameter identifier.
        /// IsBuiltIn needs a valid parameter identifier (i.e., IsValid == true).
        /// </summary>
        public BuiltInParameter BuiltIn =>
            IsBuiltIn
                ? (BuiltInParameter)id
                : throw new System.InvalidOperationException("Invalid parameter type");

        /// <summary>
        /// Returns the shared parameter guid.
        /// IsGuid needs a valid parameter identifier (i.e., IsValid == true).
        /// </summary>
        public Guid Guid =>
            IsGuid
                ? (Guid)id
                : throw new System.InvalidOperationException("Invalid parameter type");

        /// <summary>
        /// Returns the parameter name identifier.
        /// IsName needs a valid parameter identifier (i.e., IsValid == true).
        /// </summary>
        public string Name =>
            IsName
                ? id == null ? string.Empty : (string)id
                : throw new System.InvalidOperationException("Invalid parameter type");

        /// <summary>
        /// Creates a parameter identifier for an arbitrary Parameter.
        /// 
        /// Creates a ParameterId from the parameters Guid or BuiltInParameter.
        /// If the parameter is neither a Guid nor BuiltInParameter a
        /// ParameterId by name is returned.
        /// </summary>
        /// <param name="param">Parameter</param>
        /// <returns>ParameterId</returns>
        public static ParameterId FromParameter(Autodesk.Revit.DB.Parameter param)
        {
            if (param == null)
            {
                throw new ArgumentException("param is null");
            }

            // The shared check comes first, so a shared parameter always gets a Guid id, never a
            // name id.
            if (param.IsShared)
            {
                return new ParameterId(param.GUID);
            }

            Definition? definition = param.Definition;
            if (definition == null)
            {
                // This returns null, not an invalid ParameterId, when the parameter has no
                // definition.
                return null;
            }

            if (definition is InternalDefinition internalDefinition)
            {
                var paramId = internalDefinition.BuiltInParameter;
                // BuiltInParameter.INVALID falls through to the name-based id.
                if (paramId != BuiltInParameter.INVALID)
                {
                    return new ParameterId(paramId);
                }
            }

            return new ParameterId(definition.Name);
        }

        /// <summary>
        /// Creates a ParameterId from a string representation of
        /// itself.
        /// </summary>
        /// <param name="str">Parameter identifier string representation.</param>
        /// <returns>ParameterId</returns>
        public static ParameterId FromString(string str)
        {
            // Null or empty input gives the None id, matching ToString, which returns an empty
            // string for None.
            if (string.IsNullOrEmpty(str))
            {
                return new ParameterId();
            }

            // Exactly one ':' is accepted. A name containing ':' splits into more than two parts
            // and throws.
            var splitStr = str.Split(new[] { ":" }, StringSplitOptions.None);
            if (splitStr == null || splitStr.Length != 2)
            {
                throw new ArgumentException("Invalid string format");
            }

            // Prefixes compare case-sensitively and must match what ToString writes.
            if (splitStr[0] == "builtin")
            {
                // The number is not checked against the defined enum values; any long is accepted.
                if (!long.TryParse(splitStr[1], out long id))
                {
                    throw new ArgumentException("Invalid string format");
                }

                return new ParameterId((BuiltInParameter)id);
            }
            else if (splitStr[0].Equals("guid"))
            {
                // new Guid throws FormatException when the text is not a GUID.
                return new ParameterId(new Guid(splitStr[1]));
            }
            else if (splitStr[0].Equals("name"))
            {
                return new ParameterId(splitStr[1]);
            }

            throw new ArgumentException("Invalid string format");
        }

        /// <summary>
        /// Equality comparison operator for objects of ParameterId type.
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns>True if both object are equal</returns>
        public static bool operator ==(ParameterId o1, ParameterId o2)
        {
            if (ReferenceEquals(o1, o2))
            {
                return true;
            }

            // Reached only when o1 is null and o2 is not.
            if (ReferenceEquals(o1, null))
            {
                return false;
            }

            // Equals returns false when o2 is null.
            return o1.Equals(o2);
        }

        /// <summary>
        /// Inequality comparison operator for objects of ParameterId type.
        /// </summary>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        /// <returns>True if both object are not equal</returns>
        public static bool operator !=(ParameterId o1, ParameterId o2)
        {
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
        /// Equals compares this parameter identifier with the specified
        /// one.
        /// </summary>
        /// <param name="o">ParameterId object to compare.</param>
        /// <returns>True if both parameter identifiers are equal</returns>
        public bool Equals(ParameterId o)
        {
            if (ReferenceEquals(this, o))
            {
                return true;
            }

            if (ReferenceEquals(o, null))
            {
                return false;
            }

            if (IdType != o.IdType)
            {
                return false;
            }

            // Both sides have the same type here.
            switch (IdType)
            {
                case ParameterIdType.None:
                    // All invalid ids are equal to each other.
                    return true;

                case ParameterIdType.BuiltIn:
                    return BuiltIn == o.BuiltIn;

                case ParameterIdType.Guid:
                    return Guid == o.Guid;

                case ParameterIdType.Name:
                    return Name == o.Name;

                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Equals compares this parameter identifier with the specified
        /// one.
        /// </summary>
        /// <param name="o">Object to compare.</param>
        /// <returns>True if both parameter identifiers are equal</returns>
        public override bool Equals(object o)
        {
            if (o == null)
            {
                return false;
            }

            // An exact type match is required, so an instance of a derived type never equals a
            // base instance through this overload.
            if (GetType() != o.GetType())
            {
                return false;
            }

            return Equals((ParameterId)o);
        }

        /// <summary>
        /// GetHashCode returns the hash code for this instance.
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Follows the same switch as Equals, so equal ids always hash alike; every None id
            // hashes to 0.
            switch (IdType)
            {
                case ParameterIdType.BuiltIn:
                    return BuiltIn.GetHashCode();

                case ParameterIdType.Guid:
                    return Guid.GetHashCode();

                case ParameterIdType.Name:
                    return Name.GetHashCode();

                case ParameterIdType.None:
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
            switch (IdType)
            {
                case ParameterIdType.BuiltIn:
                    // The built-in id is written as its numeric value, which FromString parses
                    // back with long.TryParse.
                    return "builtin:" + ((long)BuiltIn).ToString();

                case ParameterIdType.Guid:
                    return "guid:" + Guid.ToString();

                case ParameterIdType.Name:
                    return "name:" + Name;

                case ParameterIdType.None:
                default:
                    return string.Empty;
            }
        }
    }
}
