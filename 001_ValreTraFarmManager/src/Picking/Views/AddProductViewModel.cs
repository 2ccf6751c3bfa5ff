/*
 * Collects a new product's fields in a modal form, keeps the per-weight price labels in step as
 * weight and values change, and sends an AddProductRequest through the request dispatcher. CanAdd
 * both validates the input and parses the text fields into the decimal fields that Add reads, so
 * Add must run only after CanAdd has returned true for the current input. On success the
 * constructor's callback receives the built ProductData and the modal closes; on failure the error
 * is shown and the form stays open. Choosing a system type also picks the matching product type by
 * the letters at the end of its code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Picking.Service;
using ValreTra.FarmManager.Shell.Data;
using Action = System.Action;

namespace ValreTra.FarmManager.Picking.Views
{
	public class AddProductViewModel : UI.ModalViewModelBase
    {
        /// <summary>
        /// Required callback, checked in the constructor, that receives the product after the
        /// dispatcher reports success.
        /// </summary>
        private readonly Action<ProductData> productAdded;
        private string name;
        private string weight;
        private string pickingValue;
        private string pickingBonusValue;
        /// <summary>
        /// These three are filled as a side effect of CanAdd's parsing, not by the text setters;
        /// Add copies them into the product.
        /// </summary>
        private decimal decimalWeight;
        private decimal decimalPickingValue;
        private decimal decimalPickingBonusValue;
        private string category;
        private List<string> categories;
        /// <summary>
        /// New products start as picked unless the form clears this.
        /// </summary>
        private bool isPicked = true;
        private decimal price;
        private int crateQuantity;
        private string priceCurrency;
        private string pickedPricePerWeightLb;
        private string pickedBonusPricePerWeightLb;
        private string pricePerWeightLb;
        private string pricePerWeightKg;
        private string pickedBonusPricePerWeightKg;
        private string pickedPricePerWeightKg;
        private bool hasCrates;
        private ProductType type;
        private string subCategory;
        private List<string> subCategories;
        private List<ProductType> types;
        private List<ProductType> systemTypes;
        private ProductType systemType;
        private string code;

		public AddProductViewModel(List<string> categories, List<string> subCategories, List<ProductType> productTypes, List<ProductType> systemTypes,
                                   Action<ProductData> productAdded)
		{
		    // The callback is invoked after a successful request, so it must exist before
		    // the view opens.
		    if (productAdded == null)
		    {
		        throw new ArgumentNullException(nameof(productAdded));
		    }

		    this.productAdded = productAdded;
		    Categories = categories;
            SubCategories = subCategories;
		    Currencies = CurrencyCodeMapper.GetCurrencies();
#pragma warning disable 618
		    PriceCurrency = FarmConfiguration.Currency;
#pragma warning restore 618
		    types = productTypes;
		    this.systemTypes = systemTypes;

            // With a non-empty system type list the form offers system types and derives Type from
            // them; otherwise it offers the plain type list. Exactly one of the two flags is true.
            ShowSystemTypes = systemTypes != null && systemTypes.Count > 0;
            ShowTypes = !ShowSystemTypes;
		}

	    public bool ShowTypes { get; set; }
	    public bool ShowSystemTypes { get; set; }

        public string Name
        {
            get => name;
            // Only CanAdd is notified, so the add guard re-queries after each edit.
            set { name = value; NotifyOfPropertyChange("CanAdd"); }
        }

        public string Weight
		{
			get { return weight; }
			set 
            { 
                weight = value;
                NotifyOfPropertyChange("CanAdd");
			    // Weight is the divisor in every label, so all three labels are rebuilt.
			    RefreshPickingPriceLabel();
			    RefreshPriceLabel();
			    RefreshBonusPriceLabel();
			}
		}

        public string PickingValue
		{
			get { return pickingValue; }
		    set
			{
				pickingValue = value;
				NotifyOfPropertyChange("CanAdd");
			    RefreshPickingPriceLabel();
			}
		}

        public string PickingBonusValue
        {
            get { return pickingBonusValue; }
            set
            {
                pickingBonusValue = value;
                NotifyOfPropertyChange("CanAdd");
                RefreshBonusPriceLabel();
            }
        }

        public string Code { get { return code; } set { if (value == code) return; code = value; NotifyOfPropertyChange(() => Code); } }

        public ProductType Type 
		{ 
			get { return type; }
			set 
			{ 
				type = value;
				NotifyOfPropertyChange("CanAdd");
			}
		}

        public List<ProductType> Types
        {
            get { return types; }
            set
            {
                types = value;
            }
        }

        public List<ProductType> SystemTypes
        {
            get { return systemTypes; }
            set
            {
                systemTypes = value;
            }
        }
		public string Order { get; set; }
        /// <summary>
        /// Changing this can flip CanAdd, since a product with crates needs a positive
        /// CrateQuantity.
        /// </summary>
        public bool HasCrates 
        {
            get { return hasCrates; }
            set 
			{
				hasCrates = value;
				NotifyOfPropertyChange("HasCrates");
				NotifyOfPropertyChange("CanAdd");
			}
        }

        public int CrateQuantity 
        {
            get { return crateQuantity; }
            set 
			{
				crateQuantity = value;
				NotifyOfPropertyChange("CrateQuantity");
				NotifyOfPropertyChange("CanAdd");
			}
        }

        public bool IsPicked { get { return isPicked; } set { if (value.Equals(isPicked)) return; isPicked = value; NotifyOfPropertyChange(() => IsPicked); } }

        public string Category
        {
            get => category;
            set { if (value == category) return; category = value; NotifyOfPropertyChange(() => Category); }
        }

        public List<string> Categories
        {
            get => categories;
            private set
            {
                if (Equals(value, categories)) return;
                categories = value;
                NotifyOfPropertyChange(() => Categories);
            }
        }

        public string SubCategory
        {
            get => subCategory;
            set { if (value == subCategory) return; subCategory = value; NotifyOfPropertyChange(() => SubCategory); }
        }

        public List<string> SubCategories
        {
            get => subCategories;
            set
            {
                if (Equals(value, subCategories)) return;
                subCategories = value;
                NotifyOfPropertyChange(() => SubCategories);
            }
        }

        public decimal Price
        {
            get => price;
            set
            {
                if (value == price) return;
                price = value;
                NotifyOfPropertyChange(() => Price);
                RefreshPriceLabel();
            }
        }

        public string PriceCurrency
        {
            get => priceCurrency;
            set { if (value == priceCurrency) return; priceCurrency = value; NotifyOfPropertyChange(() => PriceCurrency); RefreshPriceLabel(); }
        }

        public List<Currency> Currencies { get; set; }

        /// <summary>
        /// A non-null choice replaces Type with the type found by FindType, which may be null and
        /// then blocks CanAdd; clearing the system type leaves Type as it was.
        /// </summary>
        public ProductType SystemType 
		{
			get
			{
				return systemType;
			}
			set
			{
				systemType = value;

                if (value != null)
                {
                    Type = FindType(value);
                }

				NotifyOfPropertyChange("CanAdd");
			}
		}

        /// <summary>
        /// Takes the run of letters at the end of the system type's code and looks for a type whose
        /// code equals it, ignoring case. For example "AB12xy" is walked backward as y, x and stops
        /// at '2', so the run reversed back gives "xy", which matches a type coded "XY". Returns
        /// null when no type matches or the type list is null.
        /// </summary>
        private ProductType FindType(ProductType value)
        {
            var chars = Enumerable.Reverse(value.Code.ToCharArray());
            var typeChars = new List<char>();
            foreach (var c in chars)
            {
                if (char.IsLetter(c))
                {
                    typeChars.Add(c);
                }
                else
                {
                    break;
                }
            }

            typeChars.Reverse();
            var typeCodeString = string.Join("", typeChars);
            
            return types?.FirstOrDefault(t => string.Equals(typeCodeString, t.Code, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Picking labels use the farm's configured currency, while the price labels use the
        /// currency chosen in the form.
        /// </summary>
        private void RefreshPickingPriceLabel()
        {
            string pv = PickingValue;
            string dw = Weight;

            var labels  = BuildLabels(pv, dw, FarmConfiguration.Currency);
		    
		    PickedPricePerWeightKg = labels.Item1;
			PickedPricePerWeightLb = labels.Item2;
        }

        private void RefreshPriceLabel()
        {
            decimal pv = Price;
            string dw = Weight;

            var labels  = BuildLabels(pv, dw, PriceCurrency);
		    
		    PricePerWeightKg = labels.Item1;
			PricePerWeightLb = labels.Item2;
        }

        /// <summary>
        /// Text that fails to parse becomes 0, which makes the final overload return null labels
        /// rather than throw.
        /// </summary>
        private Tuple<string, string> BuildLabels(string pv, string dw, string currency)
        {
            decimal w;
            decimal.TryParse(dw, out w);
            decimal p;
            decimal.TryParse(pv, out p);

            return BuildLabels(p, w, currency);
        }

        private Tuple<string, string> BuildLabels(decimal pv, string dw, string currency)
        {
            decimal w;
            decimal.TryParse(dw, out w);

            return BuildLabels(pv, w, currency);
        }

        /// <summary>
        /// Builds per-kg and per-lb labels from the value divided by the weight, formatted with two
        /// to four decimals. For value 12 and weight 3 the per-unit figure is 4, which ToKgPrice
        /// and ToLbPrice then turn into the two label amounts. If either value or weight is zero or
        /// negative, both labels are null.
        /// </summary>
        private Tuple<string, string> BuildLabels(decimal pv, decimal dw, string currency)
        {
            string lb,
                kg;
            if (pv > 0 && dw > 0)
            {
                decimal kgP = (1 / dw) * pv;
                lb = string.Format("{0:0.00##} {1}/{2}", kgP.ToLbPrice(), currency.ToCurrencyString(), WeightUnit.Lb);
                kg = string.Format("{0:0.00##} {1}/{2}", kgP.ToKgPrice(), currency.ToCurrencyString(), WeightUnit.Kg);
            }
            else
            {
                lb = null;
                kg = null;
            }

            // Item1 is the kilogram label and Item2 the pound label; every caller unpacks them in
            // that order.
            return new Tuple<string, string>(kg, lb);
        }

        private void RefreshBonusPriceLabel()
        {
            string pv = PickingBonusValue;
            string dw = Weight;

            var labels  = BuildLabels(pv, dw, FarmConfiguration.Currency);
		    
		    PickedBonusPricePerWeightKg = labels.Item1;
			PickedBonusPricePerWeightLb = labels.Item2;
        }

        public string PickedPricePerWeightLb { get { return pickedPricePerWeightLb; } set { if (value == pickedPricePerWeightLb) return; pickedPricePerWeightLb = value; NotifyOfPropertyChange(() => PickedPricePerWeightLb); } }

        public string PickedPricePerWeightKg { get { return pickedPricePerWeightKg; } set { if (value == pickedPricePerWeightKg) return; pickedPricePerWeightKg = value; NotifyOfPropertyChange(() => PickedPricePerWeightKg); } }

        public string PickedBonusPricePerWeightLb { get { return pickedBonusPricePerWeightLb; } set { if (value == pickedBonusPricePerWeightLb) return; pickedBonusPricePerWeightLb = value; NotifyOfPropertyChange(() => PickedBonusPricePerWeightLb); } }

        public string PickedBonusPricePerWeightKg { get { return pickedBonusPricePerWeightKg; } set { if (value == pickedBonusPricePerWeightKg) return; pickedBonusPricePerWeightKg = value; NotifyOfPropertyChange(() => PickedBonusPricePerWeightKg); } }
        public string PricePerWeightLb { get { return pricePerWeightLb; } set { if (value == pricePerWeightLb) return; pricePerWeightLb = value; NotifyOfPropertyChange(() => PricePerWeightLb); } }
        public string PricePerWeightKg { get { return pricePerWeightKg; } set { if (value == pricePerWeightKg) return; pricePerWeightKg = value; NotifyOfPropertyChange(() => PricePerWeightKg); } }
        public decimal? WaterWeight { get; set; }
        public bool MachineEnabled { get; set; }

        /// <summary>
        /// Requires a non-blank name, a decimal weight, a decimal picking value, a bonus value that
        /// is empty or decimal, a positive crate quantity when crates are on, and a chosen Type.
        /// Each TryParse stores its result in the matching decimal field, which is how Add gets its
        /// numbers. For example weight "2.5" with picking value "abc" returns false, and the failed
        /// parse leaves decimalPickingValue at 0.
        /// </summary>
        public bool CanAdd
		{
			get
			{
			    if (!string.IsNullOrWhiteSpace(Name))
			    {
			        if (decimal.TryParse(Weight, out decimalWeight))
			        {
			            if (decimal.TryParse(PickingValue, out decimalPickingValue))
			            {
			                if (string.IsNullOrEmpty(PickingBonusValue) ||
			                    decimal.TryParse(PickingBonusValue, out decimalPickingBonusValue))
			                {
			                    if (!HasCrates || (HasCrates && CrateQuantity > 0))
			                    {
			                        return Type != null;
			                    }
			                }
			            }
			        }
			    }

			    return false;
			}
		}

		public void Add()
		{
		    var product = new ProductData
		    {
		        Name = Name,
		        Code = Code,
                Weight = decimalWeight,
		        PickingValue = decimalPickingValue
		    };

		    // An empty bonus leaves the product's bonus unset, since CanAdd did not parse a bonus
		    // for it.
		    if (!string.IsNullOrEmpty(PickingBonusValue))
		    {
		        product.PickingBonusValue = decimalPickingBonusValue;
		    }

			// Order text that is missing or not an integer becomes 1.
			product.Order = int.TryParse(Order, out int order) ? order : 1;
			product.HasCrate = HasCrates;
			product.CrateQuantity = CrateQuantity;
			product.Category = Category;
            product.SubCategory = SubCategory;
            product.Price = Price;
		    product.PriceCurrency = PriceCurrency;
		    product.IsPicked = IsPicked;
		    product.Type = type?.Code;
			product.SystemCode = systemType?.Code;
			// The product carries the machine flag as "Y" or "N" text.
			product.MachineEnabled = MachineEnabled ? "Y" : "N";
			product.WaterWeight = WaterWeight;

            // The hud stays up until the dispatcher's callback dismisses it on either outcome.
            MessageHud.Show("Adding", false);

			var requestDispatcher = ServiceLocator.Current.GetInstance<IRequestDispatcher>();
			// On failure the error is shown and the modal stays open; otherwise the caller is
			// notified and the modal closes.
			requestDispatcher.Execute<AddProductRequest, AddProductResponse>(new AddProductRequest { Product = product },
			(req, res, ex) =>
			{
                if (ex != null)
                {
                    MessageHud.Dismiss();
                    MessageBox.Show(ex.Message);
                    return;
                }

                // The caller is told before the modal closes.
                productAdded(product);
                MessageHud.Dismiss();
                shell.CloseModalView();
            }
			);
		}

		/// <summary>
		/// Asks for confirmation only when one of the four text fields holds something; answering
		/// No keeps the form open. Code, category, price and crate settings are not checked.
		/// </summary>
		public void Cancel()
		{
		    if (!string.IsNullOrWhiteSpace(name) || !string.IsNullOrWhiteSpace(weight) ||
		        !string.IsNullOrWhiteSpace(pickingValue) || !string.IsNullOrWhiteSpace(pickingBonusValue))
		    {
		        if (MessageBox.Show(Locale.Current.GetText("CANCEL_ADD_PRODUCT"), Locale.Current.GetText("CANCEL"), MessageBoxButton.YesNo) ==
		            MessageBoxResult.No) return;
		    }

            shell.CloseModalView();
		}
	}
}
