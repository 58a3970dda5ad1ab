/*
 * Unrelated static helpers with no shared state. They cover building collections from alternating
 * keys and values, deduplication, vector and range arithmetic, hashing, WebClient HTTP calls,
 * texture comparison and string extensions. The HTTP methods block; the Async variants run them on
 * a new thread and pass the reply to a callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
using System.Threading;
using System.Net;

public static class Utils
{
	// USAGE:  hashtable = Hash("key1", value1, "key2", value2);
	public static Hashtable Hash(params object[] args)
	{
		// Arguments alternate key, value, so Hash("a", 1, "b", 2) gives a->1, b->2. An odd count
		// returns null, and a repeated key makes Hashtable.Add throw.
		Hashtable hashTable = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0) { return null; }
		else
		{
			for (int i = 0; i< args.Length - 1; i+= 2){ hashTable.Add(args[i], args[i + 1]); }
			return hashTable;
		}
	}

	public static NameValueCollection NameValuePairs(params object[] args)
	{
		NameValueCollection nameValueCollection = new NameValueCollection(args.Length / 2);
		if (args.Length % 2 != 0) { return null; }
		else
		{
			// Keys and values are turned into strings, so a null argument throws. A repeated name
			// adds a second value under that name instead of throwing.
			for (int i = 0; i < args.Length - 1; i += 2) { nameValueCollection.Add(args[i].ToString(), args[i + 1].ToString()); }
			return nameValueCollection;
		}
	}

	public static Vector3 CameraCenter(Camera camera = null)
	{
		camera = camera ?? Camera.main;
		if (camera == null) { return Vector3.zero; }
		// Camera space looks down negative z, so (0, 0, -1) is one unit straight ahead. The world
		// point is then flattened onto z = 0.
		Vector3 point = camera.cameraToWorldMatrix.MultiplyPoint(new Vector3(0, 0, -1));
		point.z = 0;
		return point;
	}
	
	// http://stackoverflow.com/questions/273313/randomize-a-listt-in-c-sharp
	public static void RandomSortArray<T>(ref T[] array)
	{
		// Sorting by a random key for each item gives a uniform shuffle.
		Array.Sort(array.Select(a => UnityEngine.Random.Range(0f, 1f)).ToArray(), array);
	}
	
	// http://stackoverflow.com/questions/2361639/how-to-remove-duplicate-strings-without-using-java-utils-classes-like-set
	public static void RemoveDuplicates<T>(ref List<T> inputList)
	{
		// Keeps the first occurrence of each value in original order, using the dictionary only as
		// a seen-set. A null element makes ContainsKey throw.
		Dictionary<T, int> uniqueStore = new Dictionary<T, int>();
		List<T> finalList = new List<T>();

		foreach (T currValue in inputList)
		{
			if (!uniqueStore.ContainsKey(currValue))
			{
				uniqueStore.Add(currValue, 0);
				finalList.Add(currValue);
			}
		}
		
		// Rebinds the caller's variable to a new list; other references to the old list still see
		// the duplicates.
		inputList = new List<T>(finalList.ToArray());
	}

	public static string MD5Hash(string input)
	{
		// http://www.getcodesnippets.com/code/csharp/md5-hash-of-a-text-string
		MD5 md5 = MD5.Create();
		// ASCII encoding turns each non-ASCII character into '?' before hashing, so such strings
		// can hash alike.
		byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
		byte[] hash = md5.ComputeHash(inputBytes);
   
		// - <http://msdn.microsoft.com/en-us/library/bb513879.aspx>
		// - <http://stackoverflow.com/questions/24031467/why-2x-not-form-2x2-dont-understand-this-aspect-of-format/24031727#24031727>
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hash.Length; i++)
			sb.Append(hash[i].ToString("x2"));

		return sb.ToString();
	}

	public static float GetAngleRad(Vector2 start, Vector2 end)
	{
		return Mathf.Atan2(end.y - start.y, end.x - start.x);
	}
	
	public static Vector3 PositionNear(Vector3 start, Vector3 end, float distanceFromEnd)
	{
		// from http://answers.unity3d.com/questions/445062/getting-a-new-vector3-in-relation-to-another-vecto.html
		Vector3 diff = end - start;
		// Steps back from end toward start by distanceFromEnd: start (0,0,0), end (10,0,0) and
		// distance 3 give (7,0,0). A distance at or beyond the segment length returns start.
		return start + (diff - Vector3.ClampMagnitude(diff, distanceFromEnd));
	}
	
	// http://forum.unity3d.com/threads/76050-Random-number-using-Gaussian-distribution
	public static float[] NRanomNumbersInRange(float lowerBound, float upperBound, int count)
	{
		// no arg check
		float[] result = new float[count];
		for (int i = 0;  i < count; i++)
		{
			// Each value is drawn independently and uniformly, with both bounds inclusive. A count
			// of 0 gives an empty array, and a negative count throws when the array is created.
			result[i] = UnityEngine.Random.Range (lowerBound, upperBound);
		}
		return result;
	}

	public static float RangeMapper(this float value, float minIn, float maxIn, float minOut, float maxOut)
	{
		// Linear map: 5 in 0..10 onto 100..200 gives 150. Inputs outside the range map outside the
		// output range, and equal input bounds divide by zero, giving Infinity or NaN.
		return (value - minIn) / (maxIn - minIn) * (maxOut - minOut) + minOut;
	}

	public static float RangeMapperClamp(float value, float minIn, float maxIn, float minOut, float maxOut)
	{
		// Same map, then clamped to the output range, which assumes minOut is not above maxOut.
		return Mathf.Clamp(((value - minIn) / (maxIn - minIn) * (maxOut - minOut) + minOut), minOut, maxOut);
	}

	public static string HMACSHA1_Hash(string input, string key)
	{
		HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key));
		MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(input));
		// APIManager.ToHexString encodes the digest, the result is lower-cased, and that text, not
		// the raw digest, is Base64-encoded.
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(APIManager.ToHexString(hmac.ComputeHash(stream)).ToLower()));
	}

	public static string HTTPGET(string url, NameValueCollection headersEnrichment = null)
	{
		WebClient wc = new WebClient();
		if (headersEnrichment != null && headersEnrichment.Count > 0)
		{
			for (int i = 0; i < headersEnrichment.Count; i++)
			{
				wc.Headers.Add(headersEnrichment.GetKey(i), headersEnrichment.Get(headersEnrichment.GetKey(i)));
			}
		}
		return wc.DownloadString(url);
	}

	public static void HTTPGETAsync(string url, Action<string> callback)
	{
		// The callback runs on a new background thread, not Unity's main thread. A failed request
		// gives it null.
		new Thread(() => { string reply = null; try { reply = HTTPGET(url); } catch (WebException) { } callback(reply); }).Start();
	}

	public static string HTTPPOST(string url, NameValueCollection nameValuePairs)
	{
		WebClient client = new WebClient();
		return System.Text.Encoding.UTF8.GetString(client.UploadValues(url, "POST", nameValuePairs));
	}

	public static void HTTPPOSTAsync(string url, NameValueCollection nameValuePairs, Action<string> callback)
	{
		// Only WebException is caught; any other exception ends the thread without calling
		// callback.
		new Thread(() => { string reply = null; try { reply = HTTPPOST(url, nameValuePairs); } catch (WebException) { } callback(reply); }).Start();
	}

	public static string HTTPPOSTData(string url, string data, out WebHeaderCollection headers)
	{
		return HTTPPOSTData(url, System.Text.Encoding.UTF8.GetBytes(data), out headers);
	}
	
	public static string HTTPPOSTData(string url, byte[] data, out WebHeaderCollection headers, string contentType = "text/plain", NameValueCollection headersEnrichment = null)
	{
		WebClient client = new WebClient();

		ServicePoint servicePoint = ServicePointManager.FindServicePoint(new Uri(url));
		// Turns off the Expect: 100-continue handshake for this URI's service point, so the body
		// goes out with the headers. The setting stays for later requests to that host.
		servicePoint.Expect100Continue = false;

		string responseString = string.Empty;
		client.Headers.Add(HttpRequestHeader.ContentLength, data.Length.ToString());
		client.Headers.Add("Content-Type", contentType);
		if (headersEnrichment != null && headersEnrichment.Count > 0)
		{
			for (int i = 0; i < headersEnrichment.Count; i++)
			{
				client.Headers.Add(headersEnrichment.GetKey(i), headersEnrichment.Get(headersEnrichment.GetKey(i)));
			}
		}
		string response = string.Empty;
		try
		{
			response = Encoding.UTF8.GetString(client.UploadData(url, "POST", data));
		}
		catch (WebException webExcep)
		{
			KeychainWrapper.Log("POST " + url + "\nretval? " + response + ": " + webExcep);
			
			var errorText = string.Empty;
			try
			{
				foreach (var phrase in webExcep.Data)
				{
					errorText += ((DictionaryEntry)phrase).Key + ": " + ((DictionaryEntry)phrase).Value + "\n";
				}
			}
			catch {}

			KeychainWrapper.Log(
				"Message: " + webExcep.Message +
				"\n\nResponse: " + (webExcep.Response != null ? new System.IO.StreamReader(webExcep.Response.GetResponseStream()).ReadToEnd() : string.Empty) +
				"\n\nStatus: " + webExcep.Status +
				"\n\nData: " + errorText
				);
			// The rethrown exception keeps the original's message and has the original as
			// InnerException, but not its Status or Response.
			throw new WebException(webExcep.Message, webExcep); 
		}
		catch (Exception exception)
		{
			// Any other exception is only logged, so the method falls through and returns an empty
			// string.
			KeychainWrapper.Log(exception + "\n" + data);
		}
		// ResponseHeaders is null when no response was received.
		headers = client.ResponseHeaders;
		return response;
	}

	public static bool SimiliarTo(this Texture2D source, Texture2D target)
	{
		if (source == target) { return true; }
		Color[] sourcePixels = source.GetPixels();
		Color[] targetPixels = target.GetPixels();
		if (sourcePixels.Length != targetPixels.Length) { return false; }
		int sameCount = 0;
		for (int i = 0; i < sourcePixels.Length; i++)
		{
			// Needs readable textures. Only alpha is compared, index by index, so colour
			// differences are ignored.
			if (targetPixels[i].a == sourcePixels[i].a)
			{
				sameCount++;
			}
		}
		// More than 97.5% must match: with 1000 pixels, 976 equal alphas return true and 975
		// return false.
		return (((float)sameCount) / ((float)sourcePixels.Length)) > 0.975f;
	}

	public static string ToUpperFirst(this string str)
	{
		// Upper-cases only the first character using the current culture, so "hello" gives
		// "Hello". An empty string throws.
		return Char.ToUpper(str[0]) + str.Substring(1);
	}

	public static bool Contains(this string str, params string[] elements)
	{
		bool isContained = false;
		foreach (string element in elements)
		{
			// This binds to string's own Contains(string), not to this extension, so it does not
			// recurse. An empty elements list returns false.
			if (str.Contains(element)) { isContained = true; break; }
		}
		return isContained;
	}
}
