/*
 * Request to load one pay record by its Guid.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Picking.Service
{
    public class LoadPayRecordRequest : Request
    {
        public LoadPayRecordRequest(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; private set; }
    }
}
