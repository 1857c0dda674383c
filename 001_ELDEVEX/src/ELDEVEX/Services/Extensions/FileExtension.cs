using NLog;
using System;

namespace ELDEVEX.Services.Extensions
{
    /// <summary>
    /// Extension helpers for turning month numbers into short names; every call is logged through
    /// NLog.
    /// </summary>
    public static class FileExtension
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
    }
}
