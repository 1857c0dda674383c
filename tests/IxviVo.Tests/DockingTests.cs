/*
 * Runs the docking loop once for the whole class against a test API and fake cameras, then checks
 * what mounting and unmounting a camera does. The fixture loads settings, puts the partner's id
 * into CopyService, registers a DockView under MainView and starts docking on a worker task. Each
 * test mounts a camera with its own equipment and plate names, polls the shared view's slot texts
 * and the API's output, and unmounts in a finally block so the drive watch sees the camera leave.
 */
using ELDEVEX.Services.Extensions;
using ELDEVEX.Services.Process;
using ELDEVEXMain.views;
using OfficeOpenXml;
using PelraTra.Entities;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZenbeRix;
using ZenbeRix.Copy;

namespace IxviVo.Tests
{
    /// <summary>
    /// Docking started once, with smart update on and the camera's originals deleted, on the view
    /// registered as Program registers it.
    /// </summary>
    public class DockingFixture
    {
        public DockView View { get; }

        public DockingFixture()
        {
            TestApp.Configure(TestApp.NewFolder(), "SMARTUPDATE_ENABLE", "true", "DELETE_ORIGIN", "true", "PARCEIRA", "Parceira Docking");
            // CompanyID must be set before docking starts, since the firmware download reads it
            // for both API calls.
            CopyService.CompanyID = RESTService.GetPartnerId(ELDEVEXMainConfig.CONFIG_PARCEIRA);
            View = new DockView(null);
            Program.views["MainView"] = View;
            // Docking never returns, so it is started and not awaited; waiting for the ready flag
            // also means that, with smart update on, the firmware download has finished.
            Task.Run(() => ProcessService.StartMyDockingAsync());
            TestApp.WaitFor(() => ProcessService.EASY_DOCKING_READY);
        }

        /// <summary>
        /// Returns the key of the first SLOT_ text showing exactly the given string, or null; a key
        /// such as SLOT_3 gives the slot suffix 3 once its five-letter prefix is cut.
        /// </summary>
        public string SlotText(string text)
        {
            return View.Texts.Where(t => t.Key.StartsWith("SLOT_") && t.Value.DisplayedString == text).Select(t => t.Key).FirstOrDefault();
        }
    }

    public class DockingTests : IClassFixture<DockingFixture>
    {
        private readonly DockingFixture docking;

        public DockingTests(DockingFixture docking)
        {
            this.docking = docking;
        }

        [Fact]
        public void Docking_CopiesVideosAndLogsReportsAndSendsFilesAndEvents()
        {
            var camera = TestApp.MakeCamera("EQA", "PLA1", "2026-12-01 08:00:00 CAM Ligando", "2026-12-01 17:30:00 CAM Desligando");
            var video = new FileInfo(Path.Combine(camera, "DCIM", "EQA_20261201_PLA1.mp4"));
            var month = video.LastWriteTime.Month.ToString().ToMonthString();
            // Api.Output collects lines from every test, so the count before mounting is the
            // baseline the wait below must exceed.
            var events = Api.Output.Count(l => l.Contains("stored 2 events"));
            var mountPoint = TestApp.Mount(camera);
            try
            {
                TestApp.WaitFor(() => docking.SlotText("Finalizado\nPLA1") != null);
                TestApp.WaitFor(() => Api.Output.Count(l => l.Contains("stored 2 events")) > events, 20);
                TestApp.WaitFor(() => Directory.GetFiles(ELDEVEXMainConfig.CONFIG_PATH_REPORT, "report_EQA_PLA1_*.xlsx").Any(), 20);
            }
            finally
            {
                TestApp.Unmount(mountPoint);
            }

            Assert.False(File.Exists(video.FullName));
            Assert.Empty(Directory.GetFiles(camera, "*.log"));
            // The copy lands under the videos folder by plate, year and month, with the month
            // taken from the file's last write time as computed above.
            Assert.True(File.Exists(Path.Combine(ELDEVEXMainConfig.CONFIG_PATH_VIDEOS, "PLA1", video.LastWriteTime.ToString("yyyy"), month, video.Name)));
            Assert.Single(Directory.GetFiles(Path.Combine(ELDEVEXMainConfig.CONFIG_PATH_LOG, "PLA1"), "EQA_*.log"));
            Assert.Single(Directory.GetFiles(ELDEVEXMainConfig.CONFIG_PATH_REPORT, "report_dock_EQA_PLA1_*.xlsx"));
            // This pattern cannot match the report_dock_ file, because dock sits where the
            // equipment name is expected.
            var detail = Directory.GetFiles(ELDEVEXMainConfig.CONFIG_PATH_REPORT, "report_EQA_PLA1_*.xlsx").Single();
            using (var package = new ExcelPackage(new FileInfo(detail)))
            {
                var sheet = package.Workbook.Worksheets[1];
                // Row 7 holds the first file; columns 7, 10 and 11 carry its name, resolution and
                // duration.
                Assert.Equal(video.Name, sheet.Cells[7, 7].Value);
                Assert.Equal("320x240", sheet.Cells[7, 10].Value);
                Assert.Equal("00:00:02", sheet.Cells[7, 11].Value);
            }
            Assert.Contains(Api.Output, l => l.StartsWith("POST /api/File/All -> 200 stored 2 files"));
        }

        [Fact]
        public void Removing_FreesTheSlotAndStopsItsStatusBar()
        {
            var mountPoint = TestApp.Mount(TestApp.MakeCamera("EQB", "PLB2"));
            string slot = null;
            try
            {
                TestApp.WaitFor(() => (slot = docking.SlotText("Finalizado\nPLB2")) != null);
            }
            finally
            {
                TestApp.Unmount(mountPoint);
            }

            // After unmounting, the drive watch's next poll removes the disk, which puts the slot
            // text back to waiting and stops its STATUS animation.
            TestApp.WaitFor(() => docking.View.Texts[slot].DisplayedString == "Aguardando...", 10);
            Assert.False(docking.View.Animations["STATUS_" + slot.Substring(5)].isPlaying);
        }

        [Fact]
        public void SmartUpdate_CopiesThePartnersFirmwareToTheCamera()
        {
            var served = File.ReadAllText(Api.FirmwareFile);
            Assert.Equal(served, File.ReadAllText(Path.Combine("SmartUpdates", "camera_fw_v3.bin")));
            var url = RESTService.URL;
            // RESTService.URL is static and shared with the running docking loop, so the erroring
            // URL is restored in a finally block.
            RESTService.URL = Api.Url + "Erro/";
            try
            {
                Assert.Null(RESTService.GetLatestVersion(CopyService.CompanyID));
            }
            finally
            {
                RESTService.URL = url;
            }

            var camera = TestApp.MakeCamera("EQC", "PLC3");
            var mountPoint = TestApp.Mount(camera);
            try
            {
                string slot = null;
                TestApp.WaitFor(() => (slot = docking.SlotText("Finalizado\nPLC3")) != null);
                TestApp.WaitFor(() => docking.View.Animations["STATUS_FIRMWARE_" + slot.Substring(5)].CurrentFrame == 27, 20);
                Assert.Equal(served, File.ReadAllText(Path.Combine(camera, "camera_fw_v3.bin")));
            }
            finally
            {
                TestApp.Unmount(mountPoint);
            }
        }
    }
}
