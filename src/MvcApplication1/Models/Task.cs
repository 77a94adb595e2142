/*
 * Holds one task's identifier, name and optional start and end date-time values.
 */
using System;

namespace MvcApplication1.Models
{
    public class Task
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
