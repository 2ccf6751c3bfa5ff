/*
 * Declares how FarmData properties map to the columns of the Farm table, with Guid as the primary
 * key in FRM_GUID and each Map call pairing one property with one column name.
 */
using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Shell.Data
{
    /// <summary>
    /// Maps the farm data to the Farm table
    /// </summary>
    public class FarmDataMap : ClassMap<FarmData>
    {
        public FarmDataMap() 
        {
            // Table and column names are plain strings, so renaming a database column means
            // changing the matching string here.
            Table("Farm");
            
            //KEYS AND BASIC MAPPINGS
            PrimaryKey(f => f.Guid,          "FRM_GUID");
            Map(f => f.Name,                 "FRM_NAME");
            Map(f => f.Currency,             "FRM_CURRENCY");
            Map(f => f.Active,               "FRM_ACTIVE");


            //NICE TO HAVE MAPS
            Map(f => f.AdminUser,            "FRM_ADMIN_USER_ID");
             
            // Property and column names differ in places (for example, Unit is stored as
            // FRM_WEIGHT_UNIT), so follow the column string when tracing data.
            Map(f => f.Unit,                  "FRM_WEIGHT_UNIT");            
            Map(f => f.FlushInterval,        "FRM_FLUSH_INTERVAL");            
            Map(f => f.CycleInterval,        "FRM_CYCLE_INTERVAL");            
            Map(f => f.UseSdCard,            "FRM_DEVICE_USE_SDCARD");            
            Map(f => f.Level1Password,       "FRM_ADMIN_LEVEL1_PASSWORD");            
            Map(f => f.Level2Password,       "FRM_ADMIN_LEVEL2_PASSWORD");            
            Map(f => f.GenerateYieldFromPicking, "FRM_GENERATE_YIELD_FROM_PICKING");            
            Map(f => f.RegisteredNumber,     "FRM_REGISTERED_NUMBER");            
            Map(f => f.Address,              "FRM_ADDRESS");            
            Map(f => f.ProducerOrganisation, "FRM_PRODUCER_ORGANIASATION");           
        }
    }
}
