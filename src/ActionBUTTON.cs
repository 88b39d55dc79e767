public enum ActionBUTTON
{
	/// <summary>
	/// UP is 0, so an unassigned ActionBUTTON field reads as UP.
	/// </summary>
	UP, DOWN
}
