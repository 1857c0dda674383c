/*
 * Per-file report entry that adds to BaseReport the file's name, its size in megabytes, its
 * extension, its resolution and its duration.
 */
using PelraTra.Entities;

namespace IxviVo.entities
{
    public class DetailReport : BaseReport
    {
        public string Filename { get; set; }
        public double FileSizeMB { get; set; }
        public string FileExt { get; set; }

        public string FileResolution { get; set; }

        public string FileDuration { get; set; }
    }
}
