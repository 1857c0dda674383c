using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;

namespace ELDEVEX.Services.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Keeps .txt and .log entries as well as .mp4. The match is a lowercase substring test, so
        /// "a.MP4.bak" also passes.
        /// </summary>
        public static List<string> GetOnlyMP4(this string[] fileNameList)
        {
            return (from x in fileNameList where x.ToLower().Contains(".mp4") || x.ToLower().Contains(".txt") || x.ToLower().Contains(".log") select x).ToList();
        }
        public static List<string> GetFilesMP4(this string path)
        {
            // Lists only the top folder, not subfolders.
            return Directory.GetFiles(path).GetOnlyMP4();
        }      
        /// <summary>
        /// Splits a count of seconds into hours, minutes and seconds with no zero padding, e.g.
        /// 3725 gives "1:2:5".
        /// </summary>
        public static string ToHourString(this int segundos)
        {
            var horas = (int)segundos / 3600;
            var minutos = (int)((segundos % 3600) / 60);
            var segundosx = (int)((segundos % 3600) % 60);
            return $"{horas}:{minutos}:{segundosx}";
        }
    }
    class StringComparer : IEqualityComparer<object>
    {
        public bool Equals(object x, object y)
        {
            // Both branches compare object references, so two equal strings held in separate
            // instances are not equal here.
            if (x == y) return true;
            else if (x == null || y == null) return false;
            else return x == y;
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
