// Stand-in for the sign-in server that APIManager asks: an HTTP server on 127.0.0.1 (a free port) answering session
// register and start, the email login, the signed-in family's user info and children, and their avatar pictures
// (blank PNGs), from a JSON file of families.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

/// <summary>
/// Serves the families of a users file: {"families": [{"password", "token", "user": {...}, "children": [...]}]},
/// where "user" is the user JSON's "result" (its "email" signs in) and "children" its "avatars_settings"; picture URLs
/// that start with "/" are served here. Requests: POST /session/register → installation_id, secret_key; POST
/// /session/start with installation_id and signature (HMAC-SHA1 of the id keyed by the secret, as hex then Base64)
/// → session_id; POST /user/login with session_id, email, password → X-Reply-Token header, or (403) for an unknown
/// session, (465) for a wrong email or password; GET /user/info and /user/children with X-Auth-Token (the family's
/// token, or a signed-in session id) → the JSON, or (401), or (500) for the children of a family without them; POST
/// /diary/share with token, avatar_id and text → {} (kept in <see cref="diary"/>), or (401).
/// </summary>
public class SignInServer
{
	static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAAD0lEQVR4nGP4jwYYSBcAAHg8P8FY7imoAAAAAElFTkSuQmCC");

	readonly JsonArray families;
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, string> secrets = new Dictionary<string, string>();
	readonly Dictionary<string, JsonNode> sessions = new Dictionary<string, JsonNode>();

	/// <summary>The family diary posts taken: avatar id and text.</summary>
	public readonly List<(string avatar, string text)> diary = new List<(string avatar, string text)>();

	/// <summary>The address it answers on, ending with "/".</summary>
	public readonly string url;

	public SignInServer(string usersFile)
	{
		families = JsonNode.Parse(File.ReadAllText(usersFile))["families"].AsArray();
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		listener.Prefixes.Add(url);
		listener.Start();
		Task.Run(Serve);
	}

	public void Stop() { listener.Close(); }

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			Answer(context.Request, context.Response);
			context.Response.Close();
		}
	}

	void Answer(HttpListenerRequest request, HttpListenerResponse response)
	{
		string path = request.Url.AbsolutePath;
		NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
		JsonNode family = Family(request.Headers["X-Auth-Token"]);
		switch (path)
		{
			case "/session/register":
				string id = Guid.NewGuid().ToString("N");
				secrets[id] = Guid.NewGuid().ToString("N");
				Reply(response, new JsonObject { ["installation_id"] = id, ["secret_key"] = secrets[id] }.ToJsonString());
				break;
			case "/session/start":
				string installation = form["installation_id"] ?? "";
				if (!secrets.TryGetValue(installation, out string secret) || form["signature"] != Sign(installation, secret)) { response.StatusCode = 403; break; }
				string session = Guid.NewGuid().ToString("N");
				sessions[session] = null;
				Reply(response, new JsonObject { ["session_id"] = session }.ToJsonString());
				break;
			case "/user/login":
				if (!sessions.ContainsKey(form["session_id"] ?? "")) { response.StatusCode = 403; break; }
				JsonNode found = families.FirstOrDefault(f => (string)f["user"]["email"] == form["email"] && (string)f["password"] == form["password"]);
				if (found == null) { response.StatusCode = 465; break; }
				sessions[form["session_id"]] = found;
				response.Headers["X-Reply-Token"] = (string)found["token"];
				Reply(response, "{}");
				break;
			case "/user/info":
			case "/user/children":
				if (family == null) { response.StatusCode = 401; break; }
				if (path == "/user/children" && family["children"] == null) { response.StatusCode = 500; break; }
				JsonNode result = path == "/user/info" ? family["user"].DeepClone() : new JsonObject { ["avatars_settings"] = family["children"].DeepClone() };
				Reply(response, new JsonObject { ["result"] = result }.ToJsonString().Replace("\"/", "\"" + url));
				break;
			case "/diary/share":
				if (Family(form["token"]) == null) { response.StatusCode = 401; break; }
				lock (diary) diary.Add((form["avatar_id"], form["text"]));
				Reply(response, "{}");
				break;
			default:
				if (!path.EndsWith(".png")) { response.StatusCode = 404; break; }
				response.ContentType = "image/png";
				response.OutputStream.Write(blankPng, 0, blankPng.Length);
				break;
		}
	}

	/// <summary>The family whose token this is, or whose session signed in with it.</summary>
	JsonNode Family(string token)
	{
		if (string.IsNullOrEmpty(token)) return null;
		if (sessions.TryGetValue(token, out JsonNode signedIn)) return signedIn;
		return families.FirstOrDefault(f => (string)f["token"] == token);
	}

	static string Sign(string text, string key)
	{
		byte[] hash = new HMACSHA1(Encoding.UTF8.GetBytes(key)).ComputeHash(Encoding.UTF8.GetBytes(text));
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToHexString(hash).ToLowerInvariant()));
	}

	static void Reply(HttpListenerResponse response, string json)
	{
		byte[] body = Encoding.UTF8.GetBytes(json);
		response.ContentType = "application/json";
		response.OutputStream.Write(body, 0, body.Length);
	}
}
