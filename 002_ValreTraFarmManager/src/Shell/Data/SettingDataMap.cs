using System;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Shell.Data
{
    /// <summary>
    /// Maps the setting data to the Setting table
    /// </summary>
    public class SettingDataMap : ClassMap<SettingData>
    {
        public SettingDataMap() 
        {
            Table("Setting");
            
            //KEYS AND BASIC MAPPINGS
            PrimaryKey(s => s.Guid,          "SET_GUID");
            // Ties each setting row to its farm.
            Map(s => s.FarmGuid,             "SET_FRM_GUID");
            // Name is stored in SET_KEY. Values are plain strings, so typed settings are written
            // as text.
            Map(s => s.Name,                 "SET_KEY");
            Map(s => s.Value,                "SET_VALUE");
           
        }
    }

}
