// Stand-in for the Facebook SDK's sign-in: logs in as the user named by the setting FB_USER, known to the Graph stand-in at http://graph.facebook.com (reached through HTTP_PROXY).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Facebook
{
	public static class FB
	{
		static readonly HttpClient http = new HttpClient();

		public static string UserId { get; private set; }

		// Faults when FB_USER is not set or the Graph does not know that user; else answers the user id.
		public static async Task<string> LogInAsync()
		{
			string id = Environment.GetEnvironmentVariable("FB_USER");
			if (string.IsNullOrEmpty(id))
				throw new InvalidOperationException("Facebook login failed: FB_USER is not set");
			using (var answer = await http.GetAsync("http://graph.facebook.com/" + Uri.EscapeDataString(id)).ConfigureAwait(false))
				if (!answer.IsSuccessStatusCode)
					throw new InvalidOperationException("Facebook login failed: unknown user " + id);
			UserId = id;
			return id;
		}

		public static void LogOut()
		{
			UserId = null;
		}
	}
}
