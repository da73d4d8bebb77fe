/*
 * Builds a JSON request to an API endpoint and puts a short-lived response cache in front of the
 * network. The caller adds body fields, may call UseCache, and then calls Send. Send serializes
 * the body, signs it with HMAC-MD5 and uses the endpoint plus that signature as the cache key. On
 * a cache miss it sends the request through BestHTTP, parses the reply, raises a static event on a
 * 401 and caches successful replies.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using MiniJSON;
using System.Security.Cryptography;

public class ServerRequest
{	
	public static event OnNeedToLoginDelegate OnNeedToLogin;
	
	
	public ServerRequest (string endpointPath)
	{
		url = String.Format("{0}{1}", baseUrl, endpointPath);
		this.endpointPath = endpointPath;
		data = new Dictionary<string, object>();
		requestMethod = HTTPMethods.Post;
	}
	public ServerRequest (string endointPath, HTTPMethods httpMethod) : this(endointPath)
	{
		requestMethod = httpMethod;
	}
	
	public void AddData(string key, object value)
	{
		data[key] = value;
	}
	public void Send(RequestFinishedDelegate requestCallback, object sender)
	{
		// rawData must be set before any GetSignature call because the signature hashes these
		// bytes, and the same bytes feed the cache key, the query string and the POST body.
		rawData = Encoding.UTF8.GetBytes(Json.Serialize(data));
		
		// Identical bodies sent to the same endpoint share one cache entry.
		string cacheKey = endpointPath + GetSignature();	
		
		if(forced)
		{
			ServerCache.Clear(cacheKey);
		}
		
		ServerResponse cachedResponse = ServerCache.Retrieve(cacheKey);
		
		if(cachedResponse != null)
		{
			LogResponse(null, cachedResponse);
		
			cachedResponse.Sender = sender;
			
			// A cache hit returns early only when a callback exists; without one, control
			// continues to the network request.
			if(requestCallback != null)
			{
				requestCallback(cachedResponse);
				return;
			}
		}
		
		// The default cacheTime of 0 disables caching unless UseCache supplied a positive time.
		bool shouldCache = cacheTime > 0;
		url = String.Format("{0}{1}{2}", baseUrl, endpointPath, GetUrlParams());
		LogRequest();
		
		HTTPRequest r = new HTTPRequest(new Uri(url), requestMethod, (origRequest, response) =>
		                                {	
			ServerResponse serverResonse = ServerResponse.Parse(url, response, sender);
			LogResponse(response, serverResonse);
			
			
			if(serverResonse.ErrorCode == "401" && OnNeedToLogin != null)
			{
				OnNeedToLogin();
			}
			
		    if (requestCallback != null)
		    {		
		        requestCallback(serverResonse);
		    }

			if(shouldCache && serverResonse.IsSuccess)
			{
				ServerCache.Save(cacheKey, cacheTime, serverResonse);
			}
		});
		r.MethodType = requestMethod;
		r.SetHeader("X-HTTP-Method-Override", requestMethod.ToString().ToUpper());
		r.SetHeader("Accept", "application/vnd.evtazo.btb4-v1.0+json");
		
		if(!String.IsNullOrEmpty(Singleton<AccountModel>.instance.authToken))
		{
			r.SetHeader("Authorization", String.Format("token {0}", Singleton<AccountModel>.instance.authToken));
		}
		
		// Only POST requests carry the JSON body, while other methods expose it only through its
		// signature in the query string.
		if(requestMethod == HTTPMethods.Post)
		{
			r.SetHeader("Content-Type", "application/json; charset=UTF-8");
			r.RawData = rawData;
		}
		
		r.Send();
	}
	
	public void Send(RequestFinishedDelegate requestCallback)
	{
		Send(requestCallback, null);
	}
	
	public byte[] rawData { get; private set; }
	
	/// <summary>
	/// This must be called before Send to take effect, and forced clears the stored entry so the
	/// request goes to the network and refreshes the cache.
	/// </summary>
	public void UseCache(double cacheTime, bool forced = false)
	{
		this.cacheTime = cacheTime;
		this.forced = forced;
	}
	
	string GetUrlParams()
	{
		string urlParams;
		DateTime currentTime = DateTime.Now;
		
		// The time and dummy values change between calls, so the URL varies even for an identical
		// body, and s repeats the body signature.
		urlParams = String.Format("?d={0}&v={1}&time={2}&dummy={3}&s={4}", 
		                          GameModel.deviceType.ToString().ToLower(), 
		                          GameModel.appVersion,
		                          currentTime.Ticks, 
		                          Time.time, 
		                          GetSignature());
		return urlParams;
	}
	
	public override string ToString ()
	{
		return string.Format ("[ServerRequest: url={0}, method={1}, data={2}]", 
		                       url, 
		                       requestMethod.ToString(), 
		                       Json.Serialize(data));
	}
	
	string GetSignature()
	{
		string signatureString = GetSignatureKey();
		            
		HMACMD5 signature = new HMACMD5(Encoding.UTF8.GetBytes(signatureString));
		byte[] validSignature = signature.ComputeHash(rawData);
		
		StringBuilder sb = new StringBuilder();	

		foreach(byte _byte in validSignature) 
		{
			sb.Append(_byte.ToString("x2"));
		}	
		
		return sb.ToString();
	}
	
	string GetSignatureKey()
	{
		string adId = Singleton<AccountModel>.instance.adID;
		char[] chars = adId.ToCharArray();
		
		// The key is the second, first and fourth characters of adID in that order, so adID needs
		// at least four characters or the indexing throws.
		return String.Empty + chars[1] + chars[0] + chars[3];
	}
	
	void LogRequest ()
	{
		if (GameModel.isTestMode)
		{
			Debug.Log (this);
		}
	}
	
	void LogResponse (HTTPResponse response, ServerResponse serverResponse)
	{
		if (GameModel.isTestMode)
		{
			// Cached hits pass a null HTTPResponse, so in test mode they are logged through
			// LogError.
			if (response != null && response.IsSuccess && serverResponse.IsSuccess)
			{				
				Debug.Log (serverResponse);
			}
			else
			{
				Debug.LogError (serverResponse);
			}
		}
	}
	
	const string baseUrl = "https://api.example";
	string url;
	string endpointPath;
	
	HTTPMethods requestMethod;
	Dictionary<string, object> data;
	
	double cacheTime;
	bool forced;
}
