/*
 * Edits one contact: Show copies the contact's fields into bindable properties, splits its product
 * links into AddedProducts (active) and removedProducts (inactive), and takes active ones out of
 * the Products pick list. AddProduct and RemoveProduct move products between the pick list and
 * AddedProducts, reusing an earlier removed link for the same product so that it is reactivated
 * rather than duplicated. Save and DoBackdatePrices copy the edited fields back into the contact
 * object. Save then passes the contact and removedProducts to the SaveContact callback, and Delete
 * asks for confirmation before calling DeleteContact. Show must run first because contact starts
 * null, and each action returns early unless its callback is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
  public class UpdateContactViewModel : ViewModelBase, IUpdateContactView
  {
    /// <summary>
    /// The contact being edited. It is null before Show and after Save or a confirmed Delete, and
    /// Save, Delete and DoBackdatePrices then return without acting.
    /// </summary>
    ContactData contact;
    bool        canSave;
    bool        canDelete;
    string      reference;
    string      name;

    /// <summary>
    /// The full product list given to Show. RemoveProduct looks products up here to put them back
    /// into Products.
    /// </summary>
    readonly List<ProductData> allProducts = new List<ProductData>();
    ProductData                selectedProduct;
    string                     productReference;
    decimal                    price;
    ObservableCollection<ProductData> products;
    Currency currency;
    string   priceHeader;
    decimal  grade2Price;
    decimal  grade3Price;
    string   email;
    int?     crateSize;

    /// <summary>
    /// Links taken off the contact that already have a Guid. They are kept inactive so Save can
    /// hand them to SaveContact, and AddProduct takes a link back out of here when its product is
    /// added again.
    /// </summary>
    readonly List<ContactProductData> removedProducts = new List<ContactProductData>();
    bool   restrictProducts;
    bool   showGrades;

    public UpdateContactViewModel()
    {
      Currencies = CurrencyCodeMapper.GetCurrencies();

      AddedProducts = new ObservableCollection<ContactProductData>();
    }

    public override void Show()
    {
      base.Show();
      shell.ShowInContentPanel(this);
    }

    /// <summary>
    /// When no contact is loaded, concatenating null adds nothing, so only the localized prefix
    /// shows.
    /// </summary>
    public override string Title => Locale.Current.GetText("CONTACT_UPDATE_TITLE") + contact?.Name;

    /// <summary>
    /// Holds the currency symbol set by the Currency setter. Both grade headers are built from it,
    /// so they are notified along with it.
    /// </summary>
    public string PriceHeader
    {
      get { return priceHeader; }
      set
      {
        if (value == priceHeader)
        {
          return;
        }

        priceHeader = value;
        NotifyOfPropertyChange(() => PriceHeader);
        NotifyOfPropertyChange(() => Grade2PriceHeader);
        NotifyOfPropertyChange(() => Grade3PriceHeader);
      }
    }

    public string Grade2PriceHeader
    {
      get { return priceHeader + Locale.Current.GetText("CONTACT_GRADE2"); }
      // The setter does nothing; the value is always derived from PriceHeader.
      set { }
    }

    public string Grade3PriceHeader
    {
      get { return priceHeader + Locale.Current.GetText("CONTACT_GRADE3"); }
      set { }
    }

    public ObservableCollection<ProductData> Products
    {
      get { return products; }
      set
      {
        if (Equals(value, products))
        {
          return;
        }

        products = value;
        NotifyOfPropertyChange(() => Products);
      }
    }

    public ProductData SelectedProduct
    {
      get { return selectedProduct; }
      set
      {
        if (Equals(value, selectedProduct))
        {
          return;
        }

        selectedProduct = value;
        NotifyOfPropertyChange(() => SelectedProduct);
        // CanAddProduct and Message both read selectedProduct, so bindings to them are refreshed
        // here.
        NotifyOfPropertyChange(() => CanAddProduct);
        NotifyOfPropertyChange(() => Message);
      }
    }

    public string ProductReference
    {
      get { return productReference; }
      set
      {
        if (value == productReference)
        {
          return;
        }

        productReference = value;
        NotifyOfPropertyChange(() => ProductReference);
      }
    }

    public int? CrateSize
    {
      get { return crateSize; }
      set
      {
        if (value == crateSize)
        {
          return;
        }

        crateSize = value;
        NotifyOfPropertyChange(() => CrateSize);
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
        // Message divides Price by the product weight, so it must be recomputed whenever the price
        // changes.
        NotifyOfPropertyChange(() => Message);
      }
    }

    public decimal Grade2Price
    {
      get { return grade2Price; }
      set
      {
        if (value == grade2Price)
        {
          return;
        }

        grade2Price = value;
        NotifyOfPropertyChange(() => Grade2Price);
      }
    }

    public decimal Grade3Price
    {
      get { return grade3Price; }
      set
      {
        if (value == grade3Price)
        {
          return;
        }

        grade3Price = value;
        NotifyOfPropertyChange(() => Grade3Price);
      }
    }

    public string Message
    {
      get
      {
        if ((selectedProduct == null) || (Price == 0) || !(selectedProduct.Weight > 0) || (Currency == null))
        {
          return string.Empty;
        }

        // A missing product, zero price, non-positive weight or missing currency gives an empty
        // message.
        decimal kg = Price / selectedProduct.Weight.ToKg();
        // Example: with a Price of 12 and ToKg() giving 2, the per-kg part reads 6.00/kg; the
        // per-lb part divides by ToLb() in the same way.
        decimal lb = Price / selectedProduct.Weight.ToLb();
        return $"{kg.ToCurrencyString(Currency.Code)}/kg   {lb.ToCurrencyString(Currency.Code)}/lb";
      }
    }

    public bool CanAddProduct
    {
      get { return selectedProduct != null; }
      set { }
    }

    public void AddProduct()
    {
      // The per-pound check runs only when both weight and price are positive. For example, a
      // Price of 20 with ToLb() giving 0.5 is 40/lb and passes, while a Price of 10 is 20/lb and
      // prompts. Answering No returns before anything changes, so the inputs stay as typed.
      if ((selectedProduct.Weight > 0) && (Price > 0))
      {
        decimal lb = Price / selectedProduct.Weight.ToLb();
        if ((lb < 30) || (lb > 90))
        {
          MessageBoxResult result = this.MessageBoxShow(
                                          $"This product price {Price.ToCurrencyString(Currency?.Code)} works out as {lb.ToCurrencyString(Currency?.Code)}/lb. Are you sure this is correct? Click No to change the price.",   "Product Price",  MessageBoxButton.YesNo);
          if (result == MessageBoxResult.No)
            return;
        }
      }

      // Reusing a removed link keeps its Guid, so the same record becomes active again below
      // instead of a second link being created.
      ContactProductData cp = removedProducts.FirstOrDefault(rp => rp.ProductGuid == selectedProduct.Guid);
      if (cp == null)
      {
        cp = new ContactProductData();
      }
      else
      {
        removedProducts.Remove(cp);
      }

      cp.ProductGuid = selectedProduct.Guid;
      cp.ProductName = selectedProduct.Name;
      cp.Reference = ProductReference;
      cp.Value = Price;
      cp.Grade2Value = Grade2Price;
      cp.Grade3Value = Grade3Price;
      cp.CrateSize = CrateSize;
      cp.Active = true;

      // The product leaves the pick list while it is linked. The inputs are then reset so the next
      // product starts blank.
      Products.Remove(selectedProduct);
      AddedProducts.Add(cp);

      SelectedProduct = null;
      ProductReference = null;
      Price = 0;
      Grade2Price = 0;
      Grade3Price = 0;
      CrateSize = null;
      NotifyOfPropertyChange(() => Products);
    }

    public void RemoveProduct(ContactProductData product)
    {
      AddedProducts.Remove(product);
      Products.Add(allProducts.Find(p => p.Guid == product.ProductGuid));

      // A link with an empty Guid is dropped entirely. A link that has a Guid is marked inactive
      // and kept so that Save still reports it.
      if (product.Guid == Guid.Empty)
      {
        return;
      }

      product.Active = false;
      removedProducts.Add(product);
    }

    public ObservableCollection<ContactProductData> AddedProducts
    {
      get; private set;
    }

    public bool CanSave
    {
      get { return canSave; }
      set
      {
        if (value.Equals(canSave))
        {
          return;
        }

        canSave = value;
        NotifyOfPropertyChange(() => CanSave);
      }
    }

    public void Save()
    {
      // The contact and callback are read into locals so the null check and the later use see the
      // same values.
      ContactData c    = contact;
      var         save = SaveContact;

      if ((c == null) || (save == null))
      {
        return;
      }

      c.Reference = Reference;
      c.Name = Name;
      c.Currency = Currency?.Code;
      c.Email = Email;
      c.RestrictProducts = RestrictProducts;
      c.ShowGrades = ShowGrades;
      // The contact's product list ends up holding only the active links; the inactive ones travel
      // separately to SaveContact.
      c.Products.Clear();
      c.Products.AddRange(AddedProducts);

      // The contact is cleared before the callback runs, so a second Save does nothing.
      contact = null;
      save(c, removedProducts);
      Close();
    }

    public bool CanDelete
    {
      get { return canDelete; }
      set
      {
        if (value.Equals(canDelete))
        {
          return;
        }

        canDelete = value;
        NotifyOfPropertyChange(() => CanDelete);
      }
    }

    public void Delete()
    {
      ContactData c = contact;
      var deleteContact = DeleteContact;

      if ((c == null) || (deleteContact == null))
      {
        return;
      }

      // The contact is cleared and both buttons are disabled while the confirmation is open.
      // Answering No restores all three.
      contact = null;
      CanDelete = false;
      CanSave = false;
      if (MessageBox.Show(
            string.Format(Locale.Current.GetText("CONTACT_REMOVE_CONFIRM"), c.Name),
            Locale.Current.GetText("CONTACT_REMOVE_TITLE"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
      {
        deleteContact(c);
        Close();
      }
      else
      {
        contact = c;
        CanDelete = contact != null;
        CanSave = contact != null;
      }
    }

    /// <summary>
    /// Opens the backdate dialog. Its callback, when run with a date and a completion action, first
    /// copies the current edits into the contact and then forwards all three to BackdatePrices. It
    /// neither calls SaveContact nor clears the contact.
    /// </summary>
    public void DoBackdatePrices()
    {
      ContactData c    = contact;
      var         save = SaveContact;

      if ((c == null) || (save == null))
      {
        return;
      }

      var                  view = new BackdatePricesViewModel();

      Action<DateTime, Action<bool>> callback = (time, updated) =>
                                                {
                                                  UpdateContact(c, save);
                                                  BackdatePrices?.Invoke(c, time, updated);
                                                };

      view.Show(callback);
    }

    /// <summary>
    /// Copies the edited fields into c the same way Save does, including replacing its product list
    /// with AddedProducts.
    /// </summary>
    void UpdateContact(ContactData c, Action<ContactData, List<ContactProductData>> save)
    {
      c.Reference = Reference;
      c.Name = Name;
      c.Currency = Currency?.Code;
      c.Email = Email;
      c.RestrictProducts = RestrictProducts;
      c.ShowGrades = ShowGrades;
      c.Products.Clear();
      c.Products.AddRange(AddedProducts);
    }

    public void Cancel()
    {
      Close();
    }

    public string Reference
    {
      get { return reference; }
      set
      {
        if (value == reference)
        {
          return;
        }

        reference = value;
        NotifyOfPropertyChange(() => Reference);
        // Reference, Name and Email each recompute CanSave after they change.
        UpdateCanSave();
      }
    }

    public string Name
    {
      get { return name; }
      set
      {
        if (value == name)
        {
          return;
        }

        name = value;
        NotifyOfPropertyChange(() => Name);
        UpdateCanSave();
      }
    }

    public string Email
    {
      get { return email; }
      set
      {
        if (value == email)
        {
          return;
        }

        email = value;
        NotifyOfPropertyChange(() => Email);
        UpdateCanSave();
      }
    }

    public bool RestrictProducts
    {
      get { return restrictProducts; }
      set
      {
        if (value == restrictProducts)
        {
          return;
        }

        restrictProducts = value;
        NotifyOfPropertyChange(() => RestrictProducts);
      }
    }

    public bool ShowGrades
    {
      get { return showGrades; }
      set
      {
        if (value == showGrades)
        {
          return;
        }

        showGrades = value;
        NotifyOfPropertyChange(() => ShowGrades);
      }
    }

    /// <summary>
    /// Saving needs a non-blank Name and Reference and a chosen Currency, while Email has no effect
    /// on the result. For example, a Name of "  " makes CanSave false.
    /// </summary>
    void UpdateCanSave()
    {
      CanSave = !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Reference) && (Currency != null);
    }

    public Currency Currency
    {
      get { return currency; }
      set
      {
        // When the new currency is null, PriceHeader keeps the previous symbol.
        if (value == Currency)
        {
          return;
        }

        currency = value;
        NotifyOfPropertyChange(() => Currency);
        UpdateCanSave();
        if (currency != null)
        {
          PriceHeader = Locale.Current.GetCurrencySymbol(Currency.Code);
        }
      }
    }

    public List<Currency> Currencies { get; private set; }

    public void Show(ContactData contact, List<ProductData> products)
    {
      this.contact = contact;

      // These values can be overwritten right away, because the Reference, Name, Email and
      // Currency setters below call UpdateCanSave whenever their value changes.
      CanSave = contact != null;
      CanDelete = contact != null;
      NotifyOfPropertyChange(() => Title);
      Reference = contact.Reference;
      Name = contact.Name;
      // The contact's stored currency code is matched against the known currencies. With no match,
      // Currency is null and CanSave becomes false.
      Currency = Currencies.FirstOrDefault(c => c.Code.Equals(contact.Currency));
      Email = contact.Email;
      RestrictProducts = contact.RestrictProducts;
      ShowGrades = contact.ShowGrades;
      SelectedProduct = null;
      ProductReference = null;
      Price = 0;
      Grade2Price = 0;
      Grade3Price = 0;
      CrateSize = null;

      // Products becomes a new collection built from the given list, while allProducts keeps every
      // product for RemoveProduct to restore from.
      Products = products.ToObservableCollection();
      allProducts.Clear();
      allProducts.AddRange(products);
      AddedProducts.Clear();
      removedProducts.Clear();

      // Inactive links go to removedProducts, so they are passed again on Save and can be
      // reactivated by AddProduct.
      contact.Products.ForEach(p =>
                               {
                                 if (p.Active)
                                 {
                                   AddedProducts.Add(p);
                                 }
                                 else
                                 {
                                   removedProducts.Add(p);
                                 }

                                 // Every active product on the contact is taken out of the pick
                                 // list, so it can only be brought back through RemoveProduct.
                                 ProductData d = products.FirstOrDefault(p1 => p1.Guid == p.ProductGuid);
                                 if ((d != null) && p.Active)
                                 {
                                   Products.Remove(d);
                                 }
                               });
    }

    /// <summary>
    /// Receives the updated contact and the inactive links taken off it.
    /// </summary>
    public Action<ContactData, List<ContactProductData>> SaveContact
    {
      get; set;
    }

    public Action<ContactData> DeleteContact
    {
      get; set;
    }

    /// <summary>
    /// Receives the contact, the date chosen in the backdate dialog and that dialog's completion
    /// action.
    /// </summary>
    public Action<ContactData, DateTime, Action<bool>> BackdatePrices
    {
      get; set;
    }
  }
}
