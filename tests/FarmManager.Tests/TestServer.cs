using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ValreTra.FarmManager.Tests
{
	/// <summary>
	/// Runs the farm's server stand-in (stubs/MobileServer) on a free loopback port with one user.
	/// </summary>
	public sealed class TestServer : IDisposable
	{
		readonly Process process;
		readonly List<string> users = new List<string>();

		public TestServer(string user, string password, Guid farmGuid)
		{
			var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
			var root = bin;
			while (!File.Exists(Path.Combine(root.FullName, "FarmManager.sln")))
				root = root.Parent;
			var configuration = bin.Parent.Name;
			var dll = Path.Combine(root.FullName, "stubs", "MobileServer", "bin", configuration, "net10.0", "MobileServer.dll");
			DataFolder = Path.Combine(Path.GetTempPath(), "fm-server", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			SetUser(user, password, farmGuid);
			process = Process.Start(new ProcessStartInfo("dotnet")
			{
				ArgumentList = { dll, "--port", "0", "--data", DataFolder },
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false
			});
			string line;
			while (!(line = process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("The server did not start: " + dll + process.StandardError.ReadToEnd())).StartsWith("Listening on "))
			{
			}
			Name = new Uri(line.Substring(line.IndexOf("http", StringComparison.Ordinal))).Authority;
		}

		/// <summary>
		/// The server name the app is configured with: host and port.
		/// </summary>
		public string Name { get; }

		public string DataFolder { get; }

		/// <summary>
		/// The server's one user, changed while it runs.
		/// </summary>
		public void SetUser(string user, string password, Guid farmGuid)
		{
			users.Clear();
			AddUser(user, password, farmGuid);
		}

		/// <summary>
		/// One more user, of its own farm.
		/// </summary>
		public void AddUser(string user, string password, Guid farmGuid)
		{
			users.Add($"{{\"Name\":\"{user}\",\"Password\":\"{password}\",\"FarmGuid\":\"{farmGuid}\"}}");
			File.WriteAllText(Path.Combine(DataFolder, "users.json"), "[" + string.Join(",", users) + "]");
		}

		public void Dispose()
		{
			process.Kill();
			process.WaitForExit();
		}
	}
}
