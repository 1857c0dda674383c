/*
 * Process-wide settings held in mutable static fields, so any code can reassign them and every
 * later reader sees the change. The paths, names and keys start empty, the flags start as set
 * here, and the trial date starts at DateTime.MinValue.
 */
using PelraTra.Constants;
using System;

namespace PelraTra.Entities
{
    public static class ELDEVEXMainConfig
    {
        public static string SW_VERSION = "v2.1.5";

        public static int MAX_RETRIES = 3;

        public static string CONFIG_PATH_REPORT = "";

        public static string CONFIG_PATH_VIDEOS = "";

        public static string CONFIG_PATH_LOG = "";

        public static string CONFIG_LOCK_FILENAME = "";

        public static string CONFIG_PARCEIRA = "";

        public static string CONFIG_DOCKSTATION = "";

        public static string CONFIG_BASE = "";

        public static string CONFIG_STATIONTYPE = "";

        public static Boolean CONFIG_DELETE_ORIGIN = false;

        public static bool CONFIG_SOUND_ENABLE = true;

        /// <summary>
        /// Defaults to code 1, the 800x600 layout with 8 slots.
        /// </summary>
        public static int CONFIG_RESOLUTION = Resolution._800_600_8_SLOTS;

        public static string CONFIG_GUI_IMAGE_SUPERIORLOGO = "";

        public static string CONFIG_GUI_IMAGE_BOTTOMLOGO = "";

        public static string CONFIG_TRIALKEY = "";

        /// <summary>
        /// DateTime.MinValue is the earliest value a DateTime can hold.
        /// </summary>
        public static DateTime CONFIG_TRIALDATE = DateTime.MinValue;

        public static double CONFIG_RESIZE_PERCENT = 1.0;

        public static Boolean CONFIG_SMARTUPDATE_ENABLE = false;
    }
}
