/*
 * Inclusive recording-start window, applied by the summary only when Enabled is set.
 */
using System;

namespace ZenbeRix.Report
{
    public class ReportFilter
    {
        public DateTime DtBegin { get; set; }
        public DateTime DtEnd { get; set; }
        public bool Enabled { get; set; } = false;
    }
}
