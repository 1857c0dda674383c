/*
 * Groups the files of one disk: the constructor sets three Guid identifiers and an optional
 * SlotDisk, fileList collects Info entries, and TotalLength is assigned separately.
 */
using System;
using System.Collections.Generic;

namespace IxviVo.entities
{
    public class DiskFileInfo
    {
        /// <summary>
        /// Starts empty and is a public field, so callers add to it directly; nothing here keeps
        /// TotalLength in step with its contents.
        /// </summary>
        public List<Info> fileList = new List<Info>();
        public DiskFileInfo(Guid dockstationId, Guid diskId, Guid partnerId, SlotDisk slotDisk = null)
        {
            this.DockstationId = dockstationId;
            this.DiskId = diskId;
            this.PartnerId = partnerId;
            this.SlotDisk = slotDisk;
        }

        public Guid DockstationId { get; set; }
        public Guid DiskId { get; set; }
        public Guid PartnerId { get; set; }

        public SlotDisk SlotDisk { get; set; }

        public long TotalLength { get; set; }
    }
}
