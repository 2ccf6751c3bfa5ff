/*
 * Identifies a sync subscription and its farm; Router pushes both with each inbound transaction.
 */
using System;
namespace ValreTra.FarmManager.Sync
{
	public class Subscription
	{
        public Guid Id { get; set; }

        public Guid FarmGuid { get; set; }
	}
}
