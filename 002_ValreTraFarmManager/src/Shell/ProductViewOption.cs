namespace ValreTra.FarmManager.Shell
{
    /// <summary>
    /// How product quantities are shown: in punnets or in crates. Ref is the value the setting stores.
    /// </summary>
    public class ProductViewOption
    {
        public ProductViewOption(string reference)
        {
            Ref = reference;
        }

        public string Ref { get; private set; }

        /// <summary>
        /// The name shown for the option, which is its stored value.
        /// </summary>
        public string Name
        {
            get { return Ref; }
        }
    }

    /// <summary>
    /// The view options, and the one a stored setting names (null for none).
    /// </summary>
    public static class ProductViewOptions
    {
        public static readonly ProductViewOption Punnets = new ProductViewOption("Punnets");

        public static readonly ProductViewOption Crates = new ProductViewOption("Crates");

        public static ProductViewOption Parse(string reference)
        {
            return reference == Punnets.Ref ? Punnets : reference == Crates.Ref ? Crates : null;
        }
    }
}
