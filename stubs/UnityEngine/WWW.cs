// Stands in for UnityEngine.WWW: a real HTTP GET, done at once in the constructor, through the
// proxy that GRAVITYBENDER_PROXY names (the game server's stand-in); without it the device is offline.
using System;
using System.Net;
using System.Net.Http;

namespace UnityEngine
{
	public class WWW
	{
		public const string ProxyVariable = "GRAVITYBENDER_PROXY";

		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string url)
		{
			text = string.Empty;
			string proxy = Environment.GetEnvironmentVariable(ProxyVariable);
			if (string.IsNullOrEmpty(proxy)) {
				error = "offline";
			} else {
				try {
					HttpClientHandler handler = new HttpClientHandler { Proxy = new WebProxy(proxy), UseProxy = true };
					using (HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) })
					using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult()) {
						string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
						if (response.IsSuccessStatusCode)
							text = body;
						else
							error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				} catch (Exception e) {
					error = e.Message;
				}
			}
			isDone = true;
		}

		// As Unity: percent-encoding, with spaces as '+'.
		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s ?? string.Empty).Replace("%20", "+");
		}
	}
}
