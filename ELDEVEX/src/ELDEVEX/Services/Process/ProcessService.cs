using ELDEVEXMain.views;
using IxviVo;
using NLog;
using PelraTra.Entities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZenbeRix;
using ZenbeRix.Copy;
using ZenbeRix.Disk;

namespace ELDEVEX.Services.Process
{
    /// <summary>
    /// Starts docking: the slots on the main view, the partner's firmware when smart update is on,
    /// then the drive watch that attaches and removes cameras.
    /// </summary>
    public class ProcessService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Read by the draw loop every frame; texts and the view's ready check wait for it.
        /// </summary>
        public static bool EASY_DOCKING_READY = false;

        /// <summary>
        /// The slots are added before the first await, while the draw loop is not running. After
        /// that, every continuation runs on the calling thread's synchronization context, so attach
        /// and remove happen between frames.
        /// </summary>
        public static async Task StartMyDockingAsync()
        {
            var view = (DockView)Program.GetViewByName("MainView");
            var smartUpdate = ELDEVEXMainConfig.CONFIG_SMARTUPDATE_ENABLE;
            view.AddSlotTexts();
            view.AddAnimSlotStatus();
            if (smartUpdate)
            {
                view.AddAnimSlotStatusFirmware();
                await Task.Run(() => DownloadFirmware());
            }
            EASY_DOCKING_READY = true;
            Logger.Info("Docking pronto");

            // The drives present at start belong to the station; one that appears later is a camera.
            var diskManager = new DiskManager();
            var drives = GetDriveNames();
            while (true)
            {
                await Task.Delay(1000);
                var current = GetDriveNames();
                foreach (var disk in current.Except(drives))
                    diskManager.AttachDisk(disk, view, smartUpdate);
                foreach (var disk in drives.Except(current))
                    diskManager.RemoveDisk(disk, view);
                drives = current;
            }
        }

        private static void DownloadFirmware()
        {
            var firmwareInfo = RESTService.GetFirmwareInfo(CopyService.CompanyID);
            if (firmwareInfo == null)
            {
                Logger.Warn("Nenhum firmware disponivel para a parceira " + CopyService.CompanyID);
                return;
            }
            CopyService.SmartUpdateId = firmwareInfo.Id;
            CopyService.FileName = firmwareInfo.FileName;
            var firmware = RESTService.GetLatestVersion(CopyService.CompanyID);
            CopyService.CreateDirAndCleanUpSafe(Path.Combine(Directory.GetCurrentDirectory(), "SmartUpdates"));
            CopyService.SaveFirmware(firmware, CopyService.FileName);
        }

        private static List<string> GetDriveNames()
        {
            return DriveInfo.GetDrives().Select(d => d.Name.TrimEnd('\\')).ToList();
        }
    }
}
