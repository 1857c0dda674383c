/*
 * Copies the files of a docked USB disk into local folders, builds reports from them, and can push
 * firmware to the disk. Start launches a background copy task and, in smart update mode, a second
 * task for firmware. Each task makes its own CopyService holding the dock view and, after a delay
 * that depends on the station type, calls StartCopy or CopyFirmware. StartCopy scans the disk into
 * a DiskFileInfo with GetAllFilesPath, derives plate and team names, parses log events through
 * ReportService, copies with CopyAllFile, syncs, and then writes both reports. The static ids are
 * shared by every instance and every task, so one value applies to all disks.
 */
using NLog;
using ELDEVEX.Services.Extensions;
using PelraTra.Entities;
using ELDEVEXMain.views;
using IxviVo.entities;
using ZenbeRix.Report;
using ZenbeRix.Sound;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ZenbeRix.Copy
{
    /// <summary>
    /// Class CopyService.
    /// </summary>
    public class CopyService
    {
        #region Properties


        /// <summary>Gets or sets the report service.</summary>
        /// <value>The report service.</value>
        public ReportService ReportService { get; set; } = new ReportService();

        /// <summary>
        /// Static, so one value serves every CopyService and every disk. StartCopy and
        /// CreateManualReport copy DockstationId, DiskId and CompanyID into each DiskFileInfo they
        /// build.
        /// </summary>
        static public Guid DockstationId { get; set; }
        static public Guid DiskId { get; set; }
        static public Guid CompanyID { get; set; }
        static public Guid SmartUpdateId { get; set; }
        static public string FileName { get; set; }
        #endregion

        #region Logging  
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Methods

        /// <summary>
        /// Returns at once because neither task is awaited. The copy and the firmware push for one
        /// disk run side by side, and their failures are only logged inside them. The copy task
        /// always starts; the firmware task starts only when bSmartUpdateMode is true.
        /// </summary>
        public void Start(SlotDisk Disk, DockView currentView, bool bSmartUpdateMode)
        {
            Task task = Task.Factory.StartNew(() => CopyFileTask(Disk, currentView));

            if (bSmartUpdateMode)
                Task.Factory.StartNew(() => CopyFirmwareTask(Disk, currentView));
            
        }

        /// <summary>
        /// Set per instance by the task methods. Slot text, copy progress and firmware progress all
        /// go through it, keyed by the disk's slot index.
        /// </summary>
        public DockView CurrentView { get; set; }


        /// <summary>
        /// Waits 10,000 ms on a DIAMANTE station and 1,500 ms otherwise. StartCopy then waits again
        /// (10,000 or 5,000 ms), so a DIAMANTE copy begins about 20 s after the task starts and any
        /// other about 6.5 s after.
        /// </summary>
        private static void CopyFileTask(SlotDisk Disk, DockView currentView)
        {
            if (ELDEVEXMainConfig.CONFIG_STATIONTYPE.Equals("DIAMANTE"))
                Thread.Sleep(10000);
            else
                Thread.Sleep(1500);

            new CopyService()
            {
                CurrentView = currentView
            }.StartCopy(Disk);
        }

        /// <summary>
        /// Uses the same first delay as CopyFileTask but skips StartCopy's second wait before
        /// calling CopyFirmware.
        /// </summary>
        private static void CopyFirmwareTask(SlotDisk Disk, DockView currentView)
        {
            if (ELDEVEXMainConfig.CONFIG_STATIONTYPE.Equals("DIAMANTE"))
                Thread.Sleep(10000);
            else
                Thread.Sleep(1500);

            new CopyService()
            {
                CurrentView = currentView
            }.CopyFirmware(Disk);
        }

        /// <summary>
        /// Order matters: files are scanned, plate and team names are set, events are read from the
        /// logs before the copy may delete them, files are copied, then synced, then both reports
        /// are built. The reports read SlotDisk names that are set here.
        /// </summary>
        public void StartCopy(SlotDisk Disk)
        {
            try
            {
                if (ELDEVEXMainConfig.CONFIG_STATIONTYPE.Equals("DIAMANTE"))
                {
                    Logger.Info($"Copiando Disco {Disk}");
                    Thread.Sleep(10000);
                }
                else
                {
                    Logger.Info($"Copiando Disco {Disk}");
                    Thread.Sleep(5000);
                }

                // The source is the disk's drive string with a trailing backslash. A missing
                // folder is only logged, and no copy or report follows.
                string sourceDirName = $"{Disk.USBDisk}\\";

                if (Directory.Exists(sourceDirName))
                {
                    var diskFileInfo = new DiskFileInfo(DockstationId, DiskId, CompanyID, Disk);
                    // Fills fileList and TotalLength. TotalLength later serves as the 100% mark
                    // for progress and as the zero check in both reports.
                    GetAllFilesPath(ref diskFileInfo, sourceDirName, true);
                    Logger.Info($"{diskFileInfo.fileList.Count} Arquivos Localizados");

                    // An empty scan resets the slot text and ends here, with no sound, no sync and
                    // no report.
                    if (diskFileInfo.fileList.Count == 0)
                    {
                        this.CurrentView.UpdateText(Disk.idx, "Aguardando...");
                        Logger.Warn("Abortando processo de cópia.");
                        return;
                    }

                    // Plate and team come from the file list, not from the disk. They are written
                    // onto the SlotDisk, which the slot text, the log folder in CopyAllFile and
                    // the detail report all read.
                    diskFileInfo.SlotDisk.EndingName = diskFileInfo.fileList.GetEndingName();
                    Logger.Info("diskFileInfo.fileList.GetEndingName(): " + diskFileInfo.fileList.GetEndingName());
                    Logger.Info("Placa: " + diskFileInfo.SlotDisk.EndingName);

                    diskFileInfo.SlotDisk.TeamName = diskFileInfo.fileList.GetTeamName();
                    Logger.Info("Equipe: " + diskFileInfo.SlotDisk.TeamName);

                    if (this.CurrentView != null)
                        this.CurrentView.UpdateText(Disk.idx, $@"Copiando{'\n'}{Disk.EndingName}");

                    // GetEventsFromLog also posts the parsed events through
                    // RESTService.CreateEvent, so this call sends data as well as reading it.
                    var eventExistsBeforeInsert = ReportService.GetEventsFromLog(diskFileInfo.SlotDisk.EndingName, diskFileInfo.SlotDisk.TeamName, diskFileInfo) != null;

                    Logger.Info($"informações: {eventExistsBeforeInsert}");

                    CopyAllFile(diskFileInfo);

                    // A failed sync is only logged; reports are still produced.
                    if (!RESTService.SyncAllFiles(diskFileInfo))
                    {
                        Logger.Error("StartCopy | Erro ao sincronizar arquivos");
                    }

                    // The filter is off, so every .mp4 in the scan counts toward the summary.
                    ReportService.CreateSummaryReport(diskFileInfo, new ReportFilter() { Enabled = false });
                    ReportService.CreateDetailReport(diskFileInfo);
                }
                else
                {
                    Logger.Error("Pasta Nao Encontrada " + sourceDirName);
                }

            }
            catch (System.Exception ex)
            {
                // Any exception that escapes the steps above ends StartCopy here with only a log
                // entry. One thrown before CopyAllFile leaves the slot showing its copying text.
                Console.WriteLine(ex.Message);
                Logger.Error(ex, "Erro ao copiar arquivos");
            }
        }

        public void CreateManualReport()
        {
            try
            {
                // With no SlotDisk, this scans the report folder instead of a disk and builds only
                // the summary, which takes plate and team from each file name rather than from a
                // SlotDisk.
                var diskFileInfo = new DiskFileInfo(DockstationId, DiskId, CompanyID, null);
                GetAllFilesPath(ref diskFileInfo, ELDEVEXMainConfig.CONFIG_PATH_REPORT, true);

                // Keeps files whose recording started within the last 8 days up to now, both
                // bounds included.
                string outputFile = ReportService.CreateSummaryReport(diskFileInfo, new ReportFilter()
                {
                    Enabled = true,
                    DtBegin = DateTime.Now.AddDays(-8),
                    DtEnd = DateTime.Now
                });

                // An empty path means no workbook was written, either because nothing was scanned
                // or because the save failed. Otherwise the new file is opened with its default
                // program.
                if (!string.IsNullOrEmpty(outputFile))
                    Process.Start(outputFile);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex, "Erro ao gerar relatorio manual");
            }
        }

        /// <summary>
        /// Creates the folder when it is missing and leaves an existing one as is, with a warning.
        /// Errors are logged, never thrown.
        /// </summary>
        public static void CreateDirSafe(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    Logger.Warn("Pasta " + path + " já existe");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Erro ao criar pasta: " + path, ex);
            }
        }

        /// <summary>
        /// Unlike CreateDirSafe, this empties an existing folder of its top-level files while
        /// keeping subfolders and their contents. Each delete goes through DeleteFileSafe, so one
        /// file that cannot be deleted does not stop the rest.
        /// </summary>
        public static void CreateDirAndCleanUpSafe(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    foreach (var file in Directory.GetFiles(path))
                    {
                        DeleteFileSafe(new FileInfo(file));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Erro ao criar pasta: " + path, ex);
            }
        }

        /// <summary>
        /// Writes into the SmartUpdates folder under the current working directory, which
        /// CopyFirmware later copies from. The folder must already exist, because WriteAllBytes
        /// does not create it, and a file of the same name is overwritten.
        /// </summary>
        public static void SaveFirmware(byte[] binaryFirmware, string fileName)
        {
            try
            {
                string currentPath = Path.Combine(Directory.GetCurrentDirectory(), "SmartUpdates");
                string fullFileName = Path.Combine(currentPath, fileName);

                File.WriteAllBytes(fullFileName, binaryFirmware);

                DirectoryInfo dirInfo = new DirectoryInfo(currentPath);
                // Assigning the property sets the folder's attributes to Hidden alone rather than
                // adding that flag to the ones already set.
                dirInfo.Attributes = FileAttributes.Hidden;
            }
            catch (Exception ex)
            {
                Logger.Error("Erro ao salvar novo firmware", ex);
            }
        }

        public void CopyFirmware(SlotDisk slotDisk)
        {
            try
            {
                // Progress shows 1 while copying and 100 when done, with no step in between.
                this.CurrentView.UpdateFirmwareStatus(slotDisk.idx, 1);
                string currentPath = Path.Combine(Directory.GetCurrentDirectory(), "SmartUpdates");

                foreach (var file in Directory.GetFiles(currentPath))
                {
                    // Every file in SmartUpdates goes to the disk root under the same name,
                    // replacing any file already there.
                    File.Copy(file, Path.Combine(slotDisk.USBDisk.GetRootDiskName(), new FileInfo(file).Name), true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Erro ao copiar firmware para camera: " + slotDisk.USBDisk.GetRootDiskName(), ex);
            }
            // This sits outside the try, so the status reaches 100 and the sound plays even when
            // the copy failed.
            this.CurrentView.UpdateFirmwareStatus(slotDisk.idx, 100);
            SoundService.PlaySound("firmware_copy.ogg");
        }

        /// <summary>
        /// Missing files are skipped, and delete errors are logged rather than thrown.
        /// </summary>
        public static void DeleteFileSafe(FileInfo file)
        {
            try
            {
                if (file.Exists) file.Delete();
            }
            catch (Exception ex)
            {
                Logger.Error("Erro ao deletar arquivo: " + file.FullName, ex);
            }
        }

        private void CopyAllFile(DiskFileInfo diskFileInfo)
        {
            var currentView = this.CurrentView;
            // Counts the bytes handled so far. It also marks whether anything has been handled yet
            // and decides which closing sound plays.
            long totalCopied = 0;
            foreach (var file in diskFileInfo.fileList)
            {
                Logger.Info(" **** File: " + file);
                try
                {
                    string newFileName = "";

                    var fileExtensions = new List<string> { "log", "txt" };

                    // Logs and texts go to CONFIG_PATH_LOG under the end name, renamed to the text
                    // before the first dot plus the copy time. With a slash date separator,
                    // camera.log copied at 14:05:09 becomes camera_140509.log.
                    if (fileExtensions.Contains(file.Extension.Replace(".", string.Empty).ToLower()))
                    {
                        var nameParts = file.Name.Split('.');
                        var baseName = nameParts[0];
                        newFileName = FileInfoExtension.prepareNewPath(new string[] { ELDEVEXMainConfig.CONFIG_PATH_LOG, diskFileInfo.SlotDisk.EndingName, baseName + "_" + DateTime.Now.ToString("HH/mm/ss").Replace("/", "") + file.Extension });
                    }
                    else if (file.Extension.ToLower() == ".mp4" || file.Extension.ToLower() == "mp4")
                    {
                        // Videos go to the path GetMirrorPath gives. The test accepts the
                        // extension with or without its dot.
                        newFileName = new FileInfo(file.FullPath).GetMirrorPath();
                    }
                    else
                    {
                        // Any other file lands directly in CONFIG_PATH_LOG under its own name.
                        newFileName = Path.Combine(ELDEVEXMainConfig.CONFIG_PATH_LOG, file.Name);
                    }

                    FileInfo dest = new FileInfo(newFileName);

                    Logger.Info(" newFileName: " + newFileName);
                    Logger.Info(" dest: " + dest);

                    // The start sound and 1% status are given while nothing has been counted yet,
                    // which is normally on the first file.
                    if (totalCopied == 0)
                    {

                        SoundService.PlaySound("start_copy.ogg");

                        if (currentView != null)
                            currentView.UpdateStatus(diskFileInfo.SlotDisk.idx, 1);
                    }

                    // A missing destination is copied, and one of another size is replaced. One of
                    // equal size is taken as already copied and is counted without copying.
                    if (!dest.Exists)
                    {
                        new FileInfo(file.FullPath).CopyTo(newFileName);
                        totalCopied += file.Length;
                    }
                    else if (dest.Length != file.Length)
                    {
                        dest.Delete();
                        new FileInfo(file.FullPath).CopyTo(newFileName, true);
                        totalCopied += file.Length;
                    }
                    else
                    {
                        totalCopied += file.Length;
                    }

                    if (totalCopied > 0)
                    {

                        // Gives the truncated percent of the scanned total: 300 MB counted of
                        // 1,200 MB gives 25.
                        double TotalPercentage = ((double)totalCopied / diskFileInfo.TotalLength) * 100;
                        int CompletePercentage = (int)TotalPercentage;

                        if (currentView != null)
                            currentView.UpdateStatus(diskFileInfo.SlotDisk.idx, CompletePercentage);
                    }

                    // The origin is removed only after its copy step ran without throwing, so a
                    // failed copy keeps it.
                    if (ELDEVEXMainConfig.CONFIG_DELETE_ORIGIN)
                    {
                        DeleteFileSafe(new FileInfo(file.FullPath));
                    }
                }
                catch (Exception ex)
                {
                    // A file that throws is logged and skipped; its bytes are not counted and the
                    // loop goes on.
                    Logger.Error(ex, "CopyAllFile exception");
                }
            }

            // A separate sound marks a run in which no bytes were counted.
            if (totalCopied == 0)
                SoundService.PlaySound("finish_copy_zero.ogg");
            else
                SoundService.PlaySound("finish_copy.ogg");

            // The finish text and 100% are set whatever total was counted.
            if (currentView != null)
            {
                currentView.UpdateText(diskFileInfo.SlotDisk.idx, $"Finalizado{'\n'}{diskFileInfo.SlotDisk.EndingName}");
                currentView.UpdateStatus(diskFileInfo.SlotDisk.idx, 100);
            }
        }

        /// <summary>
        /// Files in sDir itself are added only on the first level. Deeper folders' files are added
        /// by the parent's loop just before it recurses, so each folder is listed once, depth
        /// first, with the parent before its children.
        /// </summary>
        private void GetAllFilesPath(ref DiskFileInfo parentDiskFileInfo, string sDir, bool bFirstLevel = true)
        {
            try
            {
                if (bFirstLevel)
                {
                    var files = sDir.GetVideoAndLogFiles();
                    foreach (string f in files)
                    {
                        FileInfo fi = new FileInfo(f);
                        parentDiskFileInfo.fileList.Add(fi.ToInfo(parentDiskFileInfo));
                        // TotalLength sums every listed file and is the base for progress
                        // percentages and the report sizes.
                        parentDiskFileInfo.TotalLength += fi.Length;
                    }

                }

                foreach (string d in Directory.GetDirectories(sDir))
                {
                    var files = d.GetVideoAndLogFiles();
                    foreach (string f in files)
                    {
                        FileInfo fi = new FileInfo(f);
                        parentDiskFileInfo.fileList.Add(fi.ToInfo(parentDiskFileInfo));
                        parentDiskFileInfo.TotalLength += fi.Length;
                        Console.WriteLine("[" + sDir + "] - " + fi.FullName);
                    }
                    GetAllFilesPath(ref parentDiskFileInfo, d + "\\", false);
                }
            }
            catch (Exception ex)
            {
                // The catch is per call: an error in one folder stops the rest of that folder's
                // subfolders, while the levels above carry on.
                Logger.Error($" GetAllFilesPath {ex.Message} | {ex.InnerException}");
            }
        }

        #endregion
    }

}
