/*
 * Turns a currency code into its symbol through an ICurrencyResolver, which is fetched from the
 * service locator on first use and then cached in a static field.
 */
namespace ValreTra.FarmManager.Common.Service
{
    using ValreTra.FarmManager.Infrastructure;

    public static class Currencies
    {
        private static ICurrencyResolver resolver;

        public static string GetSymbol(string code)
        {
            return GetResolver().Resolve(code);
        }

        private static ICurrencyResolver GetResolver()
        {
            return resolver ?? (resolver = ServiceLocator.Current.GetInstance<ICurrencyResolver>());
        }
    }
}
