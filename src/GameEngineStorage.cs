using System;
using System.IO;
using UnityEngine;

// This is some simple persistent storage for the game
// It allow us to store information such as when we first installed the app, how long we've played for etc...
// It is stored in a gameData.plist file, which is encrypted so that users can't just read their data
//
// ** Do not store score and other important user generated data in here, these should be stored in the user generated data **
// ** implemented in playfab (insecurePlayerStorage because it's overwriteable by the player by changing its clock back *

[Prefab]
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage> {

	// contains the general storage for the app
	// which is loaded from the gameData.plist file
	public GameEnginePropertyList plist;
	public enum InstallType { UNKNOWN, FREE, PAID }
	public InstallType appFirstInstallType = InstallType.UNKNOWN;
	public DateTime installVersionDate;
	public DateTime installDate;
	public DateTime startDate;
	public int lastPlayedSeconds;
	public int playedSeconds {
		get {
			// Total play time is the time saved from earlier sessions plus the time since this
			// session started.
			return lastPlayedSeconds + (int)DateTime.Now.Subtract(startDate).TotalSeconds;
		}
	}
	public int playedSecondsSession {
		get {
			return (int)DateTime.Now.Subtract(startDate).TotalSeconds;
		}
	}

	// The filename we use (stored in the persistent data directory)
	public string storageFileName = string.Empty;

	public static string GetInternalStoragePath(string fileName) {
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	// return the absolute storage path in the persistent data directory
	public static string GetAbsoluteStoragePath(string fileName) {

		return GetInternalStoragePath(fileName);

	}

	// return the absolute path of an existing storage file, trying older storage locations
	// and falling back to the default storage path
	public static string GetAbsoluteExistingStoragePath(string fileName) {
		
		string path = null;
		
		// Returned as is in the editor; on a device older locations are only tried when this file
		// does not exist.
		path = GetInternalStoragePath(fileName);
		
		try { 

			if (Application.isEditor) {
				return path;
			}
			
			if (File.Exists(path)) {
				return path;
			}
			
			// try prior Internal Storage location < v2.15
			path = "/data/data/" + Application.identifier + "/files/" + fileName;
			if (File.Exists(path)) {
				return path;
			}

			// try prior Internal to the App Root < v2.14
			path = "/data/data/" + Application.identifier + "/" + fileName;
			if (File.Exists(path)) {
				return path;
			}
			
			// try the Unity3d supplied route as a fallback
			path = Application.persistentDataPath + "/" + fileName;
			if (File.Exists(path)) {
				return path;
			}
			
			// When no file is found, the current default path is used, so the first save creates
			// it there.
			return GetAbsoluteStoragePath(fileName);
		
		} catch {
			
			return GetAbsoluteStoragePath(fileName);
		}
		
	}
	
	// Use this for initialization
	private void  Awake() {

		storageFileName = "gameData.plist";

		// load the stored data
		plist = new GameEnginePropertyList();
		plist.LoadFromFile(GetAbsoluteExistingStoragePath(storageFileName), "STORAGE_ENCRYPTION_KEY_PLACEHOLD");

		// this will be blank if this is this first install of the game
		if (plist.getString("LastPlayedVersion", string.Empty) == string.Empty) {
			plist.setString("LastPlayedVersion", "0.0");
			plist.setDate("InstallDate", DateTime.Now);
			plist.setString("InstallType", "UNKNOWN");
			appFirstInstallType = InstallType.UNKNOWN;
		} else {
			// explicitly mark the game as paid install, and don't use the configured storefront setting to revert the setting
			// as that would unlock pay for no reason (if the configured setting is changed later)
			
			string install = plist.getString("InstallType", string.Empty);
			if (install == "FREE") { 
				appFirstInstallType = InstallType.FREE;
			} else if (install == "PAID") { 
				appFirstInstallType = InstallType.PAID;
			}
		}
		
		// update the plist if needed
		string gameVersion = GameEngine.buildConfiguration.gameVersion;

		// have we seen a version upgrade?
		if (gameVersion != plist.getString("LastPlayedVersion", string.Empty)) { 
			Debug.Log("GameEngineStorage: Version upgrade from " + plist.getString("LastPlayedVersion", string.Empty) + " to " + gameVersion);
			plist.setString("LastPlayedVersion", gameVersion);
			plist.setDate("InstallVersionDate", DateTime.Now);
			GameEngine.ResetAskToRateApp();
		}
		// this should already be set if this is a game upgrade, as we don't see a blank version if this has happened
		if (!plist.ContainsKey("InstallDate")) {
			plist.setDate("InstallDate", DateTime.Now);
		}
		
		if (!plist.ContainsKey("InstallVersionDate")) {
			plist.setDate("InstallVersionDate", DateTime.Now);
		}

		installVersionDate = plist.getDate("InstallVersionDate", DateTime.MinValue);
		installDate = plist.getDate("InstallDate", DateTime.MinValue);
		startDate = DateTime.Now;
		lastPlayedSeconds = plist.getInt("PlayTimeSeconds", 0);
		// A negative stored value is treated as no play time.
		if (lastPlayedSeconds < 0) {
			lastPlayedSeconds = 0;
		}

		// Saved right away so the first-run and upgrade markers are stored even if the app stops
		// before pausing.
		Save();

	}

	public void OnAppConfigDownloaded() {

		// have to believe the storefront here, as we mark themn paid/free
		string install = plist.getString("InstallType", string.Empty);
		// Set only once; after FREE or PAID is stored, later config changes cannot flip it.
		if (install == string.Empty || install == "UNKNOWN") {  // not set yet
			if (Convert.ToBoolean(GameEngineAppConfig.Instance.appConfig.GetValueForPath("Pricing/AppIsFreeOnAppStore", false))) {	
				appFirstInstallType = InstallType.FREE;
				plist.setString("InstallType", "FREE");
				Debug.Log("GameEngineStorage: mark game as FREE install");
			} else { 
				appFirstInstallType = InstallType.PAID;
				plist.setString("InstallType", "PAID");
				Debug.Log("GameEngineStorage: mark game as PAID install");
			}
		}
		
	}
	
	private void  Start() {
	}

	void OnApplicationPause(bool pause)  {
		if( pause ) {
			// Play time is stored on pause, since mobile apps can be killed without a quit event.
			lastPlayedSeconds = playedSeconds;
			startDate = DateTime.Now;
			Save( true );
		} else {
			startDate = DateTime.Now;
		}
	}
	
	void OnApplicationQuit()  {
		Save( true );
	}

	// save plist file to disk on in appropriate memory location
	public void Save(bool setPlayTime) {
		if (setPlayTime) {
			plist.setInt("PlayTimeSeconds", playedSeconds);
		}
		Save();
	}

	public void Save() {
		plist.SaveToFile(GetAbsoluteStoragePath(storageFileName), "STORAGE_ENCRYPTION_KEY_PLACEHOLD");
	}

	/* Note, currently using Create instead of CreateNew, and doing a file delete and file move. If we ever where to completely remove this because
	 * required temp file is junk/empty then we should revert to CreateNew + File.Replace, for 2 reasons
	 * potentially allowing versioning and no exteneral process to see an empty file
	*/
	public static bool WriteToFileAtomically(string path, byte[] data) {
		bool result = false;
		string tmpPath = path + ".tmp";
		
		// A leftover temp file from an interrupted save is removed first.
		try { File.Delete(tmpPath); } catch (Exception) {} // fail silently

		System.IO.FileStream fs = null;
		try {


			fs = new System.IO.FileStream(tmpPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
			if (fs != null) {
	
				fs.Write(data, 0, data.Length);
				fs.Flush();
				fs.Close();
				fs = null;
				// Delete then Move leaves a short gap in which neither file exists at the target
				// path.
				File.Delete(path);
				File.Move(tmpPath, path);
				
				result = true;
				
			}
		} catch(Exception) {
			fs?.Close();
		}
		
		if (!result) {
			Debug.Log("GameEngineStorage: failed to save " + path);
			return false;
		}
		
		return true;
	}
}
