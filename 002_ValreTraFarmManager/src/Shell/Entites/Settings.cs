namespace ValreTra.FarmManager.Shell.Entites
{
    /// <summary>
    /// The settings the settings view hands on to be saved.
    /// </summary>
    public class Settings
    {
    }
}
