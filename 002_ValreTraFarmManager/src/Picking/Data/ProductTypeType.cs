/*
 * The three kinds an entry can be: product, type or container.
 */
namespace ValreTra.FarmManager.Picking.Data
{
    public enum ProductTypeType { Product, Type, Container}
}
