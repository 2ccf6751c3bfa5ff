/*
 * Maps a currency code to a resolved string.
 */
namespace ValreTra.FarmManager.Common.Service
{
    public interface ICurrencyResolver
    {
        string Resolve(string code);
    }
}
