/*
 * Serves localized strings from project resources and formats text with a currency-specific
 * symbol, reading the current thread's culture on each call. The currency resolver is fetched from
 * the service locator on first use and then kept.
 */
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Properties;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace ValreTra.FarmManager
{
    public class WpfLocale : ILocale
    {
        ICurrencyResolver resolver;

        CultureInfo CurrentCulture { get => System.Threading.Thread.CurrentThread.CurrentCulture; }

        public string GetText(string key)
        {
            // Returns null when the key is missing from the culture and its fallbacks.
            return Resources.ResourceManager.GetString(key, CurrentCulture);
        }

        public string GetText(string key, params object[] args)
        {
            var pattern = Resources.ResourceManager.GetString(key, CurrentCulture);

            // A missing key yields null rather than an exception, while a pattern whose
            // placeholders exceed args throws FormatException.
            if (pattern != null) return string.Format(pattern, args);
            else return null;
        }

        /// <summary>
        /// Keyed by currency code. Each entry clones the culture that was current when the entry
        /// was created, so a later culture change does not reach cached codes.
        /// </summary>
        readonly Dictionary<string, NumberFormatInfo> formatterCache = new Dictionary<string, NumberFormatInfo>();

        public string Format(string text, string currency, params object[] args)
        {
            NumberFormatInfo provider;

            if (string.IsNullOrWhiteSpace(currency))
            {
                // Cloned because CurrentInfo is read-only. A blank currency keeps the culture's
                // own symbol and is not cached.
                provider = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            }
            else if(!formatterCache.TryGetValue(currency, out provider))
            {
                provider = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
                // For example, if the resolver maps 'GBP' to '£', then {0:C} of 5 under en-US
                // formats as £5.00.
                provider.CurrencySymbol = GetResolver().Resolve(currency);
                formatterCache[currency] = provider;
            }

            return string.Format(provider, text, args);
        }

        public string GetCurrencySymbol(string code) => GetResolver().Resolve(code);

        private ICurrencyResolver GetResolver()
        {
            return resolver ?? (resolver = ServiceLocator.Current.GetInstance<ICurrencyResolver>());
        }
    }
}
