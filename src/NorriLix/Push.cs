namespace NorriLix
{
	public static class Push
	{
		/// <summary>
		/// The push service's id for this device; no push service runs here, so it stays null.
		/// </summary>
		public static string playerID;
	}
}
