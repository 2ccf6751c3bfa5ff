/*
 * Work type bonus contract: identity, owning work type Guid, description, pay type with a decimal
 * value, and a statutory flag. BonusPayType is backed by int.
 */
using System;

namespace ValreTra.FarmManager.Configuration.Entities
{
    public enum BonusPayType : int
    {
        ProductBonusPrice,
        FixedValue,
        Percentage,
        WeightUnit,
        HourlyValue,
        Multiplier
    }

    public interface IWorkTypeBonus
    {
        Guid Guid { get; set; }

        Guid WorkTypeGuid { get; set; }

        string Description { get; set; }

        BonusPayType Type { get; set; }
        decimal Value { get; set; }

        bool Statutory { get; set; }
    }
}
