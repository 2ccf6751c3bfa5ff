/*
 * Forecast screen: Setup is overloaded for product types and for customers, Load and SubmitAction
 * both carry a pair of dates, and Show renders house totals with per-contact forecasts.
 * UpdateCustomerForecastAction sends a date, a Guid, a string and a decimal for a single forecast
 * change.
 */
using ValreTra.FarmManager.Houses.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.Planning.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;


namespace ValreTra.FarmManager.Planning.Views
{
    public interface IForecastView : IView
    {
        Action<DateTime, DateTime> SubmitAction { get; set; }
        Action<DateTime, DateTime> Load { get; set; }
        Action<DateTime, Guid, string, decimal> UpdateCustomerForecastAction { get; set; }

        void Setup(List<ProductType> types);
        void Setup(List<ContactData> customers);
        void Show(List<HouseEstimate> totals, List<ContactForecast> contactForecasts);
    }
}
