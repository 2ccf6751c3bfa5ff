using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Events
{
    /// <summary>
    /// The event that is sent when a contact is updated.
    /// </summary>
    public class ContactUpdated
    {
        public ContactData Contact { get; private set; }

        /// <summary>
        /// Holds the reference passed in, not a copy.
        /// </summary>
        public ContactUpdated(ContactData contact)
        {
            Contact = contact;
        }
    }
}
