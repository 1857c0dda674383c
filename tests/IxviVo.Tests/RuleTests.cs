/*
 * Checks a set of the program's rules through its own classes: disk slots, the status animation,
 * log events and detail reports, trial expiry, the hash cipher, config loading and file naming.
 * Most tests first call TestApp.Configure with a new temp folder, so the program's static settings
 * point at empty folders of that test alone. The slot test depends on removal running on a worker
 * thread, so it polls or sleeps before it checks a freed slot.
 */
using ELDEVEX;
using ELDEVEX.Services.Extensions;
using ELDEVEX.Setup;
using ELDEVEXMain.views;
using IxviVo.entities;
using PelraTra.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZenbeRix.Disk;
using ZenbeRix.Report;

namespace IxviVo.Tests
{
    public class RuleTests
    {
        [Fact]
        public void DiskManager_GivesTheLowestFreeSlot()
        {
            TestApp.Configure(TestApp.NewFolder());
            // The slot texts and animations are added before any attach, since attaching writes
            // into them and the asserts read them by keys such as SLOT_001.
            var view = new DockView(null);
            view.AddSlotTexts();
            view.AddAnimSlotStatus();
            var disks = new DiskManager();

            Assert.Equal(0, disks.GetAvailableSlot());
            // The paths do not exist, yet each attach still takes the lowest free slot, so these
            // three get slots 0, 1 and 2.
            disks.AttachDisk("/nonexistent/a", view, false);
            disks.AttachDisk("/nonexistent/b", view, false);
            disks.AttachDisk("/nonexistent/c", view, false);
            Assert.Equal(3, disks.GetAvailableSlot());
            disks.RemoveDisk("/nonexistent/b", view);
            // Removal frees its slot only later, so this polls for up to 10 seconds until slot 1
            // is reported free.
            TestApp.WaitFor(() => disks.GetAvailableSlot() == 1, 10);
            // The new disk fills the gap at slot 1 rather than slot 3, and the next free slot goes
            // back to 3.
            disks.AttachDisk("/nonexistent/d", view, false);
            Assert.Equal("Carregando", view.Texts["SLOT_001"].DisplayedString);
            Assert.Equal(3, disks.GetAvailableSlot());

            // Docked again before the removal's worker thread runs, the disk keeps a slot.
            disks.RemoveDisk("/nonexistent/a", view);
            disks.AttachDisk("/nonexistent/a", view, false);
            // Half a second gives the removal's worker time to run before slot 0 is checked.
            Thread.Sleep(500);
            Assert.Equal("Carregando", view.Texts["SLOT_000"].DisplayedString);
            Assert.Equal(3, disks.GetAvailableSlot());
        }

        [Fact]
        public void ShowStatus_PicksTheFrameByPercentAndClampsAt100()
        {
            TestApp.Configure(TestApp.NewFolder());
            var animation = new Animation("STATUS");
            animation.AddImageByRange("turin_status", 0, 27);

            // With frames 0 to 27, half of the last index 27 is 13.5, and the asserted frame is
            // 13.
            animation.showStatus(50);
            Assert.Equal(13, animation.CurrentFrame);
            animation.showStatus(100);
            Assert.Equal(27, animation.CurrentFrame);
            // A percent above 100 gives the same last frame as 100.
            animation.showStatus(250);
            Assert.Equal(27, animation.CurrentFrame);
            Assert.True(animation.isPlaying);
        }

        [Fact]
        public void EventsFromLog_TakeOnlyPowerLinesWithTheKeywordAfterTheirStart()
        {
            TestApp.Configure(TestApp.NewFolder());
            var log = Path.Combine(TestApp.NewFolder(), "EQ1_PL1.log");
            // Only the first and last lines are dated power lines; the undated line and the
            // recording line must give no event.
            File.WriteAllLines(log, new[] {
                "2026-12-01 08:00:00 CAM Ligando",
                "Ligando sem data",
                "2026-12-01 09:00:00 CAM Gravando",
                "2026-12-01 17:30:00 CAM Desligando" });
            var disk = new DiskFileInfo(Guid.Empty, Guid.Empty, Guid.NewGuid());
            disk.fileList.Add(new FileInfo(log).ToInfo(disk));

            var events = new ReportService().GetEventsFromLog("PL1", "EQ1", disk);

            // Events keep file order, the first line as type 0 and the last as type 1.
            Assert.Equal(new[] { new DateTime(2026, 12, 1, 8, 0, 0), new DateTime(2026, 12, 1, 17, 30, 0) }, events.Select(e => e.EventDate));
            Assert.Equal(new[] { 0, 1 }, events.Select(e => e.EventType));
            Assert.All(events, e => Assert.Equal(disk.PartnerId, e.CompanyId));
        }

        [Fact]
        public void DetailReport_IsNotMadeForAnEmptyScanOrOnlyLogs()
        {
            TestApp.Configure(TestApp.NewFolder());
            var folder = TestApp.NewFolder();
            File.WriteAllText(Path.Combine(folder, "EQ5_VAZIO.log"), "");
            File.WriteAllText(Path.Combine(folder, "EQ5_PL5.log"), "2026-12-01 08:00:00 CAM Ligando");

            // Each log gets its own disk so each is judged alone, the empty one and the one with
            // only a log line.
            foreach (var log in Directory.GetFiles(folder))
            {
                var disk = new DiskFileInfo(Guid.Empty, Guid.Empty, Guid.Empty, new SlotDisk { TeamName = "EQ5", EndingName = "PL5" });
                disk.fileList.Add(new FileInfo(log).ToInfo(disk));
                // The empty log gives a total length of zero.
                disk.TotalLength = disk.fileList[0].Length;
                new ReportService().CreateDetailReport(disk);
            }

            // The report folder comes from the new folder configured above, so any .xlsx here
            // would have come from these two calls.
            Assert.Empty(Directory.GetFiles(ELDEVEXMainConfig.CONFIG_PATH_REPORT, "*.xlsx"));
        }

        [Fact]
        public void Trial_ExpiresOnItsEndDateAndRefusesAnUnknownKey()
        {
            var activation = new ActivationService();
            activation.LoadTrialFromConfig();
            // The trial key is static, shared state, so it is saved and put back in the finally
            // block; the assembly disables parallel tests.
            var key = ELDEVEXMainConfig.CONFIG_TRIALKEY;
            try
            {
                ELDEVEXMainConfig.CONFIG_TRIALKEY = "JFQ9E8N360";
                // The last second before the end date is not expired, while midnight of the end
                // date already is.
                Assert.False(activation.IsExpired(new DateTime(2022, 3, 31, 23, 59, 59)));
                Assert.True(activation.IsExpired(new DateTime(2022, 4, 1)));
                ELDEVEXMainConfig.CONFIG_TRIALKEY = "";
                // An empty key is not found among the loaded trials and throws instead of
                // returning a result.
                Assert.Throws<KeyNotFoundException>(() => activation.IsExpired(new DateTime(2000, 1, 1)));
            }
            finally
            {
                ELDEVEXMainConfig.CONFIG_TRIALKEY = key;
            }
        }

        [Fact]
        public void Hash_RoundTripsOnlyWithItsPassPhrase()
        {
            var cipher = ELDEVEXHash.Encrypt("CHAVE-01");

            Assert.NotEqual("CHAVE-01", cipher);
            // Two encryptions of the same text differ, but both still decrypt to it.
            Assert.NotEqual(cipher, ELDEVEXHash.Encrypt("CHAVE-01"));
            Assert.Equal("CHAVE-01", ELDEVEXHash.Decrypt(cipher));
            Assert.NotEqual("CHAVE-01", ELDEVEXHash.Decrypt(cipher, "OUTRA"));
            // Text that is not a cipher is returned unchanged.
            Assert.Equal("texto puro", ELDEVEXHash.Decrypt("texto puro"));
        }

        [Fact]
        public void ReadXMLConfig_FailsWhenAFolderCanNotBeMade()
        {
            var blocker = Path.Combine(TestApp.NewFolder(), "arquivo");
            // A plain file stands where a folder must be made, so creating a folder under it must
            // fail.
            File.WriteAllText(blocker, "");

            // LOG_FOLDER is set to a path under that file, and Configure returns what
            // ReadXMLConfig returns.
            Assert.False(TestApp.Configure(TestApp.NewFolder(), "LOG_FOLDER", Path.Combine(blocker, "Logs")));
        }

        [Fact]
        public void Names_FollowTheCameraFileNaming()
        {
            // The team name is the part before the first underscore, and the ending name is the
            // part after the last one, without the extension.
            Assert.Equal("EQ7", "EQ7_20261201_0930_ABC1D23.mp4".GetTeamName());
            Assert.Equal("ABC1D23", "EQ7_20261201_0930_ABC1D23.mp4".GetEndingName());
            // With no underscore, both names are the bare file name.
            Assert.Equal("CAMERA", "CAMERA.log".GetTeamName());
            Assert.Equal("CAMERA", "CAMERA.log".GetEndingName());

            var files = new List<Info> {
                new Info { Name = "X_1_LOGPLATE.log", Extension = ".log" },
                new Info { Name = "EQ2_1_VIDPLATE.mp4", Extension = ".mp4" } };
            // The .mp4 file gives both names over the log file; once it is removed, the log's
            // ending name is used.
            Assert.Equal("EQ2", files.GetTeamName());
            Assert.Equal("VIDPLATE", files.GetEndingName());
            files.RemoveAt(1);
            Assert.Equal("LOGPLATE", files.GetEndingName());

            Assert.Equal("/", "/".GetRootDiskName());
            // A bind mount stands in for a docked camera, and the finally block unmounts it even
            // when the assert fails.
            var mountPoint = TestApp.Mount(TestApp.NewFolder());
            try
            {
                Assert.Equal(mountPoint, Path.Combine(mountPoint, "DCIM", "video.mp4").GetRootDiskName());
            }
            finally
            {
                TestApp.Unmount(mountPoint);
            }

            Assert.Equal("JAN", "1".ToMonthString());
            Assert.Equal("NOV", "11".ToMonthString());
            // A month number above 12 still gives the last month's text, and a non-number is
            // returned unchanged.
            Assert.Equal("DEZ", "13".ToMonthString());
            Assert.Equal("mes", "mes".ToMonthString());
        }
    }
}
