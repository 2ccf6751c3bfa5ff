/*
 * An empty class with only a parameterless constructor. It carries no data.
 */
namespace ValreTra.FarmManager.Client
{
    public class AccountSelected
    {
        public AccountSelected()
        {
        }
    }
}
