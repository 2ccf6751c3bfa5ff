/*
 * Kinds of work type bonus: weekly, date or picking.
 */
namespace ValreTra.FarmManager.Configuration.Data
{
    public enum WorkTypeBonusType
    {
        Weekly,
        Date,
        Picking
    }
}
