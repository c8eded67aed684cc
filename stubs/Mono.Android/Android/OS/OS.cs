// Stands in for the Android platform (Mono.Android): the system's version (Android 13) and the free space of a folder's disk.
using System.IO;

namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public enum BuildVersionCodes
    {
        Froyo = 8,
        N = 24,
        Tiramisu = 33
    }

    public class StatFs : Java.Lang.Object
    {
        private readonly DriveInfo _drive;

        public StatFs(string path) => _drive = new DriveInfo(Path.GetFullPath(path));

        public long BlockSizeLong => 4096;

        public long AvailableBlocksLong => _drive.AvailableFreeSpace / BlockSizeLong;
    }
}
