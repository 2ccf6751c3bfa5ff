/*
 * Result of authorisation: whether it succeeded and, if so, the farm's Guid.
 */
using System;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Shell.Service
{
    public class AuthoriseResponse : Response
    {
		public bool Success { get; set; }
		public Guid FarmGuid { get; set; }
    }
}
