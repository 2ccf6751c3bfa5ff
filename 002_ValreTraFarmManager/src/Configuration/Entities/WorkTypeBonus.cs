/*
 * Abstract base of the date, weekday and pick-rate bonus variants, holding the bonus Guid, the
 * owning work type's Guid, a description, a pay type, a value and a statutory flag.
 */
using System;

namespace ValreTra.FarmManager.Configuration.Entities
{
    public abstract class WorkTypeBonus : IWorkTypeBonus
    {
	    public Guid Guid { get; set; }
	    public Guid WorkTypeGuid { get; set; }
	    public string Description { get; set; }
	    public BonusPayType Type { get; set; }
	    public decimal Value { get; set; }
	    public bool Statutory { get; set; }
    }
}
