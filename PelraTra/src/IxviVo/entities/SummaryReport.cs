/*
 * Aggregate report adding a copied-file count and a total size in gigabytes.
 */
using PelraTra.Entities;

namespace IxviVo.entities
{
    public class SummaryReport : BaseReport
    {
        public int FilesCopied { get; set; }

        public double FilesSizeGB { get; set; }
    }
}
