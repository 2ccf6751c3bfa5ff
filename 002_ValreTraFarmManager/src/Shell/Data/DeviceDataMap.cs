/*
 * Describes how DeviceData is stored, pairing each property with a Device table column and using
 * Guid as the primary key.
 */
using System;
using System.Linq.Expressions;
using ValreTra.FarmManager.Infrastructure.Data;

namespace ValreTra.FarmManager.Shell.Data
{
  public class DeviceDataMap : ClassMap<DeviceData>
  {
    public DeviceDataMap()
    {
      Table("Device");

      PrimaryKey(d => d.Guid, "DEV_GUID");
      // FarmGuid is mapped as an ordinary column; this map declares no relation for it.
      Map(d => d.FarmGuid, "DEV_FRM_GUID");
      Map(d => d.Name, "DEV_NAME");
      Map(d => d.CreatedDate, "DEV_CREATED_DATE");
      Map(d => d.DeactivatedDate, "DEV_DEACTIVATED_DATE");
      Map(d => d.Status, "DEV_STATUS");
      Map(d => d.Pin, "DEV_PIN");
    }
  }
}
