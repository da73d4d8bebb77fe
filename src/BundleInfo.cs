/*
 * Declares two protected static parameterless methods, both with empty bodies.
 */
using UnityEngine;

public class BundleInfo
{
	protected static void GetVersionInfo()
	{

	}

	protected static void GetIdentifier()
	{

		
	}
}
