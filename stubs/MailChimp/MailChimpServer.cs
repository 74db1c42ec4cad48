// Stand-in for the MailChimp Marketing API (a server that can't be had; plain stand-in): a small
// HTTP server on 127.0.0.1 keeping list members in memory. POST /3.0/lists/{list}/members/ with
// Basic auth and JSON {"status","email_address"}: 200 with the member for a new address, else a
// MailChimp-style error body {type,title,status,detail,instance}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace MailChimp
{
	/// <summary>
	/// Serves only the add-member call; every other path or method gets 404 here, while the real
	/// API serves many more resources.
	/// </summary>
	public class MailChimpServer
	{
		private static readonly Regex membersPath = new Regex("^/3\\.0/lists/([^/]+)/members/?$");
		private static readonly Regex emailFormat = new Regex("^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$");
		private static readonly string[] statuses = { "subscribed", "unsubscribed", "cleaned", "pending" };

		/// <summary>
		/// Members are kept per list as lowercased addresses, in memory only for this object's
		/// life, whereas the real service keeps them.
		/// </summary>
		private readonly Dictionary<string, HashSet<string>> members = new Dictionary<string, HashSet<string>>();
		private HttpListener listener;
		private string authorization;

		public void Start(int port, string user, string apiKey)
		{
			authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + apiKey));
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task.Run(Serve);
		}

		public void Stop()
		{
			listener.Close();
		}

		private async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				int status;
				string body = Answer(context.Request, out status);
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				context.Response.StatusCode = status;
				context.Response.ContentType = status == 200 ? "application/json" : "application/problem+json";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		private string Answer(HttpListenerRequest request, out int status)
		{
			Match path = membersPath.Match(request.Url.AbsolutePath);
			if (request.HttpMethod != "POST" || !path.Success)
			{
				return Error(status = 404, "Resource Not Found", "The requested resource could not be found.");
			}
			if (request.Headers["Authorization"] != authorization)
			{
				return Error(status = 401, "API Key Invalid", "Your API key may be invalid, or you've attempted to access the wrong datacenter.");
			}
			string email = null;
			string memberStatus = null;
			try
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				using (JsonDocument json = JsonDocument.Parse(reader.ReadToEnd()))
				{
					JsonElement value;
					if (json.RootElement.TryGetProperty("email_address", out value) && value.ValueKind == JsonValueKind.String)
					{
						email = value.GetString().Trim();
					}
					if (json.RootElement.TryGetProperty("status", out value) && value.ValueKind == JsonValueKind.String)
					{
						memberStatus = value.GetString();
					}
				}
			}
			catch (Exception)
			{
				return Error(status = 400, "JSON Parse Error", "We encountered an unspecified JSON parsing error.");
			}
			if (email == null || !emailFormat.IsMatch(email) || Array.IndexOf(statuses, memberStatus) < 0)
			{
				return Error(status = 400, "Invalid Resource", "Please provide a valid email address and status.");
			}
			string list = path.Groups[1].Value;
			lock (members)
			{
				if (!members.ContainsKey(list))
				{
					members[list] = new HashSet<string>();
				}
				if (!members[list].Add(email.ToLowerInvariant()))
				{
					return Error(status = 400, "Member Exists", email + " is already a list member. Use PUT to insert or update list members.");
				}
			}
			status = 200;
			string id = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()))).ToLowerInvariant();
			return JsonSerializer.Serialize(new Dictionary<string, string> { { "id", id }, { "email_address", email }, { "status", memberStatus }, { "list_id", list } });
		}

		private static string Error(int status, string title, string detail)
		{
			// status as text, so the game's MailChimpResult (all string fields) reads it.
			return JsonSerializer.Serialize(new Dictionary<string, string>
			{
				{ "type", "https://mailchimp.com/developer/marketing/docs/errors/" },
				{ "title", title },
				{ "status", status.ToString() },
				{ "detail", detail },
				{ "instance", Guid.NewGuid().ToString() }
			});
		}
	}
}
