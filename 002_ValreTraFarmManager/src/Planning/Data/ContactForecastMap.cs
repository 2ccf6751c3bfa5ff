/*
 * Binds ContactForecast's stored properties to ContactForecast columns, with Guid as the key; Type
 * goes to CFO_CATEGORY, the name that SaveCustomerForecastRequestHandler's query and change
 * records use.
 */
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Planning.Data
{
    public class ContactForecastMap : ClassMap<ContactForecast>
    {
        public ContactForecastMap()
        {
            Table("ContactForecast");

            PrimaryKey(cpe => cpe.Guid, "CFO_GUID");
            Map(cpe => cpe.ContactGuid, "CFO_CON_GUID");
            Map(cpe => cpe.Date, "CFO_DATE");
            Map(cpe => cpe.ProductGuid, "CFO_PRD_GUID");
            Map(cpe => cpe.Type, "CFO_CATEGORY");
            Map(cpe => cpe.Weight, "CFO_WEIGHT");
        }
    }
}
