using System.Collections.Generic;
using System.Linq;
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Welvidor.RevitAPI.Common;


namespace Welvidor.RevitAPI.Element
{

    /// <summary>
    /// Helper class to manage the centralized usage of ElementId class
    ///
    /// Useful for supporting 64-bit and 32-bit element ids at the same time
    /// </summary>
    public static class ElemId
    {
        /// <summary>
        /// Set by the first value that passes through Create or GetValue. Once it is set, test mode
        /// can no longer be enabled.
        /// </summary>
        private static bool started = false;
        private static bool testMode = false;

        /// <summary>
        /// Create element id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ElementId Create(long id)
        {
            // In test mode a positive id arrives shifted by 100000000000 and is shifted back here
            // before the ElementId is built.
            id = ProcessValueFromClient(id);

            return new ElementId(id);
        }

        /// <summary>
        /// Get element id value as 64bit integer
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static long GetValue(this ElementId id)
        {
            if (id == null)
                throw new ArgumentException("id is null");

            // In test mode a positive id is shifted up before it reaches the caller.
            return ProcessValueForClient(id.Value);
        }

        /// <summary>
        /// Get element id value as 64bit integer, nullable
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static long? GetValueOrNull(ElementId id)
        {
            if (id == null)
                return null;

            return GetValue(id);
        }

        /// <summary>
        /// Gets value or revit invalid id value if null
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static long GetValueOrInvalid(ElementId id)
        {
            var value = GetValueOrNull(id);
            if (value == null)
            {
                // The invalid id also goes through GetValue, so it also marks the class as
                // started.
                return GetValue(ElementId.InvalidElementId);
            }

            return value.GetValueOrDefault();
        }

        /// <summary>
        /// Returns true if element id is valid
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsValid(ElementId id)
        {
            if (id == null)
                throw new ArgumentException("id is null");

            return id != ElementId.InvalidElementId;
        }

        /// <summary>
        /// Returns true if element id is zero or invalid
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsNullOrInvalid(ElementId id)
        {
            // Unlike IsValid, null is treated as invalid here rather than throwing.
            if (id == null) return true;
            if (id == ElementId.InvalidElementId) return true;

            return false;
        }

        /// <summary>
        /// Get element id value as string
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string ValueToStr(ElementId id)
        {
            if (id == null)
                throw new ArgumentException("id is null");

            return GetValue(id).ToString();
        }

        /// <summary>
        /// Get element id value as string, nullable
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string ValueToStrOrNull(ElementId id)
        {
            if (id != null)
                return GetValue(id).ToString();

            return null;
        }

        /// <summary>
        /// Create element id for 32bit revit DB class call
        ///
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ElementId Create32(int id)
        {
            // In test mode this throws, so any test that reaches a 32-bit helper fails.
            Register32BitFunctionCall();   // call just to test


            // This skips ProcessValueFromClient: there is no test shift, and started is not set.
            return new ElementId((long) id);
        }

        /// <summary>
        /// Get element id value as builtin category DB enum
        ///
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static BuiltInCategory GetCategoryValue(this ElementId id)
        {
            // The cast does not check enum membership. A null id throws ArgumentException through
            // GetValue.
            return (BuiltInCategory) GetValue(id);
        }

        /// <summary>
        /// Get element id value as builtin category DB enum, nullable
        /// 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static BuiltInCategory? GetCategoryValueOrNull(this ElementId id)
        {
            if (id == null)
                return null;

            return GetCategoryValue(id);
        }

        /// <summary>
        /// Get element id value as builtin category DB enum, default on null
        /// 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static BuiltInCategory GetCategoryValueOrInvalid(ElementId id)
        {
            // A null id, or an element with no category, yields BuiltInCategory.INVALID.
            return GetCategoryValueOrNull(id).GetValueOrDefault(BuiltInCategory.INVALID);
        }


        /// <summary>
        /// Get element id value as 32 bit integer
        ///
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int GetCategoryValue32(ElementId id)
        {
            Register32BitFunctionCall();   // call just to test

            return ConvertTo32(GetValue(id));
        }

        /// <summary>
        /// Converts BuiltInCategory enum value to integer and checks whether value builtin category value
        /// </summary>
        public static int GetBuiltInCategoryValueInt(ElementId id)
        {
            var cat = GetCategoryValue(id);
            // Values that cast but are not declared enum members are rejected here instead of
            // being passed on as an int.
            if (!EnumValues<BuiltInCategory>.Contains(cat))
                throw new InvalidOperationException($"Value is not a member of BuiltInCategory enum ({(int) cat})");

            return (int) cat;
        }


        /// <summary>
        /// Convert element id value to 32-bit
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int ConvertTo32(long value)
        {
            Register32BitFunctionCall();   // call just to test

            // Convert.ToInt32 throws OverflowException for values outside the int range instead of
            // truncating them.
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Convert enumerable containing 64-bit element id values to 32-bit
        ///
        /// IMPORTANT NOTE: only use this conversion for backwards-compatibility with Revit API,
        /// where signature does not support 64-bit element ids.
        /// If Revit API supports 64-bit element ids for given method, utilize 64bit element id value
        /// instead.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static IEnumerable<int> ConvertTo32(IEnumerable<long> values)
        {
            // Only the null check and this call run eagerly. Each element is converted lazily when
            // the result is enumerated.
            Register32BitFunctionCall();   // call just to test

            if (values == null) throw new ArgumentException("values is null");
            return values.Select(v => ConvertTo32(v));
        }

        /// <summary>
        /// Convert enumerable containing 64-bit element id values to 32-bit List
        ///
        /// IMPORTANT NOTE: only use this conversion for backwards-compatibility with Revit API,
        /// where signature does not support 64-bit element ids.
        /// If Revit API supports 64-bit element ids for given method, utilize 64bit element id value
        /// instead.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static List<int> ConvertTo32List(IEnumerable<long> values)
        {
            Register32BitFunctionCall();   // call just to test

            // Building the list forces the lazy conversion, so any overflow surfaces here.
            return new List<int>(ConvertTo32(values));
        }


        /// <summary>
        /// Converts 64-bit element id value to 32-bit for builtin category revit api
        /// use for catergory ids of built in category
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int ConvertTo32Cat(long value)
        {
            Register32BitFunctionCall();   // call just to test

            return ConvertTo32(value);
        }

        /// <summary>
        /// Convert integer to 64-bit
        ///
        /// Might look stupid, but helps the transition greatly as we can invisibly introduce
        /// transition layers between revit api calls and client code
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static long ConvertTo64(int value)
        {
            Register32BitFunctionCall();   // call just to test

            return value;
        }

        /// <summary>
        /// Convert enumerable containing 32-bit element id values to 64-bit
        ///
        /// IMPORTANT NOTE: assuming values are collected from Revit API calls, which
        /// currently returns 32-bit element id values, even if 64-bit element api is
        /// enabled.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static IEnumerable<long> ConvertTo64(IEnumerable<int> values)
        {
            Register32BitFunctionCall();   // call just to test

            if (values == null) throw new ArgumentException("values is null");
            // The result is lazy, like the 32-bit version. Conversion runs when enumerated.
            return values.Select(v => ConvertTo64(v));
        }

        /// <summary>
        /// Convert enumerable containing 32-bit element id values to 64-bit List
        ///
        /// IMPORTANT NOTE: assuming values are collected from Revit API calls, which
        /// currently returns 32-bit element id values, even if 64-bit element api is
        /// enabled.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static List<long> ConvertTo64List(IEnumerable<int> values)
        {
            Register32BitFunctionCall();   // call just to test

            return new List<long>(ConvertTo64(values));
        }



        /// <summary>
        /// Returns true if at least one element id value was processed
        /// </summary>
        /// <returns></returns>
        public static bool IsStarted()
        {
            return started;
        }


        /// <summary>
        /// Method to enable test mode, without testing anything towards revit
        ///
        /// Test mode emulates 64-bit element id mode by using both 32-bit (integer) element ids
        ///  and 64-bit element ids
        ///
        /// NUnit testing cannot be run properly without revit installation and Revit document,
        /// as such the tests are run mostly without Revit dependencies.
        /// </summary>
        public static void EnableTestMode()
        {
            if (testMode)
                return;

            // Values already handed out would be unshifted while later ones are shifted, so test
            // mode must be chosen before any id is processed.
            if (started)
                throw new InvalidOperationException("Test mode cannot be enabled after ElemId class has already started operating");

            testMode = true;
        }

        /// <summary>
        /// Method returns true if test mode is enabled, false otherwise
        /// </summary>
        /// <returns></returns>
        public static bool IsTestModeEnabled()
        {
            return testMode;
        }


        /// <summary>
        /// Method called when element id value is returned to the client
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static long ProcessValueForClient(long value)
        {
            started = true;

            long result = value;
            if (testMode)
            {
                result = Test.ValueToTestValue(value);
            }

            return result;
        }

        /// <summary>
        /// Method called when element id value is input into the client
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static long ProcessValueFromClient(long value)
        {
            started = true;

            long result = value;
            if (testMode)
            {
                result = Test.ValueFromTestValue(value);
            }

            return result;
        }


        /// <summary>
        /// Method called every time a function support 64-bit element ids is called
        /// </summary>
        private static void Register32BitFunctionCall()
        {
            // Every 32-bit helper calls this, so test mode turns any 32-bit path into an
            // exception.
            if (testMode)
            {
                Test.Report32BitFunction();
            }
        }

        /// <summary>
        /// Static class containing static methods related to testing
        /// </summary>
        private static class Test
        {
            public static long ValueToTestValue(long value)
            {
                // check for overlapping value
                if (value < Int32.MinValue || value > Int32.MaxValue)
                {
                    throw new InvalidOperationException($"Real life 64-bit element id detected. Please record the id reported here, and save this project for testing. Id: {value}");
                }

                // Zero and negative values, such as the invalid id and built-in category ids, are
                // left unshifted so they keep their meaning.
                if (value <= 0)
                    return value;

                return ValueToTest(value);
            }

            public static long ValueFromTestValue(long value)
            {
                if (value <= 0)
                    return value;

                // A positive value still inside the int range was never shifted, which means it
                // passed through a 32-bit conversion on the way.
                CheckTestValue(value);

                return ValueFromTest(value);
            }


            public static void Report32BitFunction()
            {
                throw new InvalidOperationException("TEST: 32-bit ElementId function called -> Code is incompatible with 64-bit element ids.");
            }



            private static long ValueToTest(long value)
            {
                // For example, 42 becomes 100000000042, which is above Int32.MaxValue
                // (2147483647), so any int conversion of it overflows.
                return value + 100000000000;
            }

            private static long ValueFromTest(long value)
            {
                // This is the exact inverse of ValueToTest: 100000000042 becomes 42.
                return value - 100000000000;
            }

            private static void CheckTestValue(long value)
            {
                if (value >= Int32.MinValue && value <= Int32.MaxValue)
                {
                    throw new InvalidOperationException($"TEST: Element id truncation detected. Id: {value}");
                }
            }
        }
    }
}
