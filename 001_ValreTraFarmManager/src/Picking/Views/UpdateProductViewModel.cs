/*
 * Edits one product in a modal form. The constructor copies the product's values into text and
 * typed properties. Each setter raises a CanSave notice and recalculates the per-kilogram and
 * per-pound price labels, and Save writes the values back into the same product object before
 * sending an update request. CanSave also parses the text: its TryParse calls fill the decimal
 * fields that Save reads, so CanSave must have been evaluated on the current text before Save
 * runs. Picking a system type also picks the ordinary type named by the letters at the end of its
 * code. Delete sends a deactivation request after a Yes/No confirmation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Picking.Views;
using ValreTra.FarmManager.UI;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Shell.Data;

namespace ValreTra.FarmManager.Picking.Views
{
    public class UpdateProductViewModel : ModalViewModelBase
    {
        /// <summary>
        /// The product being edited. Save writes into this same instance, which is then passed to
        /// both requests and both callbacks.
        /// </summary>
        private readonly ProductData product;
        /// <summary>
        /// Called with the saved product only after the update request succeeds, before the modal
        /// closes.
        /// </summary>
        private readonly Action<ProductData> productUpdated;
        /// <summary>
        /// Called with the product after a successful deactivation, once the modal has already been
        /// closed.
        /// </summary>
        private readonly Action<ProductData> productRemoved;

        /// <summary>
        /// Text exactly as typed in the form. It may not parse, which CanSave reports by returning
        /// false.
        /// </summary>
        private string name;
        private string weight;
        private string pickingValue;
        private string pickingBonusValue;
        /// <summary>
        /// Filled as a side effect of CanSave's TryParse calls and read by Save. A failed parse
        /// leaves 0 here.
        /// </summary>
        private decimal decimalWeight;
        private decimal decimalPickingValue;
        private decimal decimalPickingBonusValue;
        private int crateQuantity;
        private List<string> categories;
        private string category;
        private bool hasCrates;
        private decimal price;
        private Currency priceCurrency;
        private List<Currency> currencies;
        private string pricePerWeightLb;
        private string pickedBonusPricePerWeightLb;
        private string pickedPricePerWeightLb;
        private string pricePerWeightKg;
        private string pickedBonusPricePerWeightKg;
        private string pickedPricePerWeightKg;
        /// <summary>
        /// Ordinary product types. FindType searches this list, so it has to be assigned before
        /// SystemType is set.
        /// </summary>
        private List<ProductType> types;
        private ProductType type;
        private ProductType systemType;
        private bool isPicked;
        private string subCategory;
        private List<string> subCategories;
        private string code;


        /// <summary>
        /// Throws ArgumentNullException for a null product or callback. The types and systemTypes
        /// lists are dereferenced below, so they must be non-null as well.
        /// </summary>
        public UpdateProductViewModel(
            ProductData product,
            List<string> categories,
            List<string> subCategories,
            List<ProductType> types,
            List<ProductType> systemTypes,
            Action<ProductData> productUpdated,
            Action<ProductData> productRemoved)
        {
            if (product == null)
            {
                throw new ArgumentNullException(nameof(product));
            }

            if (productUpdated == null)
            {
                throw new ArgumentNullException(nameof(productUpdated));
            }

            if (productRemoved == null)
            {
                throw new ArgumentNullException(nameof(productRemoved));
            }

            this.productUpdated = productUpdated;
            this.productRemoved = productRemoved;

            this.product = product;
            // The lists are assigned before SystemType below, because that setter calls FindType
            // over Types.
            this.Categories = categories;
            this.SubCategories = subCategories;
            this.Types = types;
            this.SystemTypes = systemTypes;

            this.Code = product.Code;

            this.Currencies = CurrencyCodeMapper.GetCurrencies();

            // Shows at least two and at most six decimals, so 1.5 becomes "1.50" and 0.125 stays
            // "0.125".
            string format = "0.00####";
            Name = product.Name;

            // A product with no currency code falls back to the farm's configured currency. If no
            // entry in Currencies has that code, PriceCurrency stays null and no price labels are
            // built.
            var curr = product.PriceCurrency.ToCurrencyCode();

            PriceCurrency = Currencies.FirstOrDefault(c => c.Code.Equals(curr ?? FarmConfiguration.Currency));

            // Setting Weight refreshes all three label pairs. PickingValue and PickingBonusValue
            // then refresh their own pair with the weight already in place.
            Weight = product.Weight.ToString(format);
            PickingValue = product.PickingValue.ToString(format);
            PickingBonusValue = product.PickingBonusValue.ToString(format);
            Order = product.Order.ToString();
            HasCrates = product.HasCrate;
            // A missing crate quantity becomes 0, which keeps CanSave false while HasCrates is
            // true.
            CrateQuantity = product.CrateQuantity.GetValueOrDefault(0);
            Category = product.Category;
            SubCategory = product.SubCategory;
            // Price is set after Weight and PriceCurrency, so its setter builds the price labels
            // from both. An unchanged price of 0 skips that refresh.
            Price = product.Price;
            IsPicked = product.IsPicked;
            // Matched case-insensitively. A match runs the SystemType setter, which may already
            // fill Type from the code's letter suffix.
            SystemType = systemTypes.FirstOrDefault(t => string.Equals(t.Code, product.SystemCode, StringComparison.OrdinalIgnoreCase));
            // The product's own type code is looked up only when the system type gave no type.
            // This writes the field directly, so no CanSave notice is raised here.
            if (type == null)
            {
                type = types.FirstOrDefault(t => string.Equals(product.Type, t.Code, StringComparison.OrdinalIgnoreCase));
            }

            // When any system types exist, the form shows the system-type picker and hides the
            // plain type picker; otherwise it does the reverse.
            ShowSystemTypes = systemTypes.Count > 0;
            ShowTypes = !ShowSystemTypes;

            // Only the exact, case-sensitive string "Y" counts as enabled. Save writes back "Y" or
            // "N".
            MachineEnabled = string.Equals(product.MachineEnabled, "Y");
            WaterWeight = product.WaterWeight;
        }

        public bool ShowTypes { get; set; }

        public bool ShowSystemTypes { get; set; }

        public List<ProductType> SystemTypes { get; set; }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // Each edit re-raises CanSave so the Save command can follow the text.
                NotifyOfPropertyChange("CanSave");
            }
        }

        public string Weight
        {
            get { return weight; }
            set
            {
                weight = value;
                NotifyOfPropertyChange("CanSave");
                // Weight is the divisor in every label, so all three pairs are rebuilt.
                RefreshPickingPriceLabel();
                RefreshPriceLabel();
                RefreshBonusPriceLabel();
            }
        }

        public ProductType Type
        {
            get { return type; }
            set
            {
                type = value;
                NotifyOfPropertyChange("CanSave");
            }
        }

        public string Code
        {
            get { return code; }
            set
            {
                // Equal values return early, so bindings are not notified when nothing changed.
                if (value == code)
                {
                    return;
                }
                code = value;
                NotifyOfPropertyChange(() => Code);
            }
        }

        public ProductType SystemType
        {
            get { return systemType; }
            set
            {
                systemType = value;

                // A null system type leaves the current Type unchanged.
                if (value != null)
                {
                    Type = FindType(value);
                }

                NotifyOfPropertyChange("CanSave");
            }
        }

        /// <summary>
        /// Takes the run of letters at the end of the system type code and finds the ordinary type
        /// with that code, ignoring case. For "12AB", reading backwards collects B and A, stops at
        /// '2', and reverses to "AB". Returns null when Types is null or nothing matches.
        /// </summary>
        private ProductType FindType(ProductType value)
        {
            var time = Enumerable.Reverse(value.Code.ToCharArray());
            var output = new List<char>();
            foreach (var t in time)
            {
                if (!char.IsLetter(t))
                {
                    break;
                }

                output.Add(t);
            }

            output.Reverse();

            var typeCodeString = string.Join("", output.ToArray());

            return types?.FirstOrDefault(t => string.Equals(typeCodeString, t.Code, StringComparison.OrdinalIgnoreCase));
        }

        public List<ProductType> Types
        {
            get { return types; }
            set { types = value; }
        }

        public bool IsPicked
        {
            get { return isPicked; }
            set
            {
                if (value.Equals(isPicked))
                {
                    return;
                }
                isPicked = value;
                NotifyOfPropertyChange(() => IsPicked);
            }
        }

        private void RefreshPickingPriceLabel()
        {
            // The picking labels always use the farm's configured currency, not the chosen
            // PriceCurrency.
            this.PickedPricePerWeightKg = BuildLabels(this.PickingValue, this.Weight, FarmConfiguration.Currency).Item1;
            this.PickedPricePerWeightLb = BuildLabels(this.PickingValue, this.Weight, FarmConfiguration.Currency).Item2;
        }

        /// <summary>
        /// Combines the decimal Price with the text Weight and the chosen currency. With no
        /// currency, both labels are set to empty text rather than null.
        /// </summary>
        private void RefreshPriceLabel()
        {
            var pv = this.Price;
            var dw = this.Weight;
            var currency = this.PriceCurrency;

            if (currency!=null)
            {
                this.PricePerWeightKg = BuildLabels(pv, dw, currency.Code).Item1;
                this.PricePerWeightLb = BuildLabels(pv, dw, currency.Code).Item2;
            }
            else
            {
                this.PricePerWeightKg = string.Empty;
                this.PricePerWeightLb = string.Empty;
            }
        }

        /// <summary>
        /// Text that fails to parse becomes 0, which makes the decimal overload return null labels.
        /// </summary>
        private Tuple<string, string> BuildLabels(string pv, string dw, string currency)
        {
            decimal decimalWeight;

            decimal.TryParse(dw, out decimalWeight);

            decimal decimalPickingValue;
            decimal.TryParse(pv, out decimalPickingValue);

            return this.BuildLabels(decimalPickingValue, decimalWeight, currency);
        }

        private Tuple<string, string> BuildLabels(decimal pv, string dw, string currency)
        {
            decimal decimalWeight;

            decimal.TryParse(dw, out decimalWeight);

            return this.BuildLabels(pv, decimalWeight, currency);
        }

        /// <summary>
        /// Returns the per-kg label as Item1 and the per-lb label as Item2. Both are null unless
        /// the value and the weight are positive. Otherwise the value per unit weight is converted
        /// with ToKgPrice and ToLbPrice and shown with three decimals, the currency string and the
        /// unit. For a value of 2 and a weight of 0.5, pricePerKg is 1 / 0.5 * 2 = 4 before
        /// conversion.
        /// </summary>
        private Tuple<string, string> BuildLabels(decimal pv, decimal dw, string currency)
        {
            string lbPrice;
            string kgPrice;

            if (pv > 0 && dw > 0)
            {
                var pricePerKg = 1 / dw * pv;
                if (FarmConfiguration.WeightUnit == WeightUnit.Kg)
                {
                    lbPrice = string.Format("{0:N3} {1}/{2}", pricePerKg.ToLbPrice(), currency.ToCurrencyString(), WeightUnit.Lb);
                    kgPrice = string.Format("{0:N3} {1}/{2}", pricePerKg.ToKgPrice(), currency.ToCurrencyString(), WeightUnit.Kg);
                }
                else
                {
                    lbPrice = string.Format("{0:N3} {1}/{2}", pricePerKg.ToLbPrice(), currency.ToCurrencyString(), WeightUnit.Lb);
                    kgPrice = string.Format("{0:N3} {1}/{2}", pricePerKg.ToKgPrice(), currency.ToCurrencyString(), WeightUnit.Kg);
                }
            }
            else
            {
                lbPrice = null;
                kgPrice = null;
            }

            return new Tuple<string, string>(kgPrice, lbPrice);
        }

        /// <summary>
        /// Uses the same configured-currency rule as the picking labels, with the bonus value as
        /// the numerator.
        /// </summary>
        private void RefreshBonusPriceLabel()
        {
            var pv = this.PickingBonusValue;
            var dw = this.Weight;

            this.PickedBonusPricePerWeightKg = BuildLabels(pv, dw, FarmConfiguration.Currency).Item1;
            this.PickedBonusPricePerWeightLb = BuildLabels(pv, dw, FarmConfiguration.Currency).Item2;
        }

        public string PickingValue
        {
            get { return pickingValue; }
            set
            {
                pickingValue = value;
                NotifyOfPropertyChange("CanSave");
                RefreshPickingPriceLabel();

            }
        }

        public string PickingBonusValue
        {
            get { return pickingBonusValue; }
            set
            {
                pickingBonusValue = value;
                NotifyOfPropertyChange("CanSave");
                RefreshBonusPriceLabel();
            }
        }

        /// <summary>
        /// Plain text with no change notice. Save parses it and stores 1 when it is not a whole
        /// number.
        /// </summary>
        public string Order
        {
            get;
            set;
        }

        public bool HasCrates
        {
            get
            {
                return hasCrates;
            }
            set
            {
                hasCrates = value;
                NotifyOfPropertyChange("HasCrates");
                // Turning crates on without a positive CrateQuantity makes CanSave false.
                NotifyOfPropertyChange("CanSave");
            }
        }

        public int CrateQuantity
        {
            get { return crateQuantity; }
            set
            {
                crateQuantity = value;
                NotifyOfPropertyChange("CrateQuantity");
                NotifyOfPropertyChange("CanSave");
            }
        }

        public string Category
        {
            get { return category; }
            set
            {
                if (value == category)
                {
                    return;
                }
                category = value;
                NotifyOfPropertyChange(() => Category);
            }
        }

        public List<string> Categories
        {
            get { return categories; }
            private set
            {
                // Compares list references, so a new list with the same items still replaces the
                // old one and notifies.
                if (Equals(value, categories))
                {
                    return;
                }
                categories = value;
                NotifyOfPropertyChange(() => Categories);
            }
        }

        public string SubCategory
        {
            get { return subCategory; }
            set
            {
                if (value == subCategory)
                {
                    return;
                }
                subCategory = value;
                NotifyOfPropertyChange(() => SubCategory);
            }
        }

        public List<string> SubCategories
        {
            get { return subCategories; }
            set
            {
                if (Equals(value, subCategories))
                {
                    return;
                }
                subCategories = value;
                NotifyOfPropertyChange(() => SubCategories);
            }
        }

        public decimal Price
        {
            get { return price; }
            set
            {
                if (value == price)
                {
                    return;
                }
                price = value;
                NotifyOfPropertyChange(() => Price);
                // The price labels are only refreshed when the value actually changed.
                RefreshPriceLabel();
            }
        }

        public List<Currency> Currencies
        {
            get { return currencies; }
            set
            {
                if (Equals(value, currencies))
                {
                    return;
                }
                currencies = value;
                NotifyOfPropertyChange(() => Currencies);
            }
        }

        public Currency PriceCurrency
        {
            get { return priceCurrency; }
            set
            {
                if (value == priceCurrency)
                {
                    return;
                }
                priceCurrency = value;
                NotifyOfPropertyChange(() => PriceCurrency);
                RefreshPriceLabel();
            }
        }

        public string PickedPricePerWeightLb
        {
            get { return pickedPricePerWeightLb; }
            set
            {
                if (value == pickedPricePerWeightLb)
                {
                    return;
                }
                pickedPricePerWeightLb = value;
                NotifyOfPropertyChange(() => PickedPricePerWeightLb);
            }
        }

        public string PickedPricePerWeightKg
        {
            get { return pickedPricePerWeightKg; }
            set
            {
                if (value == pickedPricePerWeightKg)
                {
                    return;
                }
                pickedPricePerWeightKg = value;
                NotifyOfPropertyChange(() => PickedPricePerWeightKg);
            }
        }

        public string PickedBonusPricePerWeightLb
        {
            get { return pickedBonusPricePerWeightLb; }
            set
            {
                if (value == pickedBonusPricePerWeightLb)
                {
                    return;
                }
                pickedBonusPricePerWeightLb = value;
                NotifyOfPropertyChange(() => PickedBonusPricePerWeightLb);
            }
        }

        public string PickedBonusPricePerWeightKg
        {
            get { return pickedBonusPricePerWeightKg; }
            set
            {
                if (value == pickedBonusPricePerWeightKg)
                {
                    return;
                }
                pickedBonusPricePerWeightKg = value;
                NotifyOfPropertyChange(() => PickedBonusPricePerWeightKg);
            }
        }

        public string PricePerWeightLb
        {
            get { return pricePerWeightLb; }
            set
            {
                if (value == pricePerWeightLb)
                {
                    return;
                }
                pricePerWeightLb = value;
                NotifyOfPropertyChange(() => PricePerWeightLb);
            }
        }

        public string PricePerWeightKg
        {
            get { return pricePerWeightKg; }
            set
            {
                if (value == pricePerWeightKg)
                {
                    return;
                }
                pricePerWeightKg = value;
                NotifyOfPropertyChange(() => PricePerWeightKg);
            }
        }

        /// <summary>
        /// Parsing happens here and stores into the decimal fields as a side effect. The conditions
        /// short-circuit left to right, so a blank Name leaves the values from the previous
        /// evaluation. An empty bonus text passes without being parsed, crates need a positive
        /// quantity, and a Type must be chosen. For example, Weight "abc" sets decimalWeight to 0
        /// and returns false.
        /// </summary>
        public bool CanSave
        {
            get
            {
                return (
                       !string.IsNullOrWhiteSpace(Name) &&
                       decimal.TryParse(Weight, out this.decimalWeight) &&
                       decimal.TryParse(PickingValue, out this.decimalPickingValue) &&
                       (string.IsNullOrEmpty(PickingBonusValue) ||
                       decimal.TryParse(PickingBonusValue, out this.decimalPickingBonusValue)) &&
                       (HasCrates == false || (HasCrates == true && CrateQuantity > 0)) &&
                       Type != null
                       );
            }
        }

        public decimal? WaterWeight { get; set; }

        public bool MachineEnabled { get; set; }

        /// <summary>
        /// Copies every edited value into the shared product. Save does not parse again but relies
        /// on the decimal fields that CanSave last filled.
        /// </summary>
        public void Save()
        {
            this.product.Name = name;
            this.product.Weight = decimalWeight;
            this.product.PickingValue = decimalPickingValue;

            // An empty bonus text keeps the product's existing bonus value instead of writing
            // zero.
            if (!string.IsNullOrEmpty(this.PickingBonusValue))
            {
                this.product.PickingBonusValue = decimalPickingBonusValue;
            }

            int order;
            this.product.Order = int.TryParse(this.Order, out order) ? order : 1;
            this.product.Code = this.Code;
            this.product.HasCrate = this.HasCrates;
            this.product.CrateQuantity = this.CrateQuantity;

            this.product.Category = this.Category;
            this.product.SubCategory = this.SubCategory;
            this.product.Price = this.Price;
            // A missing currency, type or system type is stored as a null code.
            this.product.PriceCurrency = this.PriceCurrency?.Code;
            this.product.IsPicked = this.IsPicked;
            this.product.Type = this.Type?.Code;
            this.product.SystemCode = this.SystemType?.Code;
            // Mirrors the constructor, which reads only "Y" as enabled.
            this.product.MachineEnabled = this.MachineEnabled ? "Y" : "N";
            this.product.WaterWeight = WaterWeight;

            var requestDispatcher = ServiceLocator.Current.GetInstance<IRequestDispatcher>();
            // The callback runs when the request completes. On an error the modal stays open.
            // The product has already been changed in place before the request is sent.
            requestDispatcher.Execute(new UpdateProductRequest { Product = this.product }, (req, res, ex) =>
            {
                if (ex != null)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }

                productUpdated.Invoke(this.product);
                this.shell.CloseModalView(true);
            });
        }

        /// <summary>
        /// Asks for a Yes/No confirmation with localized text, and answering No does nothing. The
        /// product is not changed locally; it is only sent in the deactivation request.
        /// </summary>
        public void Delete()
        {
            if (MessageBox.Show(Locale.Current.GetText("PRODUCT_DELETE"), Locale.Current.GetText("DELETE"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                var requestDispatcher = ServiceLocator.Current.GetInstance<IRequestDispatcher>();
                requestDispatcher.Execute(new DeactivateProductRequest { Product = this.product }, (req, res, ex) =>
                {
                    // The hud is dismissed whether or not the request failed.
                    MessageHud.Dismiss();
                    if (ex != null)
                    {
                        MessageBox.Show(ex.Message);
                        return;
                    }

                    // Unlike Save, the modal closes before the caller's callback runs.
                    this.shell.CloseModalView(true);
                    productRemoved.Invoke(this.product);
                });
            }
        }

        /// <summary>
        /// Edits live only in this view model until Save, so closing here leaves the product
        /// untouched.
        /// </summary>
        public void Cancel()
        {
            this.shell.CloseModalView(true);
        }
    }
}
