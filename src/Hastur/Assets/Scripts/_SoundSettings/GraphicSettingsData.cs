/*
 * Holds the player's graphics choices as serializable fields and builds the list of selectable
 * screen resolutions from what the display reports. GetDefaultSetting uses that list to pick the
 * largest-width entry as the default size and stores both the size and its index into the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Options
{
    [Serializable]
    public class GraphicSettingsData
    {
        public bool isFullScreen;
        public bool isVSync;
        public float brightness;
        public int indexResolution;
        public int screenWidth;
        public int screenHeight;


        private static Resolution[] resolutions;
        /// <summary>
        /// Reduces Screen.resolutions to one entry per width and height, keeping the highest
        /// refresh rate for each size, then sorts by width ascending; e.g. 1920x1080@60,
        /// 1280x720@60 and 1920x1080@144 become [1280x720@60, 1920x1080@144].
        /// </summary>
        public static Resolution[] getResolutions
        {
            get
            {
                if (resolutions == null || resolutions.Length != 0)
                {
                    Resolution[] allResolutions = Screen.resolutions;
                    List<Resolution> choosedResolutions = new List<Resolution>(allResolutions.Length);

                    foreach (Resolution resolution in allResolutions)
                    {
                        Resolution choosedResolution = resolution;
                        foreach (Resolution otherResolution in allResolutions)
                        {
                            if (choosedResolution.width == otherResolution.width && choosedResolution.height == otherResolution.height && otherResolution.refreshRate > choosedResolution.refreshRate)
                                choosedResolution = otherResolution;
                        }

                        if (!choosedResolutions.Contains(choosedResolution))
                            choosedResolutions.Add(choosedResolution);
                    }
                    
                    choosedResolutions.Sort((Resolution a, Resolution b) => { return a.width.CompareTo(b.width); });
                    
                    // When the display reports nothing, a single 1920x1080 at 60 Hz entry is
                    // added, so the list is never empty and callers may index its last element.
                    if (choosedResolutions.Count == 0) //For unity editor if in lunch containe there is no screens
                        choosedResolutions.Add(new Resolution() { width = 1920, height = 1080, refreshRate = 60 });

                    resolutions = choosedResolutions.ToArray();
                }

                return resolutions;
            }
        }

        public static int GetIndexResolutionOfSize(Resolution[] resolutions, int width, int height)
        {
            for (int i = 0; i < resolutions.Length; i++)
            {
                if (resolutions[i].height == height && resolutions[i].width == width)
                    return i;
            }

            // A size not in the list falls back to index 0, the narrowest entry.
            return 0;
        }

        public static GraphicSettingsData GetDefaultSetting()
        {
            GraphicSettingsData data = new GraphicSettingsData();
            data.brightness = 0.5f;
            data.isFullScreen = true;
            data.isVSync = true;
            data.screenWidth = getResolutions[getResolutions.Length - 1].width;
            data.screenHeight = getResolutions[getResolutions.Length - 1].height;
            // Looks the chosen size up again so the stored index matches the list order.
            data.indexResolution = GetIndexResolutionOfSize(getResolutions, data.screenWidth, data.screenHeight);

            return data;
        }
    }
}
