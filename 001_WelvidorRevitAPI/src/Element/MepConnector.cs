/*
 * Declares a public class that holds no state and offers only a parameterless constructor.
 */
namespace Welvidor.RevitAPI.Element
{
    public class MepConnector
    {
        public MepConnector() { }
    }
}
