using IxviVo.entities;
using NLog;
using NReco.VideoInfo;
using PelraTra.Entities;
using System;
using System.IO;
using System.Linq;

namespace ELDEVEX.Services.Extensions
{
    /// <summary>
    /// File helpers: where a camera's files are copied, what a scanned file records, and month
    /// numbers turned into short names; every month call is logged through NLog.
    /// </summary>
    public static class FileInfoExtension
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static string ToMonthString(this string value)
        {
            try
            {
                Logger.Info("ToMonthString | value: " + value);
                // A value that is not a number throws here; the catch logs it and the input string
                // is returned as it came in.
                int month = Convert.ToInt32(value);
                switch (month)
                {
                    case 1: value = "JAN"; break;
                    case 2: value = "FEV"; break;
                    case 3: value = "MAR"; break;
                    case 4: value = "ABR"; break;
                    case 5: value = "MAI"; break;
                    case 6: value = "JUN"; break;
                    case 7: value = "JUL"; break;
                    case 8: value = "AGO"; break;
                    case 9: value = "SET"; break;
                    case 10: value = "OUT"; break;
                    case 11: value = "NOV"; break;
                    // Anything outside 1 to 11 maps to "DEZ", so 0, 13 or -1 all come back as
                    // December.
                    default: value = "DEZ"; break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "ToMonthString | value: " + value );
            }
            Logger.Info("ToMonthString returned " + value);
            return value;
        }

        /// <summary>
        /// Combines the parts into one path, creates its folder and returns the path.
        /// </summary>
        public static string prepareNewPath(string[] parts)
        {
            var path = Path.Combine(parts);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>
        /// Where a camera's video is copied: VIDEO_FOLDER/plate/year/month/name, by the file's last
        /// write time.
        /// </summary>
        public static string GetMirrorPath(this FileInfo file)
        {
            return prepareNewPath(new string[] {
                ELDEVEXMainConfig.CONFIG_PATH_VIDEOS,
                file.Name.GetEndingName(),
                file.LastWriteTime.ToString("yyyy"),
                file.LastWriteTime.Month.ToString().ToMonthString(),
                file.Name });
        }

        /// <summary>
        /// The scanned file's record. A video's recording ends at its last write time and starts
        /// its duration earlier; other files start and end at their last write time.
        /// </summary>
        public static Info ToInfo(this FileInfo file, DiskFileInfo diskFileInfo)
        {
            var info = new Info()
            {
                Name = file.Name,
                Extension = file.Extension,
                FullPath = file.FullName,
                DirectoryName = file.DirectoryName,
                Length = file.Length,
                DtStartRecord = file.LastWriteTime,
                DtEndRecord = file.LastWriteTime
            };

            if (file.Extension.ToLower() == ".mp4")
            {
                var media = new FFProbe().GetMediaInfo(file.FullName);
                var video = media.Streams.FirstOrDefault(s => s.CodecType == "video");
                if (video != null)
                    info.Resolution = video.Width + "x" + video.Height;
                info.DtStartRecord = info.DtEndRecord - media.Duration;
            }
            return info;
        }
    }
}
