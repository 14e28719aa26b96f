/*
 * Carries an origin point, a host face normal, an X direction and a project Connector together;
 * each value is set only by the constructor, because every property's setter is private.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Common
{
    public class ConnectorDataByInstanceCS
    {
        public ConnectorDataByInstanceCS(XYZ originIn, XYZ hostFaceNormalIn, XYZ xDirIn, Connector projectConnectorIn)
        {
            Origin = originIn;
            HostFaceNormal = hostFaceNormalIn;
            XDir = xDirIn;
            ProjectConnector = projectConnectorIn;
        }

        public XYZ Origin { get; private set; }

        public XYZ HostFaceNormal { get; private set; }

        public XYZ XDir { get; private set; }

        public Connector ProjectConnector { get; private set; }
    }
}
