/*
 * Drives the dock screen: the base constructor builds it from the DOCKVIEW entry of the GUI
 * layout, and then two region labels are filled from configuration. Eight slots each get a
 * numbered label and a percentage gauge, and callers update them by slot index through UpdateText,
 * UpdateStatus and UpdateFirmwareStatus. A disk usage indicator is refreshed on the first
 * CheckViewReady call and again whenever the five-second timer has marked it due.
 */
using NLog;
using SFML.Graphics;
using ELDEVEX;
using ELDEVEX.Services.Extensions;
using PelraTra.Entities;
using System;
using System.IO;
using System.Linq;
using System.Timers;

namespace ELDEVEXMain.views
{
    public class DockView : ELDEVEXView
    {
        public DockView(RenderWindow window) : base(window, "DOCKVIEW")
        {
            UpdateRegion();
            AddExitScreen();
        }

        /// <summary>
        /// Number of slots given labels and gauges, so slot indices run from 0 to 7.
        /// </summary>
        private const int MAX_SLOT = 8;

        public Timer HDTimer { get; set; }
        public Timer ClockTimer { get; set; }
        /// <summary>
        /// Written by OnTimerEvent and cleared in CheckViewReady; volatile so the write made on the
        /// timer thread is seen by the drawing side.
        /// </summary>
        private volatile bool HDStatusDue = false;

        /// <summary>
        /// The first call does the one-time setup and hides the loading image; every later call
        /// refreshes the disk gauge only if the timer has marked it due.
        /// </summary>
        public override void CheckViewReady()
        {
            if (!VIEW_READY)
            {
                VIEW_READY = true;
                UpdateHDStatus();
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so it only marks the
                // gauge as due; the draw loop's next call refreshes it between frames.
                HDTimer = new Timer() { Interval = 5000 };
                HDTimer.Enabled = true;
                HDTimer.Elapsed += OnTimerEvent;
                var loadingImg = Images["IMG_LOADING"];
                if (loadingImg != null)
                {
                    loadingImg.Hide = true;
                }
            }
            else if (HDStatusDue)
            {
                HDStatusDue = false;
                UpdateHDStatus();
            }
        }

        private void AddExitScreen()
        {
            var circle = new CircleShape(300f);
            circle.Position = new SFML.System.Vector2f(270f, 440f);
        }


        private void OnTimerEvent(object sender, EventArgs e)
        {
            HDStatusDue = true;
        }

        /// <summary>
        /// Finds the drive whose name starts with the root of the configured video path and turns
        /// its free space into a used percentage. Truncating the free share rounds usage up: 500 GB
        /// total with 123 GB free gives 24.6, cast to 24, so usage is 76 and the warning image
        /// shows.
        /// </summary>
        public void UpdateHDStatus()
        {
            var rootDisk = ELDEVEXMainConfig.CONFIG_PATH_VIDEOS.GetRootDiskName();

            var hd = DriveInfo
                .GetDrives()
                .Where(d => d.Name.StartsWith(rootDisk))
                .FirstOrDefault();

            if (hd != null)
            {
                var percentUsage = 100 - (int)((float)hd.TotalFreeSpace / hd.TotalSize * 100);
                UpdateHDStatus(percentUsage, rootDisk);
            }
            else
            {
                Logger.Info("Erro ao ler a unidade: " + rootDisk + ", verifique as configurações");
            }
        }

        public void UpdateStatusText(string text)
        {
            var statusBar = Texts["STATUS_BAR_DOWN"];
            if (statusBar != null)
                statusBar.DisplayedString = text;
        }

        /// <summary>
        /// Lays the labels out two per row, with even indices at x 90 and odd ones at x 170, both
        /// at y 195 + 30 * (i - i % 2). Slot 3 lands at (170, 255) and reads "4", since labels show
        /// the 1-based number while keys use the 0-based index.
        /// </summary>
        public void AddSlotTexts()
        {
            uint TextSlotSize = 15;

            for (int i = 0; i < MAX_SLOT; i++)
            {
                int SLOT_BASE_LEFT = 90;
                int SLOT_BASE_RIGHT = 170;
                int SLOT_BASE_TOP = 195;
                int SLOT_BASE_SPACE = 30;

                var slot = new Text((i + 1).ToString("0"), font, TextSlotSize);
                slot.Color = Color.White;

                if (i % 2 == 0)
                    slot.Position = new SFML.System.Vector2f(SLOT_BASE_LEFT, SLOT_BASE_TOP + (SLOT_BASE_SPACE * i));
                else
                    slot.Position = new SFML.System.Vector2f(SLOT_BASE_RIGHT, SLOT_BASE_TOP + (SLOT_BASE_SPACE * (i - 1)));

                Texts.Add("SLOT_" + i.ToString("000"), slot);
            }
        }

        /// <summary>
        /// Builds one 28-frame gauge per slot at x 730, stepping down 50 from y 100, plus a
        /// background image named by prefixing the animation name. showStatus(0) puts each gauge on
        /// frame 0 and marks it playing.
        /// </summary>
        public void AddAnimSlotStatus()
        {
            for (int i = 0; i < MAX_SLOT; i++)
            {
                var SLOT_BASE_LEFT = 730;
                var SLOT_BASE_TOP = 100;
                var SLOT_BASE_SPACE = 50;

                var animName = "STATUS_" + i.ToString("000");
                var animation = new Animation(animName);
                animation.AddImageByRange("turin_status", 0, 27, SLOT_BASE_LEFT, SLOT_BASE_TOP + (SLOT_BASE_SPACE * i));
                AddImage(animName + "turin_status_back", "turin_status_back.png", SLOT_BASE_LEFT, SLOT_BASE_TOP + (SLOT_BASE_SPACE * i), false);
                animation.showStatus(0);
                AddAnimation(animation);
            }
        }

        /// <summary>
        /// Same layout as AddAnimSlotStatus with the firmware frame set under STATUS_FIRMWARE_
        /// keys, so these gauges sit at the same positions.
        /// </summary>
        public void AddAnimSlotStatusFirmware()
        {
            for (int i = 0; i < MAX_SLOT; i++)
            {
                var SLOT_BASE_LEFT = 730;
                var SLOT_BASE_TOP = 100;
                var SLOT_BASE_SPACE = 50;

                var animName = "STATUS_FIRMWARE_" + i.ToString("000");
                var animation = new Animation(animName);
                animation.AddImageByRange("turin_firmware_status", 0, 27, SLOT_BASE_LEFT, SLOT_BASE_TOP + (SLOT_BASE_SPACE * i));
                AddImage(animName + "turin_status_back", "turin_status_back.png", SLOT_BASE_LEFT, SLOT_BASE_TOP + (SLOT_BASE_SPACE * i), false);
                animation.showStatus(0);
                AddAnimation(animation);
            }
        }

        public void UpdateFirmwareStatus(int slot, int percent)
        {
            var anim = Animations["STATUS_FIRMWARE_" + slot.ToString("000")];
            if (anim != null)
                if (percent > 0)
                    anim.showStatus(percent);
                else
                    anim.stop();
        }

        /// <summary>
        /// A percentage of 0 or below stops the gauge, which OnAnimate then skips drawing; anything
        /// above 0 selects a frame through showStatus.
        /// </summary>
        public void UpdateStatus(int slot, int percent)
        {
            var anim = Animations["STATUS_" + slot.ToString("000")];
            if (anim != null)
                if (percent > 0)
                    anim.showStatus(percent);
                else
                    anim.stop();
        }

        /// <summary>
        /// Text longer than one character is shown in yellow; empty or single-character text
        /// restores the white slot number and stops that slot's status gauge.
        /// </summary>
        public void UpdateText(int slot, string text)
        {
            var itemSlot = Texts["SLOT_" + slot.ToString("000")];
            if (itemSlot != null)
            {
                var oldText = itemSlot.DisplayedString;

                if (text.Length > 1)
                {
                    itemSlot.Color = Color.Yellow;
                    itemSlot.DisplayedString = text;
                }
                else
                {
                    itemSlot.Color = Color.White;
                    itemSlot.DisplayedString = (slot + 1).ToString("0");
                    UpdateStatus(slot, 0);
                }
            }
        }

        public void UpdateRegion()
        {
            UpdateWindowText("DOCK_GERENCIA", ELDEVEXMainConfig.CONFIG_PARCEIRA);
            UpdateWindowText("DOCK_AREA", ELDEVEXMainConfig.CONFIG_BASE);
        }

        /// <summary>
        /// All three indicator images are hidden first so only one shows: under 60 percent the OK
        /// image, 60 to 79 the warning image, and 80 and above the error image. The name label
        /// shows only the first character of rootDisk.
        /// </summary>
        public void UpdateHDStatus(int percentUsage, string rootDisk)
        {
            var imOk = Images["IMG_CIRCLE_OK"];
            var imWarning = Images["IMG_CIRCLE_WNG"];
            var imError = Images["IMG_CIRCLE_ERROR"];
            imOk.Hide = true;
            imWarning.Hide = true;
            imError.Hide = true;

            if (percentUsage < 60)
                imOk.Hide = false;
            else if (percentUsage < 80)
                imWarning.Hide = false;
            else
                imError.Hide = false;

            var hdPercent = Texts["HD_PERCENT"];
            hdPercent.DisplayedString = percentUsage.ToString() + " %";

            var hdName = Texts["HD_NAME"];
            hdName.DisplayedString = "DISCO:  " + rootDisk.Substring(0, 1);
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
