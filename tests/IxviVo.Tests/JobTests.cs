/*
 * Checks single steps of the program against settings that TestApp.Configure writes into a fresh
 * folder: loading settings and registering with the API, the dock screen's texts, disk gauge and
 * layouts, the R key's manual report, saving settings and the input echoes. The configuration is
 * static, so each test that depends on it calls Configure first, and the one that changes the
 * resolution puts it back.
 */
using ELDEVEX.Setup;
using ELDEVEXMain.core.gui;
using ELDEVEXMain.views;
using OfficeOpenXml;
using PelraTra.Entities;
using SFML.Window;
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZenbeRix;

namespace IxviVo.Tests
{
    public class JobTests
    {
        [Fact]
        public void Start_ReadsSettingsCreatesFoldersAndRegistersPartnerAndDisk()
        {
            var folder = TestApp.NewFolder();
            // Naming the partner after the new folder makes it new to the API, so the created
            // lines asserted below belong to this run.
            var partner = "Parceira " + Path.GetFileName(folder);

            Assert.True(TestApp.Configure(folder, "PARCEIRA", partner, "BASE", "Base Norte"));

            Assert.Equal(partner, ELDEVEXMainConfig.CONFIG_PARCEIRA);
            Assert.Equal("Base Norte", ELDEVEXMainConfig.CONFIG_BASE);
            Assert.Equal(Path.Combine(folder, "Relatorios", "Videos"), ELDEVEXMainConfig.CONFIG_PATH_VIDEOS);
            Assert.True(Directory.Exists(ELDEVEXMainConfig.CONFIG_PATH_VIDEOS));
            Assert.True(Directory.Exists(ELDEVEXMainConfig.CONFIG_PATH_LOG));

            var partnerId = RESTService.GetPartnerId(partner);
            Assert.NotEqual(Guid.Empty, partnerId);
            // A second lookup with the same name returns the same id.
            Assert.Equal(partnerId, RESTService.GetPartnerId(partner));
            var dockId = RESTService.GetDockstationId(ELDEVEXMainConfig.CONFIG_DOCKSTATION, partnerId);
            var diskId = RESTService.GetDiskId(dockId, folder);
            Assert.NotEqual(Guid.Empty, diskId);
            Assert.Equal(diskId, RESTService.GetDiskId(dockId, folder));
            Assert.Contains(Api.Output, l => l.Contains($"created partner {partner} {partnerId}"));
            Assert.Contains(Api.Output, l => l.Contains($"created disk {folder} {diskId}"));
        }

        [Fact]
        public void DockScreen_ShowsNamesAndTheDiskGaugeByItsThresholds()
        {
            TestApp.Configure(TestApp.NewFolder(), "PARCEIRA", "Parceira Sul", "BASE", "Base Sul");
            var view = new DockView(null);

            Assert.Equal("Parceira Sul", view.Texts["DOCK_GERENCIA"].DisplayedString);
            Assert.Equal("Base Sul", view.Texts["DOCK_AREA"].DisplayedString);
            view.CheckViewReady();
            Assert.True(view.Images["IMG_LOADING"].Hide);
            view.HDTimer.Dispose();

            // Lists the visible circle images, comma joined, so each assert also proves only one
            // is shown.
            string Shown() => string.Join(",", new[] { "IMG_CIRCLE_OK", "IMG_CIRCLE_WNG", "IMG_CIRCLE_ERROR" }.Where(n => !view.Images[n].Hide));
            // Traced below: 59 shows OK, 60 and 79 show warning and 80 shows error.
            view.UpdateHDStatus(59, "/");
            Assert.Equal("IMG_CIRCLE_OK", Shown());
            view.UpdateHDStatus(60, "/");
            Assert.Equal("IMG_CIRCLE_WNG", Shown());
            view.UpdateHDStatus(79, "/");
            Assert.Equal("IMG_CIRCLE_WNG", Shown());
            view.UpdateHDStatus(80, "D:\\");
            Assert.Equal("IMG_CIRCLE_ERROR", Shown());
            Assert.Equal("80 %", view.Texts["HD_PERCENT"].DisplayedString);
            // The path D:\\ gives the name D, with its colon and backslash gone.
            Assert.Equal("DISCO:  D", view.Texts["HD_NAME"].DisplayedString);
        }

        [Fact]
        public void DockScreen_LoadsTheLayoutOfEveryResolution()
        {
            TestApp.Configure(TestApp.NewFolder());
            try
            {
                foreach (var resolution in Enum.GetValues(typeof(Resolutions)).Cast<int>())
                {
                    // Each Resolutions member's numeric value selects one layout, which must load
                    // and position more than 16 animations once slots and firmware status are
                    // added.
                    ELDEVEXMainConfig.CONFIG_RESOLUTION = resolution;
                    var view = new DockView(null);
                    view.AddSlotTexts();
                    view.AddAnimSlotStatus();
                    view.AddAnimSlotStatusFirmware();
                    view.UpdatePositions();
                    Assert.True(view.Animations.Count > 16, "layout " + resolution);
                }
            }
            finally
            {
                // CONFIG_RESOLUTION is static, so it is set back to 1 for tests that build views
                // afterwards.
                ELDEVEXMainConfig.CONFIG_RESOLUTION = 1;
            }
        }

        [Fact]
        public void ManualReport_KeyRSummarizesTheReportFolder()
        {
            var folder = TestApp.NewFolder();
            TestApp.Configure(folder);
            TestApp.MakeVideo(Path.Combine(ELDEVEXMainConfig.CONFIG_PATH_VIDEOS, "PLT9", "2026", "DEZ", "EQ9_20261214_PLT9.mp4"));
            var console = new StringWriter();
            var stdout = Console.Out;
            // Console.Out is process wide, so it is restored in a finally block even if the call
            // throws.
            Console.SetOut(console);
            try
            {
                // RunPress reads only the key, so a null window and view are enough; the report is
                // built on a worker task, hence the wait below.
                KeyBoard.RunPress(null, new KeyEventArgs { Code = Keyboard.Key.R }, null);
            }
            finally
            {
                Console.SetOut(stdout);
            }

            Assert.Contains("KEY PRESSED: R", console.ToString());
            TestApp.WaitFor(() => Directory.GetFiles(ELDEVEXMainConfig.CONFIG_PATH_REPORT, "report_dock_EQ9_PLT9_*.xlsx").Any(), 30);
            var report = Directory.GetFiles(ELDEVEXMainConfig.CONFIG_PATH_REPORT, "report_dock_EQ9_PLT9_*.xlsx").Single();
            using (var package = new ExcelPackage(new FileInfo(report)))
            {
                var sheet = package.Workbook.Worksheets[1];
                // The summary row's equipment and plate match the file name EQ9_20261214_PLT9 and
                // its PLT9 folder, and column 8 counts the one video.
                Assert.Equal("EQ9", sheet.Cells[7, 1].Value);
                Assert.Equal("PLT9", sheet.Cells[7, 2].Value);
                Assert.Equal(1, Convert.ToInt32(sheet.Cells[7, 8].Value));
            }
        }

        [Fact]
        public void SettingsSave_WritesBackWhatIsReadWithTheTrialKeyEncrypted()
        {
            var folder = TestApp.NewFolder();
            TestApp.Configure(folder);
            ELDEVEXMainConfig.CONFIG_BASE = "Base Leste";
            ELDEVEXMainConfig.CONFIG_DELETE_ORIGIN = true;
            ELDEVEXMainConfig.CONFIG_TRIALKEY = "abc123";

            Assert.True(Program.SetupService.UpdateXMLConfig());
            // Clearing two values before reading back proves they come from the saved file, not
            // from memory.
            ELDEVEXMainConfig.CONFIG_BASE = "";
            ELDEVEXMainConfig.CONFIG_DELETE_ORIGIN = false;
            Assert.True(Program.SetupService.ReadXMLConfig(false));

            Assert.Equal("Base Leste", ELDEVEXMainConfig.CONFIG_BASE);
            Assert.True(ELDEVEXMainConfig.CONFIG_DELETE_ORIGIN);
            // The trial key reads back in upper case, while its stored value does not contain it
            // in plain text.
            Assert.Equal("ABC123", ELDEVEXMainConfig.CONFIG_TRIALKEY);
            var stored = Program.SetupService._Configuration.AppSettings.Add;
            Assert.DoesNotContain("ABC123", stored.Single(a => a.Key == "TRIALKEY").Value);
            Assert.Equal("TRUE", stored.Single(a => a.Key == "TRIALENABLE").Value);
            Assert.True(File.Exists("ger.pwci"));
            Assert.Equal("logo_superior.png", ELDEVEXMainConfig.CONFIG_GUI_IMAGE_SUPERIORLOGO);
        }

        [Fact]
        public void InputEcho_PrintsClicksTouchesAndKeys()
        {
            var console = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(console);
            try
            {
                MouseButton.Run(null, new MouseButtonEventArgs { X = 12, Y = 34 });
                TouchScreen.Run(null, new TouchEventArgs { X = 5, Y = 6 });
                KeyBoard.RunRelease(null, new KeyEventArgs { Code = Keyboard.Key.A }, null);
            }
            finally
            {
                Console.SetOut(stdout);
            }

            // Splitting on line breaks and dropping empty entries leaves exactly the three echoed
            // lines, in call order.
            Assert.Equal(new[] { "X: 12 | Y: 34", "TOUCH POINT 5 | Y: 6", "KEY RELEASED: A" },
                console.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
