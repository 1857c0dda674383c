/*
 * Tracks docked disks by drive string, gives each one the lowest free screen slot and starts its
 * copy. AttachDisk first waits for pending removals, then picks a slot with GetAvailableSlot,
 * records the SlotDisk and hands it to CopyService.Start. RemoveDisk resets the slot on a worker
 * task and then drops the entry, which is why AttachDisk waits.
 */
using NLog;
using ELDEVEXMain.views;
using IxviVo.entities;
using ZenbeRix.Copy;
using ZenbeRix.Sound;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenbeRix.Disk
{
    public class DiskManager
    {
        #region Logging  
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #endregion

        /// <summary>
        /// Used only as the dictionary's initial capacity.
        /// </summary>
        private const int MAX_DISKS = 32;

        /// <summary>
        /// One instance serves all disks. Start makes a fresh CopyService for each task, so this
        /// holds no per-disk state.
        /// </summary>
        private CopyService CopyTaskService = new CopyService();
        /// <summary>
        /// Keyed by the drive string. It is locked because RemoveDisk's task reads and removes
        /// entries off the calling thread.
        /// </summary>
        private Dictionary<string, SlotDisk> Disks = new Dictionary<string, SlotDisk>(MAX_DISKS);
        /// <summary>
        /// Removals not yet awaited by an attach; the drive watch calls attach and remove in turn.
        /// </summary>
        private List<Task> Removals = new List<Task>();

        public void AttachDisk(string Disk, DockView view, bool bSmartUpdateEnabled)
        {
            try
            {
                // A disk removed and docked again must be out of the dictionary first, and a freed
                // slot reset on screen before it is given again.
                Task.WaitAll(Removals.ToArray());
                Removals.Clear();
                int sIndex = GetAvailableSlot();
                SlotDisk slotDisk = new SlotDisk()
                {
                    idx = sIndex,
                    USBDisk = Disk,
                    state = SlotDisk.ST_ONGOING
                };

                // The slot shows "Carregando" before the entry is added. If the drive string is
                // already a key, Add throws, the error is logged and no copy starts.
                view.UpdateText(slotDisk.idx, "Carregando");
                lock (Disks)
                    Disks.Add(Disk, slotDisk);

                Logger.Info($"Conectado Disk {Disk} - Slot {slotDisk.idx}");

                CopyTaskService.Start(slotDisk, view, bSmartUpdateEnabled);
            }
            catch (Exception ex)
            {
                Logger.Error("AttachDisk " + Disk, ex);
            }
        }

        public void RemoveDisk(string disk, DockView view)
        {
            try
            {
                // The disconnect sound plays at once; the slot reset follows on a worker task.
                SoundService.PlaySound("turin_disconnect.ogg");

                // The slot reset and the removal from the dictionary run on a worker thread, so
                // GetAvailableSlot can briefly still see the old slot as taken; AttachDisk waits
                // for them.
                Removals.Add(Task.Factory.StartNew(() =>
                {
                    try
                    {
                        SlotDisk slotDisk;
                        // A drive string that is not in the dictionary throws here. The catch logs
                        // it, and the Remove below still runs, doing nothing for a missing key.
                        lock (Disks)
                            slotDisk = Disks[disk];
                        if (slotDisk != null)
                        {
                            view.UpdateText(slotDisk.idx, "Aguardando...");
                            view.UpdateStatus(slotDisk.idx, 0);
                        }
                        else
                        {
                            Logger.Error("Error when setting AGUARDANDO...");
                            foreach (var item in Disks)
                            {
                                Logger.Error($"DISK: {disk} --- IDX :{item.Value.idx} - USBDisk :{item.Value.USBDisk} - EndingName :{item.Value.EndingName} - TeamName :{item.Value.TeamName}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error when setting AGUARDANDO...");
                    }

                    lock (Disks)
                        Disks.Remove(disk);
                }));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error when setting AGUARDANDO...");
            }
        }

        public int GetAvailableSlot()
        {
            // Walks the sorted used indices to find the lowest gap. For [0, 1, 3], slot moves to 2
            // and is returned at 3; [0, 1, 2] ends with 3; an empty dictionary gives 0. If an
            // exception occurs, the slot reached so far is returned.
            int slot = 0;

            try
            {
                List<int> usedSlots;
                lock (Disks)
                    usedSlots = Disks.OrderBy(kp => kp.Value.idx).Select(kp => kp.Value.idx).ToList();

                foreach (var value in usedSlots)
                {
                    // A repeated index, such as a second 0 after slot has moved to 1, falls to the
                    // last branch, where it is logged and skipped.
                    if (value == slot)
                        slot++;
                    else if (slot < value)
                        return slot;
                    else
                        Logger.Warn($"GetAvailableSlot: {slot}");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GetAvailableSlot", ex);
            }

            return slot;
        }
    }
}
