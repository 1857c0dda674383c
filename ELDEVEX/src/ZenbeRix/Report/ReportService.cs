/*
 * Builds Excel workbooks from templates in the Files folder and turns on/off lines in log files
 * into events. Both report methods collect rows from a DiskFileInfo's file list, fill a template
 * with EPPlus, and save the result under CONFIG_PATH_REPORT with team, plate and time in the name.
 * The summary takes plate and team from each video's file name and can be narrowed by a
 * ReportFilter. The detail report takes them from the SlotDisk and lists every file that is
 * neither a log nor a text. GetEventsFromLog sends its events on through RESTService before
 * returning them.
 */
using NLog;
using OfficeOpenXml;
using ELDEVEX.Services.Extensions;
using PelraTra.Entities;
using IxviVo.entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Event = PelraTra.Entities.Evento;

namespace ZenbeRix.Report
{
    public class ReportService
    {

        #region Logging

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        public string CreateSummaryReport(DiskFileInfo diskFileInfo, ReportFilter filter)
        {
            Logger.Info("Creating new Summary Report...| " + ELDEVEXMainConfig.CONFIG_PATH_REPORT);

            // Zero scanned bytes returns an empty string, which CreateManualReport reads as no
            // report.
            if (diskFileInfo.TotalLength == 0)
            {
                Logger.Warn("No files found...| " + ELDEVEXMainConfig.CONFIG_PATH_REPORT);
                return string.Empty;
            }

            // Totals all listed files, whatever their type and whatever the filter.
            var TotalFilesSize = diskFileInfo.fileList.Sum(c => c.Length);
            var DiskUsage = diskFileInfo.fileList.Sum(c => c.Length) / diskFileInfo.TotalLength;

            // Sizes below divide bytes by 1073741824 (2^30) and round to 3 places, so
            // 1,610,612,736 bytes gives 1.5.
            List<SummaryReport> report = new List<SummaryReport>();

            foreach (var file in diskFileInfo.fileList)
            {
                try
                {
                    // Both bounds are inclusive. Files outside the window give no row but still
                    // count in FilesCopied and the sizes.
                    if (filter.Enabled)
                        if (!(file.DtStartRecord >= filter.DtBegin && file.DtStartRecord <= filter.DtEnd))
                        {
                            Logger.Warn("Skipping line by invalid filter");
                            continue;
                        }

                    // Only .mp4 files give rows. Plate and team come from each file's name, so no
                    // SlotDisk is needed here.
                    if (file.Extension.ToLower() == ".mp4")
                        report.Add(new SummaryReport()
                        {
                            Parceira = ELDEVEXMainConfig.CONFIG_PARCEIRA,
                            Base = ELDEVEXMainConfig.CONFIG_BASE,
                            Placa = file.Name.GetEndingName(),
                            Equipe = file.Name.GetTeamName(),
                            DtCopy = DateTime.Now,
                            DiskSizeGB = Math.Round((double)diskFileInfo.TotalLength / 1073741824, 3),
                            DiskUsageGB = Math.Round((double)DiskUsage / 1073741824, 3),
                            FilesCopied = diskFileInfo.fileList.Count,
                            FilesSizeGB = Math.Round((double)TotalFilesSize / 1073741824, 3)
                        });

                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error when processing header lines");
                }
            }


            var workBookPath = Path.Combine(Directory.GetCurrentDirectory(), "Files", "template_pwc_sumarizado.xlsx");

            using (ExcelPackage package = new ExcelPackage(new FileInfo(workBookPath)))
            {
                try
                {
                    ExcelWorksheet worksheet = package.Workbook.Worksheets[1];
                    int j = 1;

                    foreach (SummaryReport item in report)
                    {
                        try
                        {
                            j = 1;
                            // Every item writes to row 7 from column 1, so the saved sheet holds
                            // the values of the last row built.
                            worksheet.Cells[7, j++].Value = item.Equipe;
                            worksheet.Cells[7, j++].Value = item.Placa;
                            worksheet.Cells[7, j++].Value = item.Parceira;
                            worksheet.Cells[7, j++].Value = item.Base;
                            // A date cell, shown in the current culture's short date.
                            worksheet.Cells[7, j].Style.Numberformat.Format = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                            worksheet.Cells[7, j++].Value = item.DtCopy;
                            worksheet.Cells[7, j++].Value = item.DiskSizeGB;
                            worksheet.Cells[7, j++].Value = item.FilesSizeGB;
                            worksheet.Cells[7, j++].Value = item.FilesCopied;
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Error when processing header lines");
                        }
                    }

                    Logger.Info("Copying to Report Path: " + ELDEVEXMainConfig.CONFIG_PATH_REPORT);

                    var firstReportItem = report.FirstOrDefault();

                    // The name uses the first row's team and plate plus the time. H gives the hour
                    // without a leading zero, so 9:05:03 becomes 9_05_03.
                    string folderPath = Path.Combine(ELDEVEXMainConfig.CONFIG_PATH_REPORT, "report_dock_" + firstReportItem.Equipe + "_" + firstReportItem.Placa + "_" + DateTime.Now.ToString("yyyy_MM_dd_H_mm_ss") + ".xlsx");
                    Logger.Info("RPT - ARQUIVO SALVO EM: " + folderPath);
                    package.SaveAs(new System.IO.FileInfo(folderPath));

                    // The path is returned so CreateManualReport can open it. Any error in this
                    // block is logged and yields an empty string instead.
                    return folderPath;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
                return string.Empty;

            }
        }

        public void CreateDetailReport(DiskFileInfo diskFileInfo)
        {
            Logger.Info("Creating new Report Detailed...| " + ELDEVEXMainConfig.CONFIG_PATH_REPORT);

            // As in the summary, a scan with no bytes makes no report.
            if (diskFileInfo.TotalLength == 0)
                return;

            var TotalFilesSize = diskFileInfo.fileList.Sum(c => c.Length);
            var DiskUsage = diskFileInfo.fileList.Sum(c => c.Length) / diskFileInfo.TotalLength;

            // Plate and team come from the SlotDisk, so this method needs one with those names
            // set, as StartCopy does before calling it.
            List<DetailReport> report = new List<DetailReport>();

            foreach (var file in diskFileInfo.fileList)
            {
                Logger.Info("CreateDetailReport - file.Name: " + file.Name);
                // Every file whose extension contains neither "log" nor "txt" gets a row, videos
                // and other types alike, with no date filter.
                if (!file.Extension.ToLower().Contains("log") && !file.Extension.ToLower().Contains("txt"))
                {
                    // File sizes divide bytes by 1048576 (2^20) and round to 2 places, so
                    // 52,428,800 bytes gives 50. The duration is the TimeSpan text from record
                    // start to end, such as 00:05:30.
                    report.Add(new DetailReport()
                    {
                        Parceira = ELDEVEXMainConfig.CONFIG_PARCEIRA,
                        Base = ELDEVEXMainConfig.CONFIG_BASE,
                        Placa = diskFileInfo.SlotDisk.EndingName,
                        Equipe = diskFileInfo.SlotDisk.TeamName,
                        DtCopy = DateTime.Now,
                        DiskSizeGB = Math.Round((double)diskFileInfo.TotalLength / 1073741824, 3),
                        DiskUsageGB = Math.Round((double)DiskUsage / 1073741824, 3),
                        Filename = file.Name,
                        FileExt = file.Extension,
                        FileSizeMB = Math.Round((double)file.Length / 1048576, 2),
                        FileResolution = file.Resolution,
                        FileDuration = (file.DtEndRecord - file.DtStartRecord).ToString()
                    });
                }
            }

            string workBookPath = Path.Combine(Directory.GetCurrentDirectory(), "Files", "template_pwc_individual.xlsx");

            using (ExcelPackage package = new ExcelPackage(new FileInfo(workBookPath)))
            {
                ExcelWorksheet worksheet = package.Workbook.Worksheets[1];

                // Writes one row per item from row 7 down, 11 columns each.
                int i = 7;
                int j = 1;

                foreach (DetailReport item in report)
                {
                    j = 1;
                    worksheet.Cells[i, j++].Value = item.Equipe;
                    worksheet.Cells[i, j++].Value = item.Placa;
                    worksheet.Cells[i, j++].Value = item.Parceira;
                    worksheet.Cells[i, j++].Value = item.Base;
                    worksheet.Cells[i, j].Style.Numberformat.Format = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                    worksheet.Cells[i, j++].Value = item.DtCopy;
                    worksheet.Cells[i, j++].Value = item.DiskSizeGB;
                    worksheet.Cells[i, j++].Value = item.Filename;
                    worksheet.Cells[i, j++].Value = item.FileSizeMB;
                    worksheet.Cells[i, j++].Value = item.FileExt;
                    worksheet.Cells[i, j++].Value = item.FileResolution;
                    worksheet.Cells[i, j++].Value = item.FileDuration;
                    i++;

                }

                // A disk with only logs and texts has no rows and makes no report. There is no
                // try/catch around saving, so an I/O error propagates to the caller.
                var firstReportItem = report.FirstOrDefault();
                if (firstReportItem == null)
                    return;

                string folderPath = Path.Combine(ELDEVEXMainConfig.CONFIG_PATH_REPORT, "report_" + firstReportItem.Equipe + "_" + firstReportItem.Placa + "_" + DateTime.Now.ToString("yyyy_MM_dd_H_mm_ss") + ".xlsx");
                Logger.Info("RPT - ARQUIVO SALVO EM: " + folderPath);
                package.SaveAs(new System.IO.FileInfo(folderPath));
            }
        }

        public List<Event> GetEventsFromLog(string plateName, string cameraName, DiskFileInfo diskFileInfo)
        {
            // _event only holds each line's split tokens; every matching line becomes a new Event.
            Event _event = new Event();
            List<Event> eventList = new List<Event>();

            foreach (var file in diskFileInfo.fileList)
            {

                var fileExtensions = new List<string> { "log", "txt" };
                if (fileExtensions.Contains(file.Extension.Replace(".", string.Empty).ToLower()))
                {
                    string fileName = Path.Combine(file.DirectoryName, file.Name);

                    var text = File.ReadAllLines(fileName);

                    foreach (var line in text)
                    {
                        // IndexOf > 0 requires the keyword to appear after the start of the line,
                        // so a line that begins with it is skipped.
                        if (line.IndexOf("Ligando") > 0 || line.IndexOf("Desligando") > 0)
                        {
                            // The line is expected to be space-separated as date, time, one more
                            // token, then the keyword; a shorter line is skipped.
                            _event.AuxSplit = line.Split(' ');
                            if (_event.AuxSplit.Length < 4)
                                continue;

                            // Date and time are parsed with the invariant culture. A token that
                            // fails to parse throws a FormatException, which is not caught here
                            // and ends the whole StartCopy run. Only a fourth token exactly
                            // "Ligando" gives type 0; any other matching line, such as "<date>
                            // <time> <tag> Desligando", gives 1. CompanyId is taken from the
                            // scan's PartnerId.
                            eventList.Add(new Event
                            {
                                EventDate = Convert.ToDateTime(_event.AuxSplit[0] + " " + _event.AuxSplit[1], System.Globalization.CultureInfo.InvariantCulture),
                                EventType = (_event.AuxSplit[3] == "Ligando" ? 0 : 1), //0 Ligando 1 Desligando,
                                Camera = cameraName,
                                Team = plateName,
                                CompanyId = diskFileInfo.PartnerId
                            });

                        }

                    }
                }
            }

            // Called even with an empty list; the returned list is never null.
            RESTService.CreateEvent(eventList);

            return eventList;

        }

    }
}
