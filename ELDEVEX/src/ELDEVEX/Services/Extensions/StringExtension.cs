using IxviVo.entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ELDEVEX.Services.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Keeps .txt and .log entries as well as .mp4. The match is a lowercase substring test, so
        /// "a.MP4.bak" also passes.
        /// </summary>
        public static List<string> GetOnlyVideosAndLogs(this string[] fileNameList)
        {
            return (from x in fileNameList where x.ToLower().Contains(".mp4") || x.ToLower().Contains(".txt") || x.ToLower().Contains(".log") select x).ToList();
        }
        public static List<string> GetVideoAndLogFiles(this string path)
        {
            // Lists only the top folder, not subfolders.
            return Directory.GetFiles(path).GetOnlyVideosAndLogs();
        }      
        /// <summary>
        /// Splits a count of seconds into hours, minutes and seconds with no zero padding, e.g.
        /// 3725 gives "1:2:5".
        /// </summary>
        public static string ToHourString(this int segundos)
        {
            var horas = segundos / 3600;
            var minutos = (segundos % 3600) / 60;
            var segundosx = (segundos % 3600) % 60;
            return $"{horas}:{minutos}:{segundosx}";
        }

        /// <summary>
        /// The number in the text, or 0 when it is missing or not a number.
        /// </summary>
        public static int ToInt(this string value)
        {
            int.TryParse(value, out int result);
            return result;
        }

        public static uint ToUInt(this string value)
        {
            uint.TryParse(value, out uint result);
            return result;
        }

        /// <summary>
        /// True only for "true", in any case.
        /// </summary>
        public static bool IsTrue(this string value)
        {
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The drive that holds the path, as DriveInfo names it: the longest drive name that the
        /// full path starts with, e.g. "D:\" for "D:\videos", or "/media/cam1" for a camera
        /// mounted there.
        /// </summary>
        public static string GetRootDiskName(this string path)
        {
            var fullPath = Path.GetFullPath(path);
            return DriveInfo.GetDrives()
                .Select(d => d.Name)
                .Where(name => fullPath.StartsWith(name))
                .OrderByDescending(name => name.Length)
                .FirstOrDefault();
        }

        /// <summary>
        /// Camera files are named team_..._plate.ext: the team is the text before the first '_',
        /// the whole name without its extension when there is none.
        /// </summary>
        public static string GetTeamName(this string fileName)
        {
            var name = Path.GetFileNameWithoutExtension(fileName);
            return name.Split('_').First();
        }

        /// <summary>
        /// The plate: the text after the last '_' of the name without its extension.
        /// </summary>
        public static string GetEndingName(this string fileName)
        {
            var name = Path.GetFileNameWithoutExtension(fileName);
            return name.Split('_').Last();
        }

        public static string GetTeamName(this List<Info> fileList)
        {
            return fileList.NamingFile().GetTeamName();
        }

        public static string GetEndingName(this List<Info> fileList)
        {
            return fileList.NamingFile().GetEndingName();
        }

        /// <summary>
        /// The file whose name gives a camera's team and plate: its first video, else its first file.
        /// </summary>
        private static string NamingFile(this List<Info> fileList)
        {
            return (fileList.FirstOrDefault(f => f.Extension.ToLower() == ".mp4") ?? fileList.First()).Name;
        }
    }
    class StringComparer : IEqualityComparer<object>
    {
        public bool Equals(object x, object y)
        {
            if (x == y) return true;
            else if (x == null || y == null) return false;
            else return x.Equals(y);
        }

        public int GetHashCode(object obj)
        {
            if (obj == null) return 0;
            int hCode = obj == null ? 0 : obj.GetHashCode();
            int hCode2 = obj.GetHashCode();
            return hCode ^ hCode2;
        }
    }
}
