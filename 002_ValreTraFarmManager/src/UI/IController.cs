namespace ValreTra.FarmManager.UI
{
	/// <summary>
	/// Marks the classes that routes create and run.
	/// </summary>
	public interface IController
	{
	}
}
