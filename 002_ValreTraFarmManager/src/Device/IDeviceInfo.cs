/*
 * Device name, id, OS, processor and a settable unique Guid.
 */
using System;

namespace ValreTra.FarmManager.Device
{
    public interface IDeviceInfo
    {
        string Name { get; }
        string ID { get; }
        string Os { get; }
        string Processor { get; }
        Guid UniqueIdentity { get; set; }
    }
}
