// Stand-in for Plugin.Media (a device plugin no registry here serves): there is no camera or
// gallery here, so taking or picking a photo returns the file the user names in the setting
// CALVATRO_PHOTO, or null (cancelled) when it names none.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool AllowCropping { get; set; }
        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile
    {
        public string Path { get; set; }
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => PickPhotoAsync();

        public Task<MediaFile> PickPhotoAsync()
        {
            var path = Environment.GetEnvironmentVariable("CALVATRO_PHOTO");
            return Task.FromResult(File.Exists(path) ? new MediaFile { Path = path } : null);
        }
    }
}
