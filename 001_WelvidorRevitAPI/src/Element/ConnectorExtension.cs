/*
 * Extension methods that read a Revit Connector: its perimeter from its profile shape, an MEP
 * system classification taken from the system type of its domain, and a test against a set of
 * connector type flags. The methods share no state.
 */
using Autodesk.Revit.DB;
using System;

namespace Welvidor.RevitAPI.Element
{
    public static class ConnectorExtension
    {
        /// <summary>
        /// Gets connector perimeter length
        /// </summary>
        public static double Perimeter(this Connector con)
        {
            if (con == null || !con.IsValidObject)
            {
                throw new ArgumentException("Null or invalid connector");
            }

            if (con.Shape == ConnectorProfileType.Round)
            {
                return con.Radius * 2 * Math.PI;
            }
            else if (con.Shape == ConnectorProfileType.Invalid)
            {
                return 0;
            }
            else
            {
                // Any shape other than Round or Invalid uses the rectangle formula, e.g. width 1
                // and height 0.5 give 3.
                return 2 * con.Width + 2 * con.Height;
            }
        }


        /// <summary>
        /// Returns system MEP classification for connector 
        /// </summary>
        public static MEPSystemClassification SystemClassification(this Connector c)
        {
            // Stays 0 for domains other than HVAC, piping and electrical.
            int sysType = 0;
            if (c.Domain == Domain.DomainHvac)
            {
                sysType = (int) c.DuctSystemType;
            }
            else if (c.Domain == Domain.DomainPiping)
            {
                sysType = (int) c.PipeSystemType;
            }
            else if (c.Domain == Domain.DomainElectrical)
            {
                sysType = (int) c.ElectricalSystemType;
            }

            // The integer is cast with no range check.
            return (MEPSystemClassification) sysType;
        }

        /// <summary>
        /// Returns true if connector is of given connector type
        /// </summary>
        /// <param name="c"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static bool IsTypeOf(this Connector c, ConnectorType ct)
        {
            // True when every bit of the connector's type is set in ct, so ct may combine several
            // types.
            return ct.HasFlag(c.ConnectorType);
        }
    }
}
