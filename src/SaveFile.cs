/*
 * Gathers the state of every class in the interface type's assembly that implements ISavableGlobal
 * or ISavableLocal into one compressed JSON string, and hands that state back to each class on
 * load. SetupSavables uses reflection to cache each class's static instance and its save and load
 * methods. It runs only inside LoadSaveString, so Save needs an earlier Load on the same object.
 * When FullSerializer writes or reads a SaveFile, SaveFileProcessor stores an obscured SHA-256
 * hash of saveString in playerData and checks it afterwards. On a mismatch or decryption failure,
 * the save is cleared and saveCount becomes -1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using System.Reflection;
using FullSerializer;

/// <summary>
/// Wrapper class for save file
/// </summary>
[FullSerializer.fsObject(Processor = typeof(SaveFileProcessor))]
[Serializable]
public class SaveFile
{
	public int saveCount;
    public string saveString = string.Empty;
	public string playerData = string.Empty;
    static readonly fsSerializer serializer = new fsSerializer();
	
	#region ISavable 

    /// <summary>
    /// Keyed by each savable class; holds the value of that class's public static instance
    /// property, read once per setup.
    /// </summary>
    Dictionary<Type, object> instances;
    Dictionary<Type, MethodInfo> getSaveDictMethods;
    Dictionary<Type, MethodInfo> loadSaveDictMethods;

	    void SetupSavables(Type iSavableType)
    {
        instances = new Dictionary<Type, object>();
        getSaveDictMethods = new Dictionary<Type, MethodInfo>();
        loadSaveDictMethods = new Dictionary<Type, MethodInfo>();
		
		// find all classes derived from ISavable
		Assembly callingAssembly = iSavableType.Assembly;
        // IsClass drops the interface itself; every matching class needs a public static instance
        // property, or GetProperty returns null and the call below throws.
        IEnumerable<Type> saveTypes =
            from t in callingAssembly.GetTypes()
            where iSavableType.IsAssignableFrom(t) && t.IsClass
            select t;
	
		// for each of these classes,
	    foreach (Type saveType in saveTypes)
        {
			 // cache the singleton instance
            instances.Add(saveType, saveType.GetProperty("instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null, null));
		  
			if (iSavableType == typeof(ISavableGlobal))
        	{
				// cache the reflected method for saving the instance
				getSaveDictMethods.Add(saveType, saveType.GetMethod("GetSaveDictGlobal"));
				// cache the reflected method for loading the instance
            	loadSaveDictMethods.Add(saveType, saveType.GetMethod("LoadSaveDictGlobal"));
			}
			else if( iSavableType == typeof(ISavableLocal))
			{
				// cache the reflected method for saving the instance
				getSaveDictMethods.Add(saveType, saveType.GetMethod("GetSaveDictLocal"));
            	// cache the reflected method for loading the instance
            	loadSaveDictMethods.Add(saveType, saveType.GetMethod("LoadSaveDictLocal"));
	 		}			
        }		
    }

    string GetSaveString()
    {
        SaveDict dict = new SaveDict();
        foreach (Type type in instances.Keys)
        {
            SaveDict instanceSaveDict = (SaveDict)getSaveDictMethods[type].Invoke(instances[type], null);
            // Entries are keyed by the class's short name, which LoadSaveString uses to find them
            // again; two savable classes sharing a name would make Add throw.
            dict.Add(type.Name, instanceSaveDict);
        }
        fsData data;
        serializer.TrySerialize(dict, out data);
        return fsJsonPrinter.CompressedJson(data);
    }

    public void LoadSaveString(Type iType)
    {

        SetupSavables(iType);
        SaveDict dict = new SaveDict();
        // With an empty saveString the dict stays new, so every lookup below falls back to
        // GetValueOrEmpty's empty result.
        if (saveString != null && saveString.Length > 0)
        {
            fsData data = fsJsonParser.Parse(saveString);
            // AssertSuccessWithoutWarnings throws on failure or warnings; Load catches that and
            // returns false.
            serializer.TryDeserialize<SaveDict>(data, ref dict).AssertSuccessWithoutWarnings();
			// this dict is not validated and has data, mark is as not null
			dict.isEmpty = false;
        }
	
		// set the state of the instances
        foreach (Type type in instances.Keys)
        {
            SaveDict instanceSaveDict = dict.GetValueOrEmpty<SaveDict>(type.Name);
            loadSaveDictMethods[type].Invoke(instances[type], new object[] { instanceSaveDict });
        }

    }	

    #endregion
	

    public void Save()
    {
		saveString = GetSaveString();
        // Counts successful saves; InvalidateSave sets it to -1 to mark a rejected file.
        saveCount += 1;
    }

    public bool Load(Type iSavableType)
    {
        bool success = true;
        try
        {
			LoadSaveString(iSavableType);
        }
        catch(Exception e)
        {
			  Debug.LogError("LoadSaveString failed!");
            Debug.LogError(e.ToString() + ": " + e.Message);
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Calculate hash and encrypt, called just before save is written
    /// </summary>
    internal void PrepareForSave()
    {
        // playerData ends up holding the obscured hash of saveString, which PrepareForLoad
        // reverses and recomputes.
        playerData = CryptoController.HashSHA256(saveString);
        playerData = CodeStage.AntiCheat.ObscuredTypes.ObscuredString.EncryptDecrypt(playerData);
    }

    /// <summary>
    /// Check hash valid into save data
    /// </summary>
    internal void PrepareForLoad()
    {
        try
        {
            // Applying EncryptDecrypt again undoes the step in PrepareForSave, leaving the plain
            // hash to compare.
            playerData = CodeStage.AntiCheat.ObscuredTypes.ObscuredString.EncryptDecrypt(playerData);
            if (!playerData.Equals(CryptoController.HashSHA256(saveString)))
            {
                Debug.LogError("Save file hash check failed!!");
                InvalidateSave();
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Decryption fail! Save file tempered!");
            TeltaRel.LogErrorInTestMode(e.ToString() + ": " + e.Message);
            InvalidateSave();
        }
    }

    void InvalidateSave()
    {
        // After this, LoadSaveString sees an empty string and gives each savable an empty entry.
        saveCount = -1;
        saveString = string.Empty;
    }

    /// <summary>
    /// Runs the same preparation as SaveFileProcessor when a serializer invokes these callbacks.
    /// </summary>
    [OnSerializing]
    internal void OnSerializing(StreamingContext context)
    {
        PrepareForSave();
    }

    [OnDeserialized]
    internal void OnDeserialized(StreamingContext context)
    {
        PrepareForLoad();
    }
}

/// <summary>
/// Bound to SaveFile through the fsObject attribute, so FullSerializer hashes before writing and
/// verifies after reading.
/// </summary>
public class SaveFileProcessor : fsObjectProcessor
{
    public override bool CanProcess(Type type)
    {
        return type == typeof(SaveFile);
    }

    public override void OnBeforeSerialize(Type storageType, object instance)
    {
        SaveFile saveFile = (SaveFile)instance;
        saveFile.PrepareForSave();
    }

    public override void OnAfterDeserialize(Type storageType, object instance)
    {
        SaveFile saveFile = (SaveFile)instance;
        saveFile.PrepareForLoad();
    }

}
