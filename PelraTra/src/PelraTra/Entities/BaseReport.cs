/*
 * Abstract base shared by DetailReport and SummaryReport, with text labels, a copy date, and disk
 * size and usage in gigabytes.
 */
using System;

namespace PelraTra.Entities
{
    public abstract class BaseReport
    {
        public string Parceira { get; set; }
        public string Base { get; set; }
        public string Placa { get; set; }
        public string Equipe { get; set; }
        public DateTime DtCopy { get; set; }
        public double DiskSizeGB { get; set; }
        public double DiskUsageGB { get; set; }
    }
}
