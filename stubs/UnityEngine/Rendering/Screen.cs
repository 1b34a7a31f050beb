// Stand-in for UnityEngine.Screen, Resolution, RefreshRate, DisplayInfo and Display (Unity engine): one 1920x1080 display whose settings are stored.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        private static readonly DisplayInfo s_Display = new DisplayInfo
        {
            name = "Stand-in Display",
            width = 1920,
            height = 1080,
            refreshRate = new RefreshRate { numerator = 60, denominator = 1 }
        };

        private static int s_Width = 1920;
        private static int s_Height = 1080;
        private static FullScreenMode s_Mode = FullScreenMode.FullScreenWindow;
        private static RefreshRate s_Refresh = new RefreshRate { numerator = 60, denominator = 1 };

        public static int width => s_Width;
        public static int height => s_Height;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static FullScreenMode fullScreenMode
        {
            get => s_Mode;
            set => s_Mode = value;
        }

        public static Resolution currentResolution => new Resolution { width = s_Width, height = s_Height, refreshRateRatio = s_Refresh };

        /// <summary>A few common sizes at 60 Hz, plus 1920x1080 at 144 Hz.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                var sixty = new RefreshRate { numerator = 60, denominator = 1 };
                return new[]
                {
                    new Resolution { width = 1280, height = 720, refreshRateRatio = sixty },
                    new Resolution { width = 1600, height = 900, refreshRateRatio = sixty },
                    new Resolution { width = 1920, height = 1080, refreshRateRatio = sixty },
                    new Resolution { width = 1920, height = 1080, refreshRateRatio = new RefreshRate { numerator = 144, denominator = 1 } },
                };
            }
        }

        public static DisplayInfo mainWindowDisplayInfo => s_Display;
        public static Vector2Int mainWindowPosition { get; private set; }

        public static void GetDisplayLayout(List<DisplayInfo> displayLayout)
        {
            displayLayout.Clear();
            displayLayout.Add(s_Display);
        }

        /// <summary>There is only one display; the position is stored and the move is complete at once.</summary>
        public static AsyncOperation MoveMainWindowTo(in DisplayInfo display, Vector2Int position)
        {
            mainWindowPosition = position;
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        }

        /// <summary>
        /// The preferred refresh rate is ignored by this overload in this stub, while Unity uses it
        /// for the new mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
        }

        /// <summary>
        /// The new size and mode apply at once in this stub, while in Unity a resolution change
        /// takes effect at the end of the current frame.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            s_Width = Math.Max(1, width);
            s_Height = Math.Max(1, height);
            s_Mode = fullscreenMode;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreenMode);
            if (preferredRefreshRate > 0)
            {
                s_Refresh = new RefreshRate { numerator = (uint)preferredRefreshRate, denominator = 1 };
            }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, RefreshRate preferredRefreshRate)
        {
            SetResolution(width, height, fullscreenMode);
            if (preferredRefreshRate.denominator != 0)
            {
                s_Refresh = preferredRefreshRate;
            }
        }
    }

    public enum ScreenOrientation
    {
        LandscapeLeft = 3
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public struct RefreshRate : IEquatable<RefreshRate>, IComparable<RefreshRate>
    {
        public uint numerator;
        public uint denominator;

        public double value => denominator == 0 ? 0.0 : (double)numerator / denominator;

        public bool Equals(RefreshRate other) => value == other.value;
        public override bool Equals(object obj) => obj is RefreshRate other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();
        public int CompareTo(RefreshRate other) => value.CompareTo(other.value);
        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public RefreshRate refreshRateRatio;

        public override string ToString() => $"{width} x {height} @ {refreshRateRatio}Hz";
    }

    public struct DisplayInfo : IEquatable<DisplayInfo>
    {
        public ulong handle;
        public int width;
        public int height;
        public RefreshRate refreshRate;
        public string name;

        public bool Equals(DisplayInfo other) => handle == other.handle && width == other.width && height == other.height
            && refreshRate.Equals(other.refreshRate) && name == other.name;

        public override bool Equals(object obj) => obj is DisplayInfo other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(handle, width, height, name);
    }

    public class Display
    {
        private static Display s_Main = new Display();

        public static Display main => s_Main;

        public bool active => true;

        /// <summary>
        /// Both Activate overloads do nothing in this stub, while in Unity they turn on a display,
        /// the second one with the given size and refresh rate.
        /// </summary>
        public void Activate() { }
        public void Activate(int width, int height, RefreshRate refreshRate) { }
    }
}
