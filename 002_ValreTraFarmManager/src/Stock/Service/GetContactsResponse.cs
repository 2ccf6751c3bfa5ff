/*
 * Response carrying the contact list, either the cached one or filtered to active contacts.
 */
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Service
{
    public class GetContactsResponse : Response
    {
        public List<ContactData> Contacts { get; set; }
    }
}
