/*
 * Answers whether Unity sees any network reach, and declares a callback type with no arguments.
 */
using UnityEngine;

namespace NorriLix
{
	public static class Cloud
	{
		public delegate void CloudCallback();

		public static bool IsConnectingInternet
		{
			get { return Application.internetReachability != NetworkReachability.NotReachable; }
		}
	}
}
