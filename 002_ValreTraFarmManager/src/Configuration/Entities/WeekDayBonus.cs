/*
 * Work-type bonus variant tied to one DayOfWeek, on top of the inherited bonus fields.
 */
using System;

namespace ValreTra.FarmManager.Configuration.Entities
{
    public class WeekDayBonus : WorkTypeBonus
    {
        public DayOfWeek DayOfWeek { get; set; }
    }
}
