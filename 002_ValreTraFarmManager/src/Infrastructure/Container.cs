/*
 * Holds one process-wide IContainer that callers set and read directly.
 */
namespace ValreTra.FarmManager.Infrastructure
{
	public static class Container
	{
		public static IContainer Current { get; set; }
	}
}
