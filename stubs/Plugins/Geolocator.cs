// Stand-in for Plugin.Geolocator (a device plugin no registry here serves): the device stands at a
// fixed position read from the setting CALVATRO_POSITION ("lat,lon"); CALVATRO_POSITION=off
// turns location services off; CALVATRO_POSITION=none: no fix arrives, so the request times out (cancelled).
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;

    public class CrossGeolocator : IGeolocator
    {
        public static IGeolocator Current { get; } = new CrossGeolocator();

        static string Setting => Environment.GetEnvironmentVariable("CALVATRO_POSITION") ?? "28.6139,77.2090";

        public double DesiredAccuracy { get; set; }
        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => Setting != "off";

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (!IsGeolocationEnabled)
                return Task.FromResult<Position>(null);
            if (Setting == "none")
                return Task.FromCanceled<Position>(new CancellationToken(true));
            var parts = Setting.Split(',');
            return Task.FromResult(new Position
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            });
        }
    }
}
