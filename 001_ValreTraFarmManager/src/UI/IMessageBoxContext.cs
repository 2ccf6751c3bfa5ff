namespace ValreTra.FarmManager.UI
{
    /// <summary>
    /// How a message box is shown in the shell; CloseButton lets the user close it without
    /// choosing a button.
    /// </summary>
    public interface IMessageBoxContext
    {
        bool CloseButton { get; set; }
    }
}
