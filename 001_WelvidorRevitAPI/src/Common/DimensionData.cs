/*
 * Describes a connector cross-section as either a round diameter or a rectangular width and
 * height, plus an Invalid all-zero form. The MM properties read the stored values as Revit
 * internal length. Equality and hashing go through the rounded ToString text, but CompareTo orders
 * by area, so two sizes can compare as 0 and still be unequal. DimensionDataComparer orders by
 * width then height instead, and DimensionExtent pairs a size with a length.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Common
{
    public class DimensionData : IComparable<DimensionData>
    {
        /// <summary>
        /// Each measure counts as zero in IsZero when it is below this threshold, and negative
        /// values count as zero too.
        /// </summary>
        private const Double TOLERANCE = 1e-05;

        private Double diameter;
        private Double width;
        private Double height;
        private Autodesk.Revit.DB.ConnectorProfileType shape;

        /// <summary>
        /// Backs ZeroDimension: every measure is 0 and the shape is Invalid, so Perimeter, Min and
        /// Max throw on it.
        /// </summary>
        private DimensionData()
        {
            this.diameter = 0;
            this.width = 0;
            this.height = 0;
            this.shape = Autodesk.Revit.DB.ConnectorProfileType.Invalid;
        }

        /// <summary>
        /// A round size leaves width and height at 0, and a rectangular one leaves diameter at 0;
        /// the comparer and SwapCopy depend on these zeros.
        /// </summary>
        public DimensionData(Double diam)
        {
            this.diameter = diam;
            this.shape = Autodesk.Revit.DB.ConnectorProfileType.Round;
        }

        public DimensionData(Double w, Double h)
        {
            this.width = w;
            this.height = h;
            this.shape = Autodesk.Revit.DB.ConnectorProfileType.Rectangular;
        }

        /// <summary>
        /// Copies all four fields, so a later Swap on the copy leaves the source unchanged.
        /// </summary>
        public DimensionData(DimensionData dim)
        {
            this.width = dim.width;
            this.height = dim.height;
            this.diameter = dim.diameter;
            this.shape = dim.shape;
        }

        public static DimensionData ZeroDimension
        {
            get
            {
                return new DimensionData();
            }
        }

        public Double Diameter
        {
            get
            {
                return this.diameter;
            }
        }

        public Double Width
        {
            get
            {
                return this.width;
            }
        }

        public Double Height
        {
            get
            {
                return this.height;
            }
        }

        public Int32 DiameterMM
        {
            // Converts from internal feet and rounds to the nearest millimetre: 0.5 ft is 152.4
            // mm, which gives 152.
            get { return (Int32)Math.Round(UnitUtils.ConvertFromInternalUnits(this.diameter, UnitTypeId.Millimeters)); }
        }

        public Int32 WidthMM
        {
            get { return (Int32)Math.Round(UnitUtils.ConvertFromInternalUnits(this.width, UnitTypeId.Millimeters)); }
        }

        public Int32 HeightMM
        {
            get { return (Int32)Math.Round(UnitUtils.ConvertFromInternalUnits(this.height, UnitTypeId.Millimeters)); }
        }

        public Double Perimeter
        {
            get
            {
                if (Shape == Autodesk.Revit.DB.ConnectorProfileType.Invalid) throw new InvalidOperationException("Shape is invalid thus can't calculate perimeter.");

                var p = 0d;
                if (this.IsRound())
                {
                    // A round size gives πd; a rectangular one gives 2W+2H, so 0.3 by 0.5 gives
                    // 1.6.
                    p = this.Diameter * Math.PI;
                }
                else
                {
                    p = 2 * this.Width + 2 * this.Height;
                }

                return p;
            }
        }

        public Boolean IsRectangle
        {
            get
            {
                return this.Shape == Autodesk.Revit.DB.ConnectorProfileType.Rectangular;
            }
        }

        public Autodesk.Revit.DB.ConnectorProfileType Shape
        {
            get
            {
                return this.shape;
            }
        }

        public Boolean IsZero
        {
            get
            {
                return this.diameter < TOLERANCE && this.width < TOLERANCE && this.height < TOLERANCE;
            }
        }

        public double Min
        {
            get
            {
                if (Shape == Autodesk.Revit.DB.ConnectorProfileType.Round)
                {
                    return Diameter;
                }

                if (Shape == Autodesk.Revit.DB.ConnectorProfileType.Rectangular)
                {
                    return Math.Min(Width, Height);
                }
                // Only Round and Rectangular are handled here and in Max, so the Invalid shape of
                // ZeroDimension throws.
                throw new InvalidOperationException("Shape is not set or is not supported");
            }
        }

        public double Max
        {
            get
            {
                if (Shape == Autodesk.Revit.DB.ConnectorProfileType.Round)
                {
                    return Diameter;
                }

                if (Shape == Autodesk.Revit.DB.ConnectorProfileType.Rectangular)
                {
                    return Math.Max(Width, Height);
                }
                throw new InvalidOperationException("Shape is not set or is not supported");
            }
        }

        public Double Area()
        {
            var area = 0d;
            // An Invalid shape gives 0 here instead of throwing as Perimeter does; a round
            // diameter of 0.2 gives π/4·0.04 ≈ 0.0314.
            if (this.shape == Autodesk.Revit.DB.ConnectorProfileType.Round)
            {
                area = Math.PI / 4 * this.Diameter * this.Diameter;
            }
            else if (this.shape != Autodesk.Revit.DB.ConnectorProfileType.Invalid)
            {
                area = this.Width * this.Height;
            }

            return area;
        }

        /// <summary>
        /// Builds a new instance with each measure converted from current to target units; an
        /// Invalid size gives a fresh ZeroDimension.
        /// </summary>
        public DimensionData Converted(ForgeTypeId current, ForgeTypeId target)
        {
            if (this.shape == Autodesk.Revit.DB.ConnectorProfileType.Round)
            {
                var d = UnitUtils.Convert(this.Diameter, current, target);

                return new DimensionData(d);
            }

            if (this.shape != Autodesk.Revit.DB.ConnectorProfileType.Invalid)
            {
                var w = UnitUtils.Convert(this.Width, current, target);
                var h = UnitUtils.Convert(this.Height, current, target);

                return new DimensionData(w, h);
            }

            return DimensionData.ZeroDimension;
        }

        /// <summary>
        /// Exchanges width and height in place and leaves diameter and shape unchanged, so a round
        /// size shows no change.
        /// </summary>
        public void Swap()
        {
            var keep = this.height;
            this.height = this.width;
            this.width = keep;
        }

        /// <summary>
        /// Always builds a Rectangular copy, even from a round size, whose zero sides give 0x0.
        /// </summary>
        public DimensionData SwapCopy()
        {
            return new DimensionData(this.height, this.width);
        }

        /// <summary>
        /// Adds val to each side of a rectangle, so 0.3x0.5 enlarged by 0.1 gives 0.4x0.6; any
        /// other shape, Invalid included, comes back Round with val added to the diameter.
        /// </summary>
        public DimensionData EnlargeCopy(double val)
        {
            if (this.IsRectangle)
            {
                return new DimensionData(this.width + val, this.height + val);
            }
            else
            {
                return new DimensionData(this.diameter + val);
            }
        }

        /// <summary>
        /// Compares by text against dim with its sides exchanged, so 0.5x0.3 counts as swapped
        /// against 0.3x0.5, and a square counts as swapped against itself.
        /// </summary>
        public Boolean IsSwapped(DimensionData dim)
        {
            var swapped = dim.SwapCopy();
            if (this.Equals(swapped)) return true;
            return false;
        }

        /// <summary>
        /// Orders by Area only, and a null argument gives -1. Equal areas give 0 even across
        /// shapes, as 2x8 and 4x4 both have area 16.
        /// </summary>
        public virtual Int32 CompareTo(DimensionData size)
        {
            if (size == null)
            {
                return -1;
            }

            if (this.IsBiggerThan(size))
            {
                return 1;
            }

            if (size.IsBiggerThan(this))
            {
                return -1;
            }

            return 0;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is DimensionData dim))
            {
                return false;
            }
            // Values that agree to five decimals are equal, a round size never equals a
            // rectangular one, and ZeroDimension equals a 0 by 0 rectangle because both print 0x0.
            return this.ToString().Equals(dim.ToString());
        }

        public override int GetHashCode()
        {
            // Hashes the same text that Equals compares, so equal instances share a hash code.
            return this.ToString().GetHashCode();
        }

        public Boolean IsBiggerThan(DimensionData otherSize)
        {
            if (this.Area() > otherSize.Area()) return true;
            else return false;
        }
        /// <summary>
        /// Return true if diameter is size.
        /// If size is not round false is returned
        /// </summary>
        public Boolean IsRound()
        {
            if (this.shape == Autodesk.Revit.DB.ConnectorProfileType.Round)
            {
                return true;
            }
            return false;
        }

        public override String ToString()
        {
            if (this.shape == Autodesk.Revit.DB.ConnectorProfileType.Round)
            {
                // Prints the diameter to five decimals for a round size; every other shape,
                // Invalid included, prints width x height, such as 0.3x0.5, formatted in the
                // current culture.
                return Convert.ToString(Math.Round(this.diameter, 5));
            }
            else
            {
                String res = Convert.ToString(Math.Round(this.width, 5));
                res += "x";
                res += Convert.ToString(Math.Round(this.height, 5));
                return res;
            }
        }
    }

    /// <summary>
    /// Orders by Width, then by Height, except that two round sizes fall back to the area order of
    /// CompareTo.
    /// </summary>
    public sealed class DimensionDataComparer : IComparer<DimensionData>, IComparer
    {
        public DimensionDataComparer()
        {
        }

        public int Compare(object a, object b)
        {
            // Arguments that are not DimensionData fail this cast with InvalidCastException.
            DimensionData dim1 = (DimensionData)a;
            DimensionData dim2 = (DimensionData)b;

            return this.Compare(dim1, dim2);
        }

        public int Compare(DimensionData a, DimensionData b)
        {
            if (a.IsRound() && b.IsRound())
            {
                return a.CompareTo(b);
            }

            // A round size has Width 0, so it sorts ahead of any rectangle with a positive width.
            var result = a.Width.CompareTo(b.Width);
            if (result == 0)
            {
                result = a.Height.CompareTo(b.Height);
                return result;
            }
            else
            {
                return result;
            }
        }
    }

    public struct DimensionExtent
    {
        public DimensionExtent(DimensionData dim, Double l)
        {
            if (dim == null) throw new ArgumentNullException(nameof(dim));
            this.Length = l;
            this.Dimensions = dim;
        }

        public static DimensionExtent ZeroDimension
        {
            get
            {
                return new DimensionExtent(DimensionData.ZeroDimension, 0);
            }
        }

        public DimensionData Dimensions { get; }

        public Double Length { get; }

        /// <summary>
        /// In default(DimensionExtent) Dimensions is null, but Length is 0, so || short-circuits
        /// and this still returns true.
        /// </summary>
        public Boolean IsZero() => this.Length == 0 || this.Dimensions.IsZero;
    }
}
