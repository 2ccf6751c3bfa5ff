/*
 * Localized text lookup with optional format arguments, currency formatting and currency symbols.
 */
namespace ValreTra.FarmManager
{
    public interface ILocale
    {
        string GetText(string key);

        string GetText(string key, params object[] args);

        string Format(string text, string currency, params object[] args);

        string GetCurrencySymbol(string code);
    }
}
