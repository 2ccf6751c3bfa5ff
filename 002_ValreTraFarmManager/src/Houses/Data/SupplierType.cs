/*
 * Supplier kinds: compost or peat.
 */
namespace ValreTra.FarmManager.Houses.Data
{
    public enum SupplierType
    {
        Compost,
        Peat
    }
}
