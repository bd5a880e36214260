// Stand-in for Plugin.Connectivity (a device plugin no registry here serves): the phone is online
// unless the setting CALVATRO_OFFLINE=1 says otherwise.
using System;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public class CrossConnectivity : Abstractions.IConnectivity
    {
        public static bool IsSupported => true;
        public static Abstractions.IConnectivity Current { get; } = new CrossConnectivity();
        public bool IsConnected => Environment.GetEnvironmentVariable("CALVATRO_OFFLINE") != "1";
    }
}
