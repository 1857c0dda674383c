/*
 * Holds one slot's index, a numeric state and three text labels.
 */
namespace IxviVo.entities
{
    public class SlotDisk
    {
        /// <summary>
        /// state is a plain int, so nothing limits it to these two values.
        /// </summary>
        public const int ST_ONGOING = 1;
        public const int ST_STOPPED = 2;
        public int idx { get; set; }
        public int state { get; set; }
        public string USBDisk { get; set; }
        public string EndingName { get; set; }
        public string TeamName { get; set; }



    }
}
