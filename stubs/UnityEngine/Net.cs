// Stand-in for the Unity engine's WWW and WWWForm (host program; plain stand-in): real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

		public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
	}

	/// <summary>
	/// POSTs postData (GET without it) on a background task; isDone turns true in real time when the reply is in.
	/// error is "code reason" for a non-2xx reply, like Unity's, or the failure's message.
	/// </summary>
	public class WWW
	{
		private static readonly HttpClient client = new HttpClient();
		private volatile bool done;

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Send(postData, headers));
		}

		public string url { get; private set; }

		public bool isDone => done;

		public string text { get; private set; } = string.Empty;

		public string error { get; private set; }

		private async Task Send(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
				}
				foreach (KeyValuePair<string, string> header in headers ?? new Dictionary<string, string>())
				{
					if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
					{
						request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			done = true;
		}
	}
}
