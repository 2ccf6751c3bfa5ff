using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Events
{
    /// <summary>
    /// The event that is sent when a contact is added.
    /// </summary>
    public class ContactAdded
    {
        public ContactData Contact { get; private set; }

        /// <summary>
        /// Holds the reference passed in, not a copy.
        /// </summary>
        public ContactAdded(ContactData contact)
        {
            Contact = contact;
        }
    }
}
