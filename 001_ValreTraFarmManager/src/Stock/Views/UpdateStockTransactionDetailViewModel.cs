/*
 * Modal editor for one stock transaction detail line. Show loads the detail's crate size, crate
 * count and leftover loose units, and any change to those three recomputes Quantity as crates
 * times crate size plus units. Save asks for confirmation when the per-pound price falls outside
 * 0.3 to 0.9, then writes the crate fields, quantity and unit value back into the same detail
 * object and closes the modal. Cancel closes without writing. The detail reference is cleared
 * while saving, so a repeated Save only closes.
 */
using System;
using System.Windows;
using ValreTra.FarmManager.Properties;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
  internal class UpdateStockTransactionDetailViewModel : ModalViewModelBase
  {
    string                          productName;
    int?                            crateSize;
    int?                            crateQuantity;
    decimal                         quantity;
    decimal?                        unitValue;
    StockTransactionDetailData      detail;
    bool                            showCrates;
    /// <summary>
    /// Show always sets this to the opposite of ShowCrates.
    /// </summary>
    bool                            hideCrates;
    bool                            showPrice;
    string                          currencyCode;
    int?                            units;

    /// <summary>
    /// Throws for a null detail. The currency code is kept only for formatting the price prompt in
    /// Save.
    /// </summary>
    public void Show([NotNull]StockTransactionDetailData d, bool showPrice, string currencyCode)
    {
      if (d == null)
      {
        throw new ArgumentNullException(nameof(d));
      }

      detail = d;
      this.currencyCode = currencyCode;
      ProductName = detail.ProductName;
      CrateSize = detail.CrateSize;
      CrateQuantity = detail.CrateQuantity;
      // Units is the part of the quantity not covered by full crates. For example, a Quantity of
      // 25 with 2 crates of 10 gives 5, and a Quantity of 25.5 also gives 5 because the cast drops
      // the fraction.
      Units = (int)detail.Quantity - (detail.CrateQuantity ?? 0) * (detail.CrateSize ?? 0);
      UnitValue = detail.UnitValue;
      // Crates are shown only when the crate size is positive.
      ShowCrates = (detail.CrateSize ?? 0) > 0;
      HideCrates = !ShowCrates;
      ShowPrice = showPrice;

      shell.ShowInModal(this);
    }

    public bool ShowPrice
    {
      get { return showPrice; }
      set
      {
        if (value == showPrice)
        {
          return;
        }

        showPrice = value;
        NotifyOfPropertyChange(() => ShowPrice);
      }
    }

    public bool HideCrates
    {
      get { return hideCrates; }
      set
      {
        if (value == hideCrates)
        {
          return;
        }

        hideCrates = value;
        NotifyOfPropertyChange(() => HideCrates);
      }
    }

    public bool ShowCrates
    {
      get { return showCrates; }
      set
      {
        if (value == showCrates)
        {
          return;
        }

        showCrates = value;
        NotifyOfPropertyChange(() => ShowCrates);
      }
    }

    public string ProductName
    {
      get { return productName; }
      set
      {
        if (value == productName)
        {
          return;
        }

        productName = value;
        NotifyOfPropertyChange(() => ProductName);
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
        SetCount();
      }
    }

    public int? CrateQuantity
    {
      get { return crateQuantity; }
      set
      {
        if (value == crateQuantity)
        {
          return;
        }

        crateQuantity = value;
        NotifyOfPropertyChange(() => CrateQuantity);
        SetCount();
      }
    }

    public int? Units
    {
      get { return units; }
      set
      {
        if (value == units)
        {
          return;
        }

        units = value;
        NotifyOfPropertyChange(() => Units);
        SetCount();
      }
    }

    public decimal Quantity
    {
      get { return quantity; }
      set
      {
        if (value == quantity)
        {
          return;
        }

        quantity = value;
        NotifyOfPropertyChange(() => Quantity);
      }
    }

    public decimal? UnitValue
    {
      get { return unitValue; }
      set
      {
        if (value == unitValue)
        {
          return;
        }

        unitValue = value;
        NotifyOfPropertyChange(() => UnitValue);
      }
    }

    /// <summary>
    /// Crates count only when both crate size and crate quantity have values, and missing units
    /// count as 0. For example, a size of 12, a quantity of 3 and 4 units give 40.
    /// </summary>
    void SetCount()
    {
      int? c = crateSize;
      int? d = crateQuantity;
      int e = units ?? 0;

      if (c.HasValue && d.HasValue)
      {
        e += d.Value * c.Value;
      }

      Quantity = e;
    }

    public void Save()
    {
      StockTransactionDetailData d = detail;
      detail = null;
      if (d != null)
      {
        // The check is skipped when the unit weight or unit value is not positive. For example, a
        // unit value of 1.00 for a unit whose weight converts to 2 lb gives 0.50/lb and saves
        // without asking.
        if ((d.UnitWeight > 0) && (UnitValue.GetValueOrDefault() > 0))
        {
          decimal lb = UnitValue.GetValueOrDefault() / d.UnitWeight.GetValueOrDefault().ToLb();
          if ((lb < 0.3m) || (lb > 0.9m))
          {
            MessageBoxResult result = this.MessageBoxShow(
                                            $"This product price {UnitValue.GetValueOrDefault().ToCurrencyString(currencyCode)} works out as {lb.ToCurrencyString(currencyCode)}/lb. Are you sure this is correct? Click No to cancel this change.",
                                            "Product Price", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.No)
            {
              // Restoring the detail lets the user correct the price and save again.
              detail = d;
              return;
            }
          }
        }

        d.CrateSize = CrateSize;
        d.CrateQuantity = CrateQuantity;
        // With crates shown, the saved quantity is crates times crate size plus any loose units,
        // matching the displayed Quantity.
        d.Quantity = ShowCrates ? CrateSize.GetValueOrDefault() * CrateQuantity.GetValueOrDefault() + Units.GetValueOrDefault() : Quantity;
        d.UnitValue = UnitValue;
      }

      Close();
    }

    public void Cancel()
    {
      Close();
    }

    /// <summary>
    /// Also closes the modal hosted by the shell.
    /// </summary>
    public override void Close()
    {
      base.Close();
      shell.CloseModalView();
    }
  }
}
