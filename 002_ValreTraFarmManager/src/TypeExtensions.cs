/*
 * Declares an empty static class; it holds no members.
 */
namespace ValreTra.FarmManager
{
    public static class TypeExtensions
    {
    }
}
