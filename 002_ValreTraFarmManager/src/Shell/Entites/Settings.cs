namespace ValreTra.FarmManager.Shell.Entites
{
    /// <summary>
    /// The device's settings as the settings view hands them over: the farm's server.
    /// </summary>
    public class Settings
    {
        public string ServerName { get; set; }

        public bool IsSecured { get; set; }
    }
}
