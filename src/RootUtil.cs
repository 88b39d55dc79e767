using System.IO;

namespace th.co.dralano.norrilix
{
	/// <summary>
	/// The Android plug-in's root check: a device counts as rooted when the su binary or the
	/// superuser app is found at one of the usual system paths.
	/// </summary>
	public class RootUtil
	{
		static readonly string[] paths = {
			"/system/app/Superuser.apk", "/sbin/su", "/system/bin/su", "/system/xbin/su", "/data/local/xbin/su",
			"/data/local/bin/su", "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su"
		};

		public static bool isDeviceRooted()
		{
			foreach (string path in paths)
			{
				if (File.Exists(path))
					return true;
			}
			return false;
		}
	}
}
