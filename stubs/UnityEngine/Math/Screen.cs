// Stand-in for Unity's Screen, Resolution and FullScreenMode (UnityEngine): a 1920x1080 display whose
// resolution/fullscreen settings are held as data.
using System;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution : IEquatable<Resolution>
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public bool Equals(Resolution o) => width == o.width && height == o.height && refreshRate == o.refreshRate;
        public override bool Equals(object obj) => obj is Resolution r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(width, height, refreshRate);
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        static readonly Resolution[] s_Resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get => fullScreenMode != FullScreenMode.Windowed; set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        /// <summary>
        /// The DPI is a fixed 96 here. Unity reports the display's real DPI, or 0 when it is
        /// unknown.
        /// </summary>
        public static float dpi => 96f;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => (Resolution[])s_Resolutions.Clone();

        /// <summary>
        /// Width and height change at once here. Unity applies a resolution switch only when the
        /// current frame finishes.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w; height = h; fullScreen = fullscreen;
        }
        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w; height = h; fullScreenMode = mode;
        }
    }
}
