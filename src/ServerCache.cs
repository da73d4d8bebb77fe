/*
 * Keeps server responses in one static dictionary keyed by string, each stored with a UTC expiry
 * time computed when it is saved. Entries are dropped lazily: Retrieve removes an expired entry
 * when it is read and returns null, and Clear removes an entry on demand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class ServerCache
{
	public static void Clear(string method)
	{
		if(cachedResponses.ContainsKey(method))
		{
			cachedResponses.Remove(method);
		}
	}
	
	public static void Save(string method, double expiry, ServerResponse response)
	{
		CacheWrapper wrapper = new CacheWrapper();
		wrapper.response = response;
		// Expiry is in seconds from now, so an expiry of 30 stores the current UTC time plus 30
		// seconds.
		wrapper.expiryTime = GHTime.GetCurrentTimeUTC().AddSeconds(expiry);
		
		if(cachedResponses.ContainsKey(method))
		{
			cachedResponses[method] = wrapper;
		}
		else
		{
			cachedResponses.Add (method, wrapper);
		}		
	}
	
	public static ServerResponse Retrieve(string method)
	{
		if(!cachedResponses.ContainsKey(method))
		{
			return null;
		}
		
		CacheWrapper wrapper = cachedResponses[method];
		ServerResponse response = wrapper.response;
		
		// The comparison is strict, so an entry read exactly at its expiry time is still returned.
		if(GHTime.GetCurrentTimeUTC() > wrapper.expiryTime)
		{
			response = null;
			cachedResponses.Remove(method);
			Debug.Log ("Server response expired!");
		}
		
		return response;
	}
	
	private class CacheWrapper
	{
		public ServerResponse response;
		public DateTime expiryTime;
	}
	
	static Dictionary<string, CacheWrapper> cachedResponses = new Dictionary<string, CacheWrapper>();
}
