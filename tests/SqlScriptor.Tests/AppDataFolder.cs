using System;
using System.IO;
using Xunit;

// The tests point the process-wide ApplicationData folder at their own folders, one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syteto.SqlScriptor.Tests
{
	/// <summary>
	/// A new empty folder that Mono gives as ApplicationData while the test runs.
	/// </summary>
	public sealed class AppDataFolder : IDisposable
	{
		private readonly string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

		public string Path { get; } = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

		public AppDataFolder()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
			Directory.Delete(Path, true);
		}
	}
}
