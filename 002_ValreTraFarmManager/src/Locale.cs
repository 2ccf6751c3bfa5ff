/*
 * Holds the process-wide ILocale in a static property. Until SetCurrent replaces it, DummyLocale
 * is used. DummyLocale returns texts as their keys, and its Format ignores the currency and uses
 * the current culture.
 */
namespace ValreTra.FarmManager
{
	internal class DummyLocale : ILocale
	{
	    public string GetText(string key)
	    {
	        return key;
	    }

	    public string GetText(string key, params object[] args)
	    {
	        return string.Format(key, args);
	    }

	    public string Format(string text, string currency, params object[] args)
	    {
	        return string.Format(text, args);
	    }

	    public string GetCurrencySymbol(string code)
	    {
	        return code;
	    }
	}

	public static class Locale
	{
        static Locale()
        {
            Current = new DummyLocale();
        }

		public static ILocale Current { get; private set; }

		public static void SetCurrent(ILocale current)
		{
			Current = current;
		}
	}
}
