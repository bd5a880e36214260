/*
 * Reports whether the Connectivity plugin currently sees any network connection.
 */
using Plugin.Connectivity;

namespace Calvatro
{
    public class clFunctions
    {
        public bool phone_connected()
        {
            return CrossConnectivity.Current.IsConnected;
        }
    }
}
