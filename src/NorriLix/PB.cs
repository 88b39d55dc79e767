using Parse;

namespace NorriLix
{
	/// <summary>
	/// Starts the Parse client; only the first call of a run does anything.
	/// </summary>
	public static class PB
	{
		static bool started;

		public static void Init()
		{
			if (started)
				return;
			started = true;
			ParseClient.Initialize("app-id", "dotnet-key");
		}
	}
}
