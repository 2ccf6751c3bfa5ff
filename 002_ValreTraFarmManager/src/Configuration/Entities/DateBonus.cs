/*
 * Work-type bonus variant that carries one calendar Date alongside the inherited bonus fields.
 */
using System;

namespace ValreTra.FarmManager.Configuration.Entities
{
    public class DateBonus : WorkTypeBonus
    {
	    public DateTime Date { get; set; }
    }
}
