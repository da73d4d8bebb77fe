using UnityEngine;
using System.IO;
using FullSerializer;

public class SaveModel : Singleton<SaveModel>
{
	/// <summary>
	/// In seconds. Writes closer together than this are pushed back, not dropped.
	/// </summary>
	static readonly  float MIN_SAVE_INTERVAL = 3.0f;

	SaveFile localSaveData;
	SaveFile globalSaveData;

	WorldID currentSaveWorld; // the current world we are working with
	public float saveTimer;

	/// <summary>
	/// saveTimer counts down to zero here and is set back to MIN_SAVE_INTERVAL after every file
	/// write.
	/// </summary>
	void Update()
	{
		if(saveTimer > 0 )
			saveTimer -= Time.deltaTime;
	}


	#region Public Saving
	
	public void Save(bool forceSave=false)
    {
        //don't save progress if a critical error was found
        if (Singleton<GameController>.instance.criticalExceptionFound) return; 
        //don't save too often, but save after delay
        if (!forceSave && saveTimer>0)
        {
            // Repeated calls within the interval collapse into one deferred save, which runs
            // MIN_SAVE_INTERVAL seconds after the last call. Invoke calls only a method without
            // parameters, so the deferred save goes through SaveSoon, which saves then.
            CancelInvoke("SaveSoon"); // reset the timer
            Invoke("SaveSoon",MIN_SAVE_INTERVAL); // save after the minimum save delay
        }
        else
        {

            SaveMethod();
        }
    }

    void SaveSoon()
    {
        Save(true);
    }

    public void SaveGlobal()
    {
        globalSaveData.Save();
        WriteSaveFile(globalSaveData, GetGlobalSaveFileName());
    }
	
	void SaveMethod()
	{

		// save global data
	  	globalSaveData.Save();
		WriteSaveFile(globalSaveData,GetGlobalSaveFileName());

		// save local data
		localSaveData.Save();
		// The local file is picked by GameModel's current world, not currentSaveWorld, so that
		// world must match the one passed to LoadLocal.
		WriteSaveFile(localSaveData, GetLocalSaveFileName(Singleton<GameModel>.instance.currentWorld));

	}	

	/// <summary>
	/// Returns true only when no file exists. A corrupt file comes back as an empty SaveFile and
	/// still returns false.
	/// </summary>
	public bool LoadGlobal()
	{
		bool fresh = false;

        // -- get global save data --
		SaveFile saveFile = ReadSaveFile(GetGlobalSaveFileName());
		if (saveFile == null)
		{
            // this is a fresh install (no save file found)
			
			// create a new save file
			saveFile = new SaveFile();

			fresh = true;				
		}

		// load the global save data
		globalSaveData = saveFile;
         // A failed load is only logged, and globalSaveData stays assigned either way.
         globalSaveData.Load(typeof(ISavableGlobal));// this sets the state for the managers with ISavable script

        return fresh;
	}

   
	
	public bool LoadLocal(WorldID iWorldID)
	{
		bool fresh = false;
		
        // -- get local save data --
        SaveFile saveFile = ReadSaveFile(GetLocalSaveFileName(iWorldID));
		if (saveFile == null)
		{
            // this is a fresh install (no save file found)
			
			// create a new save file
			saveFile = new SaveFile();

			fresh = true;				
		}

		// load the local save data
		localSaveData = saveFile;
         localSaveData.Load(typeof(ISavableLocal)); // this sets the state for the managers with ISavable script

		return fresh;
	}

	/// <summary>
	/// The file is overwritten with an empty save rather than deleted, so ReadSaveFile later finds
	/// a file and LoadLocal reports it as not fresh.
	/// </summary>
	public static void RemoveLocalSaveFile(WorldID iWorldID)
	{
		WriteSaveFile(new SaveFile(),GetLocalSaveFileName(iWorldID));
	}
	
	public static void RemoveAllSaveFiles()
	{
		WriteSaveFile(new SaveFile(), GetLocalSaveFileName(WorldID.World1));
		WriteSaveFile(new SaveFile(), GetLocalSaveFileName(WorldID.World2));
		WriteSaveFile(new SaveFile(), GetLocalSaveFileName(WorldID.World3));
		WriteSaveFile(new SaveFile(), GetGlobalSaveFileName());
	}

    /// <summary>
    /// Both the hash and the encryption are applied during TrySerialize through SaveFileProcessor.
    /// If serialization fails, nothing is written but the save timer is still reset.
    /// </summary>
    static void WriteSaveFile(SaveFile saveFile, string fileName)
    {

        string filePath = GetDocumentPath() + fileName;

        // serialize the class.
        fsSerializer _serializer = new fsSerializer();
        fsData serializedClass;
        fsResult r = _serializer.TrySerialize(saveFile, out serializedClass);
        if (r.Succeeded && !r.HasWarnings)
        {
            string json = fsJsonPrinter.CompressedJson(serializedClass); // the json string result
            if (GameModel.isTestMode)
            {
				Debug.Log("Saving "+fileName+":" + json);
            }

            //save the encrypted json
            byte[] encrypted = Singleton<CryptoController>.instance.EncryptToBytes (json);
            File.WriteAllBytes(filePath, encrypted);
			
        }
        else
        {
            // Error message
            Debug.LogError("FullSerializer: Serialization failed: ");
			Debug.LogError(r.FormattedMessages);
        }

		Singleton<SaveModel>.instance.saveTimer = MIN_SAVE_INTERVAL;
    }


    

    /// <summary>
    /// Returns null only when the file is missing. A file that fails to deserialize gives an empty
    /// SaveFile. A decrypt or parse exception is not caught here.
    /// </summary>
    static SaveFile ReadSaveFile(string fileName)
    {
		SaveFile result = null;

        string filePath = GetDocumentPath() + fileName;
        if ( File.Exists(filePath) )
        {

            // decrypt
			byte[] encrypted = File.ReadAllBytes (filePath);
            string saveFileString = Singleton<CryptoController>.instance.DecryptFromBytes (encrypted);

            // deserialize
            fsSerializer serializer = new fsSerializer();
            fsData data = fsJsonParser.Parse(saveFileString);
            fsResult r = serializer.TryDeserialize(data, ref result);
            if (r.Failed || r.HasWarnings)
            {
                // Error message
                Debug.LogError("FullSerializerSaveService: Deserialization failed: ");
                Debug.LogError(r.FormattedMessages);
                result = new SaveFile();
            }
        }

        return result;
    }

    #endregion

    //*****************************************************************************
    //Customer Service specific - for downloading saved message
    //----------------------------------
    public void LoadSecondarySaveFile()
    {
        // The decoded message is kept only in a local variable and is not used after this method
        // returns.
        string filePath = GetDocumentPath() + "cust.dat";
        SaveDict message = new SaveDict();
        if (File.Exists(filePath))
        {
            // decrypt
            byte[] encrypted = File.ReadAllBytes(filePath);
            string saveFileString = Singleton<CryptoController>.instance.DecryptFromBytes(encrypted);

            // deserialize
            fsSerializer serializer = new fsSerializer();
            fsData data = fsJsonParser.Parse(saveFileString);
            fsResult r = serializer.TryDeserialize(data, ref message);
            if (r.Failed || r.HasWarnings)
            {
                // Error message
                Debug.LogError("FullSerializerSaveService: Deserialization failed: ");
                Debug.LogError(r.FormattedMessages);
                message = new SaveDict();
            }
        }
    }

    public void UploadSaveToServer(string description,string messageToPlayer)
    {
        // Reads the files from disk, so changes made since the last write are not included in the
        // upload.
        SaveFile globalFile = ReadSaveFile(GetGlobalSaveFileName());
        SaveFile w1SaveFile = ReadSaveFile(GetLocalSaveFileName(WorldID.World1));
        SaveFile w2SaveFile = ReadSaveFile(GetLocalSaveFileName(WorldID.World2));
        SaveFile w3SaveFile = ReadSaveFile(GetLocalSaveFileName(WorldID.World3));

        ServerAPI.UploadSave(description,
                             globalFile != null ? globalFile.saveString : string.Empty,
                             w1SaveFile != null ? w1SaveFile.saveString : string.Empty,
                             w2SaveFile != null ? w2SaveFile.saveString : string.Empty,
							 w3SaveFile != null ? w3SaveFile.saveString : string.Empty,
							 RequestFinishedHandler,messageToPlayer);
    }

	/// <summary>
	/// The support code returned in Sender is shown to the player. A failed request shows nothing.
	/// </summary>
	void RequestFinishedHandler(ServerResponse result)
	{
		if(result.IsSuccess)
		{
			// get the user code returned just now
			if(result.Sender != null && ((string)result.Sender).Length > 0)
			{
				Singleton<PanelModel>.instance.CreateAlertPanel((string)result.Sender,"SUPPORT_SUBMITTED_TITLE");
			}
		}
	}
    //*****************************************************************************


    #region testSave

    public bool LoadGlobalTest()
    {
		// returns true if loaded an empty save file
		bool fresh = true;

        // -- get global save data --
		SaveFile saveFile = new SaveFile();

		string filePath = GetDocumentPath() + "globaltest.txt";
        if (File.Exists(filePath))
        {
            // load 
            string scene = File.ReadAllText(filePath);
			saveFile.saveString = scene;
			// An existing but empty test file still counts as fresh.
			fresh = string.IsNullOrEmpty(scene);
			
        }

		// load the global save data
		globalSaveData = saveFile;	
         globalSaveData.Load(typeof(ISavableGlobal)); // this sets the state for the managers with ISavable script	
		 
		return fresh;
    }

	public bool LoadLocalTest(WorldID iWorldID)
	{
		// returns true if loaded an empty save file
		bool fresh = true;

        // -- get local save data --
		SaveFile saveFile = new SaveFile();

		// Uses plain-text JSON with no hash and no encryption, unlike the .adat files.
		string filePath = GetDocumentPath() + iWorldID.ToString() + "test.txt";
        if ( File.Exists(filePath) )
        {
            // load 
			string scene = File.ReadAllText(filePath);
            saveFile.saveString = scene;
			fresh = string.IsNullOrEmpty(scene);
        }

		// load the local save data
		localSaveData = saveFile;
         localSaveData.Load(typeof(ISavableLocal)); // this sets the state for the managers with ISavable script

		return fresh;
	}

    #endregion
 

	#region FILE METHODS

	 static string GetGlobalSaveFileName()
	  {
			string file = "global" + ".adat";
	  		return file;
	  }

	  /// <summary>
	  /// testSave is ignored; test files are named in LoadLocalTest instead.
	  /// </summary>
	  static string GetLocalSaveFileName(WorldID _worldID, bool testSave = false)
	  {
			string file = _worldID.ToString() + ".adat";
		  	return file;
	  }
		
	   public static string GetDocumentPath()
       {
			string docFolder = Application.persistentDataPath;
			if (Application.platform == RuntimePlatform.Android)
			{			
			    //doc folder can be accessed using adb to push and pull save files to and from android
				string progressFolder = Application.persistentDataPath; // data folder
				// Only changes the path if persistentDataPath contains ".apk". Otherwise the data
				// path is used as is, with "/" added.
				docFolder = progressFolder.Replace(".apk", "/Documents/") ;
				docFolder += "/"; 
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				docFolder = Application.persistentDataPath + "/";
			}
			else if (Application.isEditor || Application.platform == RuntimePlatform.OSXPlayer ||
		        Application.platform == RuntimePlatform.WindowsPlayer)
        	{ 
				// An empty prefix means file names are resolved against the process working
				// directory.
				docFolder = string.Empty;
			}
		
		return(docFolder);
	   }

	#endregion
}
