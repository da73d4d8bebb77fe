using System;
using System.Globalization;
using System.Collections.Generic;
using BestHTTP;
using MiniJSON;

/// <summary>
/// A parsed server reply. The body is one JSON object whose keys are read directly by the getters.
/// A reply with a non-success HTTP status fails with that status as ErrorCode (for example "401",
/// "409") and the body's "error" text as ErrorMessage; when no reply came, or its body is not a
/// JSON object, ErrorCode is "Unknown".
/// </summary>
public class ServerResponse
{
	const string UNKNOWN_ERROR_CODE = "Unknown";
	
	ServerResponse (string url, object sender, Dictionary<string, object> data)
	{
		this.url = url;
		this.data = data ?? new Dictionary<string, object>();
		Sender = sender;
	}
	
	public static ServerResponse Parse(string url, HTTPResponse response, object sender)
	{
		if(response == null)
		{
			ServerResponse noReply = new ServerResponse(url, sender, null);
			noReply.ErrorCode = UNKNOWN_ERROR_CODE;
			noReply.ErrorMessage = "No response from the server";
			return noReply;
		}
		
		string text = response.DataAsText;
		Dictionary<string, object> data = Json.Deserialize(text) as Dictionary<string, object>;
		bool bodyRead = data != null || String.IsNullOrEmpty(text.Trim());
		ServerResponse serverResponse = new ServerResponse(url, sender, data);
		
		if(response.IsSuccess && bodyRead)
		{
			serverResponse.IsSuccess = true;
		}
		else if(response.IsSuccess)
		{
			serverResponse.ErrorCode = UNKNOWN_ERROR_CODE;
			serverResponse.ErrorMessage = "Unreadable response: " + text;
		}
		else
		{
			serverResponse.ErrorCode = response.StatusCode.ToString(CultureInfo.InvariantCulture);
			serverResponse.ErrorMessage = serverResponse.GetString("error");
			if(String.IsNullOrEmpty(serverResponse.ErrorMessage))
			{
				serverResponse.ErrorMessage = String.IsNullOrEmpty(text) ? "HTTP " + serverResponse.ErrorCode : text;
			}
		}
		return serverResponse;
	}
	
	public bool IsSuccess { get; private set; }
	
	/// <summary>
	/// Null on success.
	/// </summary>
	public string ErrorCode { get; private set; }
	
	public string ErrorMessage { get; private set; }
	
	/// <summary>
	/// The object handed to the request by its caller, given back untouched.
	/// </summary>
	public object Sender { get; set; }
	
	public Dictionary<string, object> GetData()
	{
		return data;
	}
	
	public bool ContainsKey(string key)
	{
		return data.ContainsKey(key);
	}
	
	// Missing keys and null values give the type's default (null for strings, lists and
	// nested responses). Numbers arrive as long or double and are converted here.
	
	public string GetString(string key)
	{
		object value = GetValue(key);
		if(value == null)
		{
			return null;
		}
		return value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
	}
	
	public int GetInt(string key)
	{
		object value = GetValue(key);
		return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}
	
	public long GetLong(string key)
	{
		object value = GetValue(key);
		return value == null ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
	}
	
	public float GetFloat(string key)
	{
		object value = GetValue(key);
		return value == null ? 0f : Convert.ToSingle(value, CultureInfo.InvariantCulture);
	}
	
	public double GetDouble(string key)
	{
		object value = GetValue(key);
		return value == null ? 0.0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
	}
	
	public bool GetBool(string key, bool defaultValue = false)
	{
		object value = GetValue(key);
		return value == null ? defaultValue : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// Reads an ISO 8601 time as UTC; a missing value gives DateTime.MinValue.
	/// </summary>
	public DateTime GetDateTime(string key)
	{
		string value = GetString(key);
		if(String.IsNullOrEmpty(value))
		{
			return DateTime.MinValue;
		}
		return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
	}
	
	public List<object> GetList(string key)
	{
		return GetValue(key) as List<object>;
	}
	
	public List<int> GetIntList(string key)
	{
		List<object> list = GetList(key);
		if(list == null)
		{
			return null;
		}
		
		List<int> ints = new List<int>();
		foreach(object item in list)
		{
			ints.Add(Convert.ToInt32(item, CultureInfo.InvariantCulture));
		}
		return ints;
	}
	
	/// <summary>
	/// A nested object as a successful response of its own.
	/// </summary>
	public ServerResponse GetServerResponse(string key)
	{
		Dictionary<string, object> nested = GetValue(key) as Dictionary<string, object>;
		if(nested == null)
		{
			return null;
		}
		
		ServerResponse response = new ServerResponse(url, Sender, nested);
		response.IsSuccess = true;
		return response;
	}
	
	/// <summary>
	/// A list of nested objects, each as a successful response of its own; items that are not
	/// objects are left out.
	/// </summary>
	public List<ServerResponse> GetServerResponseList(string key)
	{
		List<object> list = GetList(key);
		if(list == null)
		{
			return null;
		}
		
		List<ServerResponse> responses = new List<ServerResponse>();
		foreach(object item in list)
		{
			Dictionary<string, object> nested = item as Dictionary<string, object>;
			if(nested != null)
			{
				ServerResponse response = new ServerResponse(url, Sender, nested);
				response.IsSuccess = true;
				responses.Add(response);
			}
		}
		return responses;
	}
	
	public override string ToString ()
	{
		return string.Format ("[ServerResponse: url={0}, success={1}, errorCode={2}, errorMessage={3}, data={4}]", 
		                      url, 
		                      IsSuccess, 
		                      ErrorCode, 
		                      ErrorMessage, 
		                      Json.Serialize(data));
	}
	
	object GetValue(string key)
	{
		object value;
		data.TryGetValue(key, out value);
		return value;
	}
	
	string url;
	Dictionary<string, object> data;
}
