/*
 * Kinds of work type: picking, salary, hour or none.
 */
namespace ValreTra.FarmManager.Configuration.Data
{
    public enum WorkTypeType
    {
        Picking,
        Salary,
        Hour,
        None
    }
}
