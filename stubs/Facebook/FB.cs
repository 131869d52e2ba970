// Stand-in for the Facebook SDK for Unity and the Graph API behind it (a sign-in service, not rebuilt).
// A small score table answers the calls the game makes, on a later frame as over a network. It starts
// from the JSON file named by the environment variable FB_DATA and keeps its changes in memory:
// {"appId":"...","me":"id of who signs in","users":[{"id":"...","name":"...","score":N},...]}
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { GET, POST }
}

public delegate void FacebookDelegate (FBResult result);

public class FBResult
{
	public string Text, Error;
}

public static class FBSettings
{
	/// <summary>
	/// The real FBSettings.AppId comes from the SDK's project settings; here it is the table's
	/// appId, or "0" when the table has none.
	/// </summary>
	public static string AppId { get { return (FB.data ["appId"] ?? "0").ToString (); } }
}

public static class FB
{
	public static bool IsLoggedIn;
	public static string UserId = "", AccessToken = "";
	public static List<IDictionary> photos = new List<IDictionary> ();
	public static List<string[]> requests = new List<string[]> ();
	internal static Hashtable data = new Hashtable ();
	static MonoBehaviour network;

	static ArrayList users { get { return (ArrayList)(data ["users"] ?? (data ["users"] = new ArrayList ())); } }

	public static void Init (Action onInit, Action<bool> onHideUnity)
	{
		string file = Environment.GetEnvironmentVariable ("FB_DATA");
		data = (file != null && File.Exists (file) ? MiniJSON.jsonDecode (File.ReadAllText (file)) as Hashtable : null) ?? new Hashtable ();
		IsLoggedIn = false;
		photos.Clear ();
		requests.Clear ();
		network = new GameObject ("Facebook").AddComponent<MonoBehaviour> ();
		onInit ();
	}

	// Signs in the table's user; without one the login counts as cancelled.
	public static void Login (string scope, FacebookDelegate callback)
	{
		UserId = (data ["me"] ?? "").ToString ();
		IsLoggedIn = UserId != "";
		AccessToken = IsLoggedIn ? Guid.NewGuid ().ToString ("N") : "";
		Answer (callback, "{\"access_token\":\"" + AccessToken + "\"}", null);
	}

	/// <summary>
	/// The real FB.API sends any Graph request. Here only three are answered, and any other
	/// request, or any request while signed out, gets an error result with no text.
	/// </summary>
	public static void API (string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData) { Graph (query, method, callback, formData); }
	public static void API (string query, HttpMethod method, FacebookDelegate callback, WWWForm formData) { Graph (query, method, callback, formData.fields); }

	static void Graph (string query, HttpMethod method, FacebookDelegate callback, IDictionary form)
	{
		string path = query.Trim ('/'), text = null;
		if (!IsLoggedIn) {
		} else if (method == HttpMethod.GET && path == FBSettings.AppId + "/scores") {
			text = Scores ();
		} else if (method == HttpMethod.POST && path == "me/scores") {
			foreach (Hashtable u in users) if (u ["id"].ToString () == UserId) u ["score"] = double.Parse (form ["score"].ToString ());
			Debug.Log ("[facebook] score stored for " + UserId + ": " + form ["score"]);
			text = "true";
		} else if (method == HttpMethod.POST && path == "me/photos") {
			photos.Add (form);
			Debug.Log ("[facebook] photo posted (" + ((byte[])form ["source"]).Length + " bytes): " + form ["message"]);
			text = "{\"id\":\"" + photos.Count + "\"}";
		}
		Answer (callback, text, text == null ? "(#803) cannot answer " + method + " " + query : null);
	}

	// The app's scores, highest first, in the Graph API's shape.
	static string Scores ()
	{
		List<Hashtable> sorted = new List<Hashtable> ();
		foreach (Hashtable u in users) sorted.Add (u);
		sorted.Sort ((a, b) => Convert.ToDouble (b ["score"]).CompareTo (Convert.ToDouble (a ["score"])));
		ArrayList entries = new ArrayList ();
		foreach (Hashtable u in sorted) entries.Add (new Hashtable { { "user", new Hashtable { { "id", u ["id"] }, { "name", u ["name"] } } }, { "score", u ["score"] } });
		return MiniJSON.jsonEncode (new Hashtable { { "data", entries } });
	}

	public static void AppRequest (string message, string[] to, string filters, string[] friendIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		List<string> sent = new List<string> ();
		foreach (string id in to ?? friendIds) if (id != "") sent.Add (id);
		bool sending = IsLoggedIn && sent.Count > 0;
		if (sending) requests.Add (sent.ToArray ());
		Answer (callback, sending ? MiniJSON.jsonEncode (new Hashtable { { "request", requests.Count.ToString () }, { "to", sent } }) : null, sending ? null : "no recipients");
	}

	static void Answer (FacebookDelegate callback, string text, string error)
	{
		if (callback != null) network.StartCoroutine (Later (callback, new FBResult { Text = text, Error = error }));
	}

	static IEnumerator Later (FacebookDelegate callback, FBResult result)
	{
		yield return null;
		callback (result);
	}
}
