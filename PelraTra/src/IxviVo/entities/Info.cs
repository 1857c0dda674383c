using System;

namespace IxviVo.entities
{
    /// <summary>
    /// One file found on a camera or in the report folder, as copied, reported and sent to the API.
    /// </summary>
    public class Info
    {
        public string Name { get; set; }
        public string Extension { get; set; }
        public string FullPath { get; set; }
        public string DirectoryName { get; set; }
        public long Length { get; set; }
        public DateTime DtStartRecord { get; set; }
        public DateTime DtEndRecord { get; set; }
        public string Resolution { get; set; }
    }
}
