/*
 * Maps currency codes to display symbols and Currency records, using fixed tables built once in
 * the static constructor that cover only EUR and GBP. Both lookups first pass the code through
 * LegacySupport, which turns the short forms S, STG and E into GBP or EUR, ignoring case.
 */
using ValreTra.FarmManager.Common.Service;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager
{
    public class CurrencyCodeMapper : ICurrencyResolver
    {
        private static readonly Dictionary<string, string> symbolsByCode;
        private static readonly Dictionary<string, Currency> currenciesByCode;
        private static readonly List<Currency> currencies;

        static CurrencyCodeMapper()
        {
            currencies = new List<Currency>();

            symbolsByCode = new Dictionary<string, string>();
            currenciesByCode = new Dictionary<string, Currency>();

            var EUR = new Currency() { Code = "EUR", Symbol = "€", Name = "Euro" };
            var GBP = new Currency() { Code = "GBP", Symbol = "£", Name = "Sterling" };

            currencies.Add(GBP);
            currencies.Add(EUR);

            symbolsByCode["EUR"] = "€";
            symbolsByCode["GBP"] = "£";

            currenciesByCode["EUR"] = EUR;
            currenciesByCode["GBP"] = GBP;
        }

        public string Resolve(string code)
        {
            // Null, empty or whitespace input is returned as is.
            if (string.IsNullOrWhiteSpace(code)) return code;

            code = LegacySupport(code);

            string symbol;
            // An unknown code falls back to itself. For example, 'USD' returns 'USD', while 'stg'
            // becomes GBP and returns '£'.
            if (!symbolsByCode.TryGetValue(code, out symbol))
            {
                return code;
            }

            return symbol;
        }

        private static string LegacySupport(string code)
        {
            // Only these exact short forms match. Any other code, including lower-case 'eur',
            // passes through unchanged and then misses the case-sensitive tables.
            if (string.Equals("S", code, StringComparison.OrdinalIgnoreCase) || string.Equals("STG", code, StringComparison.OrdinalIgnoreCase))
            {
                code = "GBP";
            }
            else if (string.Equals("E", code, StringComparison.OrdinalIgnoreCase))
            {
                code = "EUR";
            }

            return code;
        }

        /// <summary>
        /// Returns the shared list itself with GBP first, so a change by one caller is seen by all.
        /// </summary>
        public static List<Currency> GetCurrencies() => currencies;

        public static Currency GetCurrency(string code)
        {
            code = LegacySupport(code);
            // Unlike Resolve, this throws: KeyNotFoundException for codes outside the table and
            // ArgumentNullException for null.
            return currenciesByCode[code];
        }
    }

    public class Currency
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
    }
}
