/*
 * Static helpers for the UI and data layers. Panels slide between two positions stored on their
 * UILocationInfo component, using LeanTween. MoveIn and MoveOut cancel any running tween, then set
 * that component's isIn flag, which MoveToggle reads to pick a direction. Large numbers are
 * shortened through lookup tables that the first call builds and every later call shares. Other
 * helpers split CSV rows, loosely convert MiniJSON dictionaries and lists into typed values
 * (falling back to defaults with warnings), format times and dates, and audit UI children for
 * raycast targets; several of them log only when GameModel.isTestMode is set.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using MiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Every member shown is static, so callers use these helpers without an instance.
/// </summary>
public class TeltaRel : MonoBehaviour
{

	public static void StopTween(GameObject iGameObject)
	{
		// Cancels every LeanTween tween on the object, including slides started by MoveIn and
		// MoveOut and tweens started by ScaleTo.
		LeanTween.cancel (iGameObject);
	}
	
	
	public static void ChangeSprite(Image image, string path)
	{
		// Resources.Load takes a path under a Resources folder without the file extension; if
		// nothing is found it returns null.
		Sprite newSprite = Resources.Load<Sprite>(path);
		// A missing sprite leaves the current sprite in place, so a wrong path fails quietly
		// outside test mode.
		if (newSprite != null) {
			image.sprite= newSprite;
		} else {
			if (GameModel.isTestMode == true) {Debug.Log ("Cannot find sprite at given path. Image.sprite does not get modified. (" + path + ")");
			}
		}
	}

	public static void ChangeSprite(SpriteRenderer image, string path)
	{
		// Same lookup as the Image overload, but a missing sprite is skipped without any log.
		Sprite newSprite = Resources.Load<Sprite>(path);
		if (newSprite != null) {
			image.sprite = newSprite;
		}
	}

	public static void MoveToggle(GameObject iGameObject, bool useAnimation = true, bool setInactiveOnMoveOut = false)
	{
		if(iGameObject == null)
		{
			Debug.LogError("GameObject is null");
			return;
		}
		UILocationInfo location= iGameObject.GetComponent<UILocationInfo>();
		if (location == null) 
		{
			Debug.LogError(iGameObject.name + " doesn't have UILocationInfo");
			return;
		} 
		// isIn records the last direction requested, not whether the tween has finished, so a
		// second toggle during a slide reverses it at once.
		if (location.isIn == true) { 
			// setInactiveOnMoveOut only matters in this direction; MoveIn always activates the
			// object.
			MoveOut(iGameObject, useAnimation, setInactiveOnMoveOut);
		} 
		else 
		{ 
			MoveIn(iGameObject, useAnimation);
		}
	}

	public static void MoveIn(GameObject iGameObject, bool useAnimation = true)
	{
		if(iGameObject == null)
		{
			Debug.LogError("GameObject is null");
			return;
		}
		UILocationInfo location= iGameObject.GetComponent<UILocationInfo>();
		if (location == null) 
		{
			Debug.LogError(iGameObject.name + " doesn't have UILocationInfo");
			return;
		}
		// The object is activated before tweening so the slide is visible; otherwise an object
		// made inactive by MoveOut would tween while hidden.
		iGameObject.SetActive(true);
		// Cancelling first stops a running MoveOut from fighting this tween and from firing its
		// deactivating onComplete afterwards.
		LeanTween.cancel (iGameObject);
		if (useAnimation)
		{
			RectTransform rectTransform= iGameObject.GetComponent<RectTransform>();
			LTDescr descr;
			//we are using LeanTween.move extension for rectTransform
			if (rectTransform != null) {
				// For UI objects the tween moves the anchored position, matching the
				// anchoredPosition that the non-animated branch below sets directly.
				descr = LeanTween.move(rectTransform, location.Pos_IN, location.animDuration);
			} else {
				descr = LeanTween.moveLocal(iGameObject, location.Pos_IN, location.animDuration);
			}
			descr.setEase(location.InAnimationType);
			// The delay on UILocationInfo holds off the start; the slide ends after delay plus
			// animDuration.
			descr.setDelay(location.delay);
		}
		else
		{
			RectTransform rectTransform= iGameObject.GetComponent<RectTransform>();
			if (rectTransform != null) {
				rectTransform.anchoredPosition = location.Pos_IN;
			} else {
				iGameObject.transform.localPosition = location.Pos_IN;
			}
		}
		// The flag is set immediately, even while the slide is still running.
		location.isIn = true;
	}
	
	public static void MoveOut(GameObject iGameObject, bool useAnimation = true, bool setInactive = false, Action onCompleteAction = null)
	{
		if(iGameObject == null)
		{
			Debug.LogError("GameObject is null");
			return;
		}
		UILocationInfo location= iGameObject.GetComponent<UILocationInfo>();
		if (location == null) 
		{
			Debug.LogError(iGameObject.name + " doesn't have UILocationInfo");
			return;
		}
		// Cancelling drops any running MoveIn, so the object leaves from wherever it currently is.
		LeanTween.cancel (iGameObject);
		if (useAnimation) 
		{
			RectTransform rectTransform= iGameObject.GetComponent<RectTransform>();
			LTDescr descr;
			//we are using LeanTween.move extension for rectTransform
			if (rectTransform != null) {
				descr = LeanTween.move(rectTransform, location.Pos_OUT, location.animDuration);
			} else {
				descr = LeanTween.moveLocal(iGameObject, location.Pos_OUT, location.animDuration);
			}
			descr.setEase(location.OutAnimationType);
			descr.setDelay(location.delay);
			// Deactivation and the callback wait for the tween to end, so the object stays visible
			// for the whole slide.
			descr.onComplete += ()=> {
				if(setInactive == true)
				{
					iGameObject.SetActive(false);
				}
				if(onCompleteAction != null)
				{
					onCompleteAction();
				}
			};
		} 
		else 
		{
			RectTransform rectTransform= iGameObject.GetComponent<RectTransform>();
			if (rectTransform != null) {
				rectTransform.anchoredPosition = location.Pos_OUT;
			} else {
				iGameObject.transform.localPosition = location.Pos_OUT;
			}
			// Without animation the same deactivation and callback run at once, in the same order
			// as the animated path.
			if(setInactive == true)
			{
				iGameObject.SetActive(false);
			}
			if(onCompleteAction != null)
			{
				onCompleteAction();
			}
		}
		location.isIn = false;
	}
	
	public static void ScaleTo(GameObject iGameObject, Vector3 iScale , float iDuration)
	{
		// Defaults: no delay, linear easing, no completion callback.
		ScaleTo(iGameObject, iScale, iDuration, 0, LeanTweenType.linear, null);
	}
	
	public static void ScaleTo(GameObject iGameObject, Vector3 iScale , float iDuration , LeanTweenType iEasingType)
	{
		ScaleTo(iGameObject, iScale, iDuration, 0, iEasingType, null);
	}

	/// <summary>
	/// There is no null check, so a null iGameObject throws at GetComponent.
	/// </summary>
	public static void ScaleTo(GameObject iGameObject, Vector3 iScale , float iDuration , float iDelay , LeanTweenType iEasingType , Action completeAction)
	{
		RectTransform rectTransform= iGameObject.GetComponent<RectTransform>();
		LTDescr descr;
		//we are using LeanTween.scale extension for rectTransform
		if (rectTransform != null) {
			descr = LeanTween.scale(rectTransform, iScale, iDuration);
		} else {
			descr = LeanTween.scale(iGameObject, iScale, iDuration);
		}
		descr.setEase(iEasingType);
		descr.setDelay(iDelay);
		if(completeAction != null)
		{
			// The callback runs only when the tween ends normally.
			descr.onComplete += completeAction;
		}
	}
	
	public static void Scale(GameObject iGameObject, Vector3 iBegin , Vector3 iDestination , float iDuration)
	{
		Scale(iGameObject, iBegin, iDestination, iDuration, 0, LeanTweenType.linear , null);
	}
	
	public static void Scale(GameObject iGameObject, Vector3 iBegin , Vector3 iDestination , float iDuration , LeanTweenType iEasingType)
	{
		Scale(iGameObject, iBegin, iDestination, iDuration, 0, iEasingType, null);
	}
	
	public static void Scale(GameObject iGameObject, Vector3 iBegin , Vector3 iDestination , float iDuration , float iDelay ,LeanTweenType iEasingType , Action completeAction)
	{
		// The start scale is set first so the tween runs from iBegin rather than from the current
		// scale.
		iGameObject.transform.localScale = iBegin;
		ScaleTo(iGameObject, iDestination, iDuration, iDelay, iEasingType, completeAction);
	}

	/// <summary>
	/// Cached text for 0 to 999, so the integer part of a shortened number comes from one array
	/// read instead of a new string.
	/// </summary>
	static string[] value1lookup = new string[1000];
	/// <summary>
	/// Two-digit text "00" to "99" for the fractional digits after the point.
	/// </summary>
	static string[] value2lookup = new string[100];
	/// <summary>
	/// Maps the number of thousand-groups to its suffix: 1 gives "K", 2 gives "M", 3 "B", 4 "T",
	/// then two-letter codes from 5 ("aa") to 108 ("dz").
	/// </summary>
	static Dictionary<int, string> expLookup = new Dictionary<int, string>(108);
	
	static bool lookupInit=false;
	static void LookupInit()
	{
		if(lookupInit == true)
		{
			return;
		}
		
		// The flag is set before the tables are filled, and ShowDoubleInShortString also checks it
		// before calling.
		lookupInit = true;
		
		for (int i = 0; i < value1lookup.Length; i++) {
			value1lookup[i] = i.ToString();
		}
		for (int i = 0; i < value2lookup.Length; i++) {
			// "D2" pads to two digits, so 5 becomes "05" and 1.05K keeps its zero.
			value2lookup[i] = i.ToString ("D2");
		}
		expLookup [1] = "K";
		expLookup [2] = "M";
		expLookup [3] = "B";
		expLookup [4] = "T";
		expLookup [5] = "aa";
		expLookup [6] = "ab";
		expLookup [7] = "ac";
		expLookup [8] = "ad";
		expLookup [9] = "ae";
		expLookup [10] = "af";
		expLookup [11] = "ag";
		expLookup [12] = "ah";
		expLookup [13] = "ai";
		expLookup [14] = "aj";
		expLookup [15] = "ak";
		expLookup [16] = "al";
		expLookup [17] = "am";
		expLookup [18] = "an";
		expLookup [19] = "ao";
		expLookup [20] = "ap";
		expLookup [21] = "aq";
		expLookup [22] = "ar";
		expLookup [23] = "as";
		expLookup [24] = "at";
		expLookup [25] = "au";
		expLookup [26] = "av";
		expLookup [27] = "aw";
		expLookup [28] = "ax";
		expLookup [29] = "ay";
		expLookup [30] = "az";
		expLookup [31] = "ba";
		expLookup [32] = "bb";
		expLookup [33] = "bc";
		expLookup [34] = "bd";
		expLookup [35] = "be";
		expLookup [36] = "bf";
		expLookup [37] = "bg";
		expLookup [38] = "bh";
		expLookup [39] = "bi";
		expLookup [40] = "bj";
		expLookup [41] = "bk";
		expLookup [42] = "bl";
		expLookup [43] = "bm";
		expLookup [44] = "bn";
		expLookup [45] = "bo";
		expLookup [46] = "bp";
		expLookup [47] = "bq";
		expLookup [48] = "br";
		expLookup [49] = "bs";
		expLookup [50] = "bt";
		expLookup [51] = "bu";
		expLookup [52] = "bv";
		expLookup [53] = "bw";
		expLookup [54] = "bx";
		expLookup [55] = "by";
		expLookup [56] = "bz";
		expLookup [57] = "ca";
		expLookup [58] = "cb";
		expLookup [59] = "cc";
		expLookup [60] = "cd";
		expLookup [61] = "ce";
		expLookup [62] = "cf";
		expLookup [63] = "cg";
		expLookup [64] = "ch";
		expLookup [65] = "ci";
		expLookup [66] = "cj";
		expLookup [67] = "ck";
		expLookup [68] = "cl";
		expLookup [69] = "cm";
		expLookup [70] = "cn";
		expLookup [71] = "co";
		expLookup [72] = "cp";
		expLookup [73] = "cq";
		expLookup [74] = "cr";
		expLookup [75] = "cs";
		expLookup [76] = "ct";
		expLookup [77] = "cu";
		expLookup [78] = "cv";
		expLookup [79] = "cw";
		expLookup [80] = "cx";
		expLookup [81] = "cy";
		expLookup [82] = "cz";
		expLookup [83] = "da";
		expLookup [84] = "db";
		expLookup [85] = "dc";
		expLookup [86] = "dd";
		expLookup [87] = "de";
		expLookup [88] = "df";
		expLookup [89] = "dg";
		expLookup [90] = "dh";
		expLookup [91] = "di";
		expLookup [92] = "dj";
		expLookup [93] = "dk";
		expLookup [94] = "dl";
		expLookup [95] = "dm";
		expLookup [96] = "dn";
		expLookup [97] = "do";
		expLookup [98] = "dp";
		expLookup [99] = "dq";
		expLookup [100] = "dr";
		expLookup [101] = "ds";
		expLookup [102] = "dt";
		expLookup [103] = "du";
		expLookup [104] = "dv";
		expLookup [105] = "dw";
		expLookup [106] = "dx";
		expLookup [107] = "dy";
		expLookup [108] = "dz";
		
	}
	
	/// <summary>
	/// Cuts a number to three significant integer digits with a thousand-group suffix. Non-negative
	/// values below 1 return "0"; negatives are formatted as their absolute value with a leading
	/// "-".
	/// </summary>
	public static string ShowDoubleInShortString(double iValue)
	{
		bool isNegativeNumber = false;
		if (iValue < 0) {
			isNegativeNumber = true;
			iValue*=-1;
		}
		else if (iValue < 1) 
		{
			return "0";
		}
		
		// The lookup tables are built lazily on the first call that needs them.
		if(lookupInit == false)
		{
			LookupInit();
		}

		// NaN fails both comparisons above, so it reaches this point and is shown as "???".
		if(double.IsNaN(iValue) == true)
		{
			return "???";
		}
		if(double.IsNegativeInfinity(iValue) == true)
		{
			return "&&&";
		}
		if(double.IsPositiveInfinity(iValue) == true)
		{
			return "***";
		}
		if(iValue == 0)
		{
			return "0";
		}

		// exp is the digit count minus one, div the number of whole thousand-groups, and val the
		// value scaled into 1 to 999.99. For 1234567: exp = 6, div = 2, val = 1.234567.
		int exp = (int)System.Math.Floor (System.Math.Log10 (iValue));
		int div = exp / 3;
		double val = iValue * System.Math.Pow (0.1, div*3);

		string output = string.Empty;
		if (div <= 0) 
		{
			// No suffix: only the integer part is shown, so 999.7 becomes "999".
			output = value1lookup[(int)val];
		} 
		else if(expLookup.ContainsKey(div) == true){
			// Two decimals are cut off, not rounded: 1.234567 gives "1" + "." + "23" + "M" =
			// "1.23M", and 1.999 thousand gives "1.99K".
			output = value1lookup[(int)val] + "." + value2lookup[(int)(val*100)%100] + expLookup[div];
		} 
		else 
		{
			output = value1lookup [(int)(val * 0.01)] + "." + value2lookup [(int)val % 100] + "e" + value1lookup [exp];
		}

		if(isNegativeNumber == true)
		{
			// The sign is added last, so -1500 becomes "-1.50K".
			output="-" + output;
		}

		return output;
	}
	
	
	/// <summary>
	/// Splits one CSV line on commas, then rejoins pieces that sit inside double quotes. For
	/// a,"b,c",d the pieces are a | "b | c" | d, and the result holds a, b,c and d in slots 0 to 2.
	/// </summary>
	public static string[] ParseRow(string input)
	{
		// The row is limited to 250 fields; slots after the last field stay null, so callers must
		// not rely on the array length.
		string[] output = new string[250];
		string[] splits = input.Split(',');
		bool inQuotes = false;
		string currentString=string.Empty;
		int row=0;
		
		for (int i = 0; i < splits.Length; i++) 
		{
			if(inQuotes == false)
			{
				// An empty piece is an empty field, so a,,b gives a, "" and b.
				if(splits[i].Equals(string.Empty))
				{
					currentString=string.Empty;
				}
				else 
				{
					// A piece that is a single quote character opens a quoted field whose text
					// begins with a comma.
					if (splits [i].Substring (0, 1).Equals ("\"")) 
					{
						// A field quoted at both ends within one piece, such as "x", loses its
						// quotes. The length check stops a lone quote from counting as both
						// opening and closing quote.
						if (splits [i].Length > 1 && splits [i].Substring (splits [i].Length - 1, 1) == "\"") 
						{
							currentString=splits[i].Substring(1,splits[i].Length-2);
						}
						else
						{
							inQuotes = true;
							currentString=splits[i].Substring(1);
						}
					}
					else 
					{
						currentString=splits[i];
					}
				}
			}
			else
			{
				// Inside quotes, an empty piece stands for a comma of the text, as in ",,".
				if(splits[i].Equals(string.Empty))
				{
					currentString += ",";
				}
				else 
				{
					// A piece ending in a quote closes the field; the comma lost by Split is put
					// back before it.
					if (splits [i].Substring (splits [i].Length - 1, 1) == "\"") 
					{
						inQuotes = false;
						currentString += "," + splits [i].Substring (0, splits [i].Length - 1);
					} 
					else 
					{
						currentString += "," + splits [i];
					}
				}
			}
			// Only finished fields are stored. A row that ends while still inside quotes loses
			// that last partial field.
			if(inQuotes==false)
			{
				output[row]=currentString;
				row++;
			}
		}
		
		return output;
	}
	
	public static object GetEnum(System.Type enumType, string value1)
	{
		// With a string value, IsDefined checks enum names and is case-sensitive, so "Red" matches
		// but "red" or "1" returns null.
		if (Enum.IsDefined(enumType, value1) == true)
		{
			// The result is the boxed enum value, so callers must cast it.
			return Enum.Parse(enumType, value1);
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Safely converts a System.Object to a generic type T, where T must be a value type or reference type. 
	/// This functions corresponds to Convert.ChangeType(obj, typeof(T)). It is NOT
	/// a type-cast function; "hello" (a string) cannot be converted to an int.
	/// </summary>
	/// <typeparam name="T">Target conversion type</typeparam>
	/// <param name="obj">Item to convert</param>
	/// <param name="converted">Converted item if successfull, else default(T)</param>
	/// <returns>True on success, else false</returns>
	public static bool TryConvert<T>(object obj, out T converted) 
	{
		// A value that already has type T is returned as it is. Otherwise enums are parsed by name
		// or number from ToString(), and all other types go through Convert.ChangeType. A null obj
		// that cannot be a T fails and returns false.
		if (obj is T) 
		{
			converted = (T)obj;
			return true;
		}
		
		// The out value must be set before the try; on any failure the caller receives default(T).
		converted = default(T);
		
		try
		{
			if(typeof(T).IsEnum == true)
			{
				converted = (T)Enum.Parse(typeof(T), obj.ToString());
			}
			else
			{
				converted = (T)Convert.ChangeType(obj, typeof(T));
			}
			
			return true;
		} 
		catch (Exception e) 
		{
			// The failure is logged only in test mode; the caller learns of it from the false
			// return.
			LogErrorInTestMode("ChangeType failed: " + e.ToString() + ": convert " +  obj + " to " + typeof(T).ToString());
			return false;
		}
	}
	
	/// <summary>
	/// Converts both keys and values of a MiniJSON object through TryConvert, e.g. string keys "1"
	/// and "2" to int.
	/// </summary>
	public static Dictionary<TKey, TValue> ConvertJSONDict<TKey, TValue>(Dictionary<string, object> jsonDict) 
	{
		Dictionary<TKey, TValue> convertedDict = new Dictionary<TKey, TValue>();
		foreach(KeyValuePair<string, object> keyToValue in jsonDict)
		{
			TKey convertedKey;
			TValue convertedValue;
			// The && skips the value conversion when the key fails. Entries that fail are logged
			// and left out, so the result can be smaller than the input.
			if(TryConvert(keyToValue.Key, out convertedKey) && TryConvert(keyToValue.Value, out convertedValue)) {
				// Add throws if two keys convert to the same value, for example "1" and "01" both
				// becoming int 1.
				convertedDict.Add(convertedKey, convertedValue);
			} else {
				Debug.LogError("ConvertJSONDict failed at entry: [" + keyToValue.Key + ": " + keyToValue.Value + "]");
			}
		}
		return convertedDict;
	}


	/// <summary>
	/// A null dictionary logs an error and then a missing-key warning, and the default false is
	/// returned.
	/// </summary>
	public static bool GetBoolFromDict(string iKey, Dictionary<string, object> iDictionary)
	{
		if(iDictionary==null)
		{
			Debug.LogError ("Dictionary data is null for "+iKey);
		}
		bool value=false;
		if(iDictionary!=null && iDictionary.ContainsKey(iKey) == true)
		{
			// Appending string.Empty turns a null value into "" instead of throwing;
			// Boolean.TryParse accepts "True" or "false" in any case, and anything else leaves
			// false.
			Boolean.TryParse(iDictionary[iKey] + string.Empty, out value);
		}
		else
		{
			Debug.LogWarning("Key does not exist in Dictionary data:" + iKey);
		}
		return value;
	}
	public static int GetIntFromDict(string iKey, Dictionary<string, object> iDictionary)
	{
		if(iDictionary==null)
		{
			Debug.LogError ("Dictionary data is null for "+iKey);
		}
		int value=0;
		if(iDictionary!=null && iDictionary.ContainsKey(iKey) == true)
		{
			// A stored 5.5 becomes the text "5.5", which int.TryParse rejects, so the result is 0,
			// not 5.
			int.TryParse(iDictionary[iKey] + string.Empty, out value);
		}
		else
		{
			Debug.LogWarning("Key does not exist in Dictionary data:" + iKey);
		}
		return value;
	}

	/// <summary>
	/// Every key is kept: unparseable values become 0 rather than being skipped. A null dictionary
	/// throws.
	/// </summary>
	public static Dictionary<string,int> ConvertToIntDictionary(Dictionary<string,object> iDictionary)
	{
		Dictionary<string,int> convertedDictionary=new Dictionary<string, int>();
		foreach(string key in iDictionary.Keys)
		{
			int value=0;
			Int32.TryParse(iDictionary[key] +string.Empty,out value);
			convertedDictionary[key]=value;
		}
		return convertedDictionary;
	}
	/// <summary>
	/// Same pattern as ConvertToIntDictionary, with false for values that do not parse.
	/// </summary>
	public static Dictionary<string,bool> ConvertToBoolDictionary(Dictionary<string,object> iDictionary)
	{
		Dictionary<string,bool> convertedDictionary=new Dictionary<string, bool>();
		foreach(string key in iDictionary.Keys)
		{
			bool value=false;
			Boolean.TryParse(iDictionary[key] +string.Empty,out value);
			convertedDictionary[key]=value;
		}
		return convertedDictionary;
	}
	/// <summary>
	/// Same pattern, with DateTime.MinValue for values that do not parse; parsing follows the
	/// current culture.
	/// </summary>
	public static Dictionary<string,DateTime> ConvertToTimeDictionary(Dictionary<string,object> iDictionary)
	{
		Dictionary<string,DateTime> convertedDictionary=new Dictionary<string, DateTime>();
		foreach(string key in iDictionary.Keys)
		{
			DateTime value=DateTime.MinValue;
			DateTime.TryParse(iDictionary[key] +string.Empty,out value);
			convertedDictionary[key]=value;
		}
		return convertedDictionary;
	}


	/// <summary>
	/// The output always has the same length as the input; items that do not parse become 0.
	/// </summary>
	public static List<double> ConvertToDoubleList(List<object> iList)
	{
		List<double> convertedList=new List<double>();
		for(int i=0;i<iList.Count;i++)
		{
			double value=0;
			Double.TryParse(iList[i]+string.Empty,out value);
			convertedList.Add(value);
		}
		return convertedList;
	}
	public static List<int> ConvertToIntList(List<object> iList)
	{
		List<int> convertedList=new List<int>();
		for(int i=0;i<iList.Count;i++)
		{
			int value=0;
			Int32.TryParse(iList[i]+string.Empty,out value);
			convertedList.Add(value);
		}
		return convertedList;
	}
	public static List<bool> ConvertToBoolList(List<object> iList)
	{		
		List<bool> convertedList=new List<bool>();
		for(int i=0;i<iList.Count;i++)
		{
			bool value=false;
			Boolean.TryParse(iList[i]+string.Empty,out value);
			convertedList.Add(value);
		}
		return convertedList;
	}

	/// <summary>
	/// An empty string still splits into one piece, giving [0]; "1,,3" gives [1, 0, 3].
	/// </summary>
	public static List<double> ParseStringToListDouble(string listString)
	{
		List<double> convertedList = new List<double>();
		string[] array=listString.Split (',');
		for(int i=0;i<array.Length;i++)
		{
			double value=0;
			Double.TryParse(array[i],out value);
			convertedList.Add(value);
		}
		return convertedList;
	}
	public static List<ObscuredDouble> ParseStringToListObscuredDouble(string listString)
	{
		List<ObscuredDouble> convertedList = new List<ObscuredDouble>();
		string[] array=listString.Split (',');
		for(int i=0;i<array.Length;i++)
		{
			double value=0;
			Double.TryParse(array[i],out value);
			// The parsed double is stored through ObscuredDouble's implicit conversion from
			// double.
			convertedList.Add(value);
		}
		return convertedList;
	}
	public static List<ObscuredInt> ParseStringToListObscuredInt(string listString)
	{
		List<ObscuredInt> convertedList = new List<ObscuredInt>();
		string[] array=listString.Split (',');
		for(int i=0;i<array.Length;i++)
		{
			int value=0;
			Int32.TryParse(array[i],out value);
			// As in the int version, but each value is stored as ObscuredInt.
			convertedList.Add(value);
		}
		return convertedList;
	}
	public static List<int> ParseStringToListInt(string listString)
	{
		List<int> convertedList = new List<int>();
		string[] array=listString.Split (',');
		for(int i=0;i<array.Length;i++)
		{
			int value=0;
			Int32.TryParse(array[i],out value);
			convertedList.Add(value);
		}
		return convertedList;
	}
	
	public static float GetFloatFromDict(string iKey, Dictionary<string, object> iDictionary)
	{
		if(iDictionary==null)
		{
			Debug.LogError ("Dictionary data is null for "+iKey);
		}
		float value=0;
		if(iDictionary!=null && iDictionary.ContainsKey(iKey) == true)
		{		
			// float.TryParse uses the current culture, so the decimal separator must match it.
			float.TryParse(iDictionary[iKey] + string.Empty, out value);
		}
		else
		{
			Debug.LogWarning("Key does not exist in Dictionary data:" + iKey);
		}
		return value;
	}
	public static DateTime GetDateTimeFromDict(string iKey, Dictionary<string, object> iDictionary)
	{
		if(iDictionary==null)
		{
			Debug.LogError ("Dictionary data is null for "+iKey);
		}
		DateTime value=DateTime.MinValue;
		if(iDictionary!=null && iDictionary.ContainsKey(iKey) == true)
		{
			// Unparseable text or a missing key both give DateTime.MinValue, which callers can
			// test for.
			DateTime.TryParse(iDictionary[iKey] + string.Empty, out value);
		}
		else
		{
			Debug.LogWarning("Key does not exist in Dictionary data:" + iKey);
		}
		return value;
	}
	
	public static string GetStringFromDict(string iKey, Dictionary<string, object> iDictionary, bool iShowWarning)
	{
		if(iDictionary==null)
		{
			Debug.LogError ("Dictionary data is null for "+iKey);
		}
		string value=string.Empty;
		if(iDictionary!=null && iDictionary.ContainsKey(iKey) == true)
		{
			// Any stored object is turned into its text; a null value gives "".
			value= iDictionary[iKey] + string.Empty;
		}
		else if(iShowWarning == true)
		{
			Debug.LogWarning("Key does not exist in Dictionary data:" + iKey);
		}
		return value;
	}
	
	public static string GetStringFromDict(string iKey, Dictionary<string, object> iDictionary)
	{
		return GetStringFromDict (iKey, iDictionary, true);
	}
	
	/// <summary>
	/// Under an hour the result is minutes and seconds with an "s" suffix; from an hour on it is
	/// hours and minutes with "m". 125 seconds gives "02:05s", 3725 gives "01:02m".
	/// </summary>
	public static string ShowTimeIn_HHMM_AND_MMSS(float iTime) 
	{
		TimeSpan ts = TimeSpan.FromSeconds(iTime);
		
		string output;
		if (ts.TotalHours < 1)  {
			output = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds) + "s";
		} else {
			// TotalHours counts days too, so 30 hours shows as "30:00m".
			output = string.Format("{0:00}:{1:00}", (int)ts.TotalHours, ts.Minutes) + "m";
		}
		return output;
	}
	
	public static string ShowTimeIn_HHh_MMm(float iTime) 
	{
		TimeSpan ts = TimeSpan.FromSeconds(iTime);
		
		string output;
		// Whole hours include the days, so 90000 seconds (25 hours) shows as "25h".
		if (ts.TotalHours < 1)  {
			// Seconds are dropped, so 59 seconds shows as "0m".
			output = string.Format("{0}m", ts.Minutes);
		} else {
			output = string.Format("{0}h", ((int)ts.TotalHours));
			// Whole hours omit the minutes, so 3600 gives "1h" and 3900 gives "1h5m".
			if(ts.Minutes > 0)
				output += string.Format("{0}m", ts.Minutes);
		}
		return output;
	}

	public static string ShowTimeSpan(TimeSpan iTimeSpan)
	{
		// 93784 seconds (1 day, 2 hours, 3 minutes, 4 seconds) gives "1d 02:03:04"; under a day
		// there is no day prefix.
		if (iTimeSpan.Days > 0) {
			return string.Format ("{0}d {1:00}:{2:00}:{3:00}", iTimeSpan.Days, iTimeSpan.Hours, iTimeSpan.Minutes, iTimeSpan.Seconds);
		} else {
			return string.Format ("{0:00}:{1:00}:{2:00}", iTimeSpan.Hours, iTimeSpan.Minutes, iTimeSpan.Seconds);
		}
	}

	public static string ShowTimeSpanHoursMinutesSeconds(TimeSpan iTimeSpan)
	{
		// Days are folded into the hours, so 26 hours shows as "26:00:00".
		return string.Format ("{0:00}:{1:00}:{2:00}", (int)iTimeSpan.TotalHours, iTimeSpan.Minutes, iTimeSpan.Seconds);
	}
    public static string ShowTimeSpanHoursMinutesSecondsNoLeadingZero(TimeSpan iTimeSpan)
    {
        // "{0:0}" drops the padding, so 5 hours shows as "5:03:09" instead of "05:03:09".
        return string.Format("{0:0}:{1:00}:{2:00}", (int)iTimeSpan.TotalHours, iTimeSpan.Minutes, iTimeSpan.Seconds);
    }

	public static string ShowTimeSpanHoursMinutes(TimeSpan iTimeSpan)
	{
		// Hours include days, as in ShowTimeSpanHoursMinutesSeconds, but seconds are dropped.
		return string.Format ("{0:00}:{1:00}", (int)iTimeSpan.TotalHours, iTimeSpan.Minutes);
	}
	
	public static string ShowTimeSpanHoursMinutesAMPM(TimeSpan iTimeSpan)
	{
		bool isPM=false;
		// Only the hour-of-day part is used; days in the span are ignored.
		int hour = iTimeSpan.Hours;
		if(hour >= 12)
		{
			isPM=true;
		}
		// 12 stays 12 and is marked pm, 13 becomes 01 pm, and hour 0 shows as "00:xxam".
		if(hour >= 13)
		{
			hour-=12;
		}
		string returnStr=string.Format ("{0:00}:{1:00}", hour, iTimeSpan.Minutes);
		if(isPM==true)
		 	returnStr += "pm";
		else
			returnStr += "am";
			
			return returnStr;
	}
	
	public static string GetDateString(DateTime date)
	{
		if(LocalizationModel.currentLanguage==Language.English)
		{
			// Month names come from the current culture, e.g. "March 05, 2020" style output.
			return date.ToString("MMMM dd, yyyy");
		}
		// Every other language uses the current culture's short date pattern.
		return date.ToShortDateString();
	}

	public static string ReplaceStringInString(string iOriginalString, string iBracketString, string iReplaceBy)
	{
		// A null argument returns the input unchanged.
		if (iOriginalString != null && iBracketString != null && iReplaceBy != null) {
			string returnString=string.Empty;
			// Only the first occurrence is replaced: "Hi {0}, {0}" with "{0}" and "7" gives "Hi 7,
			// {0}". An empty iBracketString matches at index 0, so iReplaceBy is put in front.
			int startIndex=iOriginalString.IndexOf(iBracketString);
			int endIndex=startIndex + iBracketString.Length;
			if (startIndex < 0)
				return iOriginalString;
			string str1=iOriginalString.Substring(0, startIndex);
			string str2=iOriginalString.Substring(endIndex);
			returnString=str1 + iReplaceBy + str2;
			return returnString;
		}
		return iOriginalString;
	}

	/// <summary>
	/// Scans active Image and Text components under iParent, including iParent itself, for raycast
	/// targets on objects with none of the allowed components. Every such object is logged, and the
	/// result is true if any was found.
	/// </summary>
	public static bool CheckForRaycastOption(GameObject iParent){
		bool raycastExists = false;
		Image[] images = iParent.GetComponentsInChildren<Image>();
		for (int i = 0; i < images.Length; i++) 
		{
			if (images [i].raycastTarget == true) 
			{
				if (!CheckIfGOCanHaveRayCast (images [i].gameObject)) 
				{
					raycastExists = true;
					string derive = string.Empty;
					if (images [i].transform.parent != null) {
						derive = images[i].transform.parent.gameObject.name +".";
					}
					string info =  derive + images [i].gameObject.name + " has raycast";
					Debug.LogError (info);
					// Image hits also raise an in-game notification; Text hits below are only
					// logged.
					Singleton<NotificationModel>.instance.ShowNotification (info, 5f);
				}
			}
		}
		Text[] texts = iParent.GetComponentsInChildren<Text>();
		for (int i = 0; i < texts.Length; i++) 
		{
			if (texts [i].raycastTarget == true) 
			{
				if (!CheckIfGOCanHaveRayCast (texts [i].gameObject)) 
				{
					raycastExists = true;
					string derive = string.Empty;
					if (texts [i].transform.parent != null) {
						derive = texts [i].transform.parent.gameObject.name +".";
					}
					string info = derive + texts [i].gameObject.name + " has raycast";
					Debug.LogError (info);
				}
			}
		}
		return raycastExists;
	}

	/// <summary>
	/// Returns true when the object may keep a raycast target: it has OmitRaycastCheck or any of
	/// Button, LayoutElement, ScrollRect, Toggle or PanelScript.
	/// </summary>
	static bool CheckIfGOCanHaveRayCast(GameObject iGO){
		OmitRaycastCheck omitCheck = iGO.GetComponent<OmitRaycastCheck> ();
		// The Unity object converts to false when the component is missing.
		if (omitCheck) 
			return true;
		
		Button button = iGO.GetComponent<Button> ();
		LayoutElement layout = iGO.GetComponent<LayoutElement> ();
		ScrollRect scroll = iGO.GetComponent<ScrollRect> ();
		Toggle toggle = iGO.GetComponent<Toggle> ();
		PanelScript panel = iGO.GetComponent<PanelScript>();
		if (button == null && layout == null && panel == null && scroll == null && toggle == null)
			return false;
		return true;
	}

	/// <summary>
	/// Returns the format string itself when the placeholders do not fit the arguments:
	/// TryFormat("{1}", out r, "a") gives false and r = "{1}". Only FormatException is caught, so
	/// other exceptions still reach the caller.
	/// </summary>
	public static bool TryFormat(string format, out string result, params object[] args){
		try {
			result = string.Format(format, args);
			return true;
		} catch (FormatException) {
			result = format;
			return false;
		}
	}

	public static void LogErrorInTestMode(string log){
		// Errors pass through only when GameModel.isTestMode is set.
		if (GameModel.isTestMode) {
			Debug.LogError(log);
		}
	}
	public static void LogInTestMode(string log){
		if (GameModel.isTestMode) {
			Debug.Log(log);
		}
	}

	/// <summary>
	/// Turns a JSON array string into a typed list. A null or empty string gives an empty list.
	/// </summary>
	public static List<T> ParseJsonToList<T>(string JSONString)
	{
		List<T> resultList = new List<T> ();
		if(JSONString != null && JSONString.Length > 0)
		{
			// The text must be a JSON array; anything else makes the cast return null and the loop
			// below throw.
			List<object> tempList =  Json.Deserialize(JSONString) as List<object>;
			for(int i=0;i<tempList.Count;i++)
			{
				T temp;
				// Elements that fail to convert are added as default(T), so the list keeps the
				// array length: "[1,\"x\",3]" with int gives [1, 0, 3].
				TryConvert<T>(tempList[i],out temp);
				resultList.Add(temp);
			}
		}
		return resultList;
	}


}
