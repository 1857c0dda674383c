/*
 * Event data with a date, a numeric type, a camera, a team and a company Guid.
 */
using System;

namespace PelraTra.Entities
{
    public class EventViewModel
    {
        public DateTime EventDate { get; set; }
        public int EventType { get; set; }

        public string Camera { get; set; }

        public string Team { get; set; }

        public Guid CompanyId { get; set; }
    }
}
