/*
 * Persistent singleton that keeps each BaseSO's serialized bytes in one dictionary keyed by the
 * object's name and writes the whole dictionary to a single file under
 * Application.persistentDataPath. Save and Restore run as coroutines that can reload the file
 * first, then write or read one entry and report through a callback along with the caller's
 * objCallback. GetBytes returns file bytes for export; SaveLocalFromCloud replaces the dictionary
 * from received bytes, reapplies the player profile and rewrites the file. The player profile is
 * saved on quit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using GooglePlayGames.BasicApi;


public class SaveManager : MonoBehaviour, IDisposable
{
    //SINGLETON
    public static SaveManager instance;
    private string persitantPath;
    public GplayManager googlePlay;
    private Dictionary<string, byte[]> _savedData = new Dictionary<string, byte[]>();
    

    /********** INITIALIZATION ***********/
    #region INITIALIZATION

    void Awake()
    {
        
        // A second instance destroys its own GameObject, so only the first survives scene loads.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
            persitantPath = Application.persistentDataPath;
            DontDestroyOnLoad(gameObject);
            //Apply no timeOut on mobile for system fight plugin
            tag = "Destroy-Zone";
            // Stops the device screen from dimming or sleeping while the game runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
           
        }
       
    }

    public void Dispose()
    {
        instance = null;
    }

    public static SaveManager Instance
    {
        get { return instance; }
    }
    #endregion

    public void Save(BaseSO scriptable, bool load = true, System.Action<SaveStatus, string,object> callback = null,object objCallback = null)
    {
        StartCoroutine(SaveThread(scriptable,load,callback,objCallback));
    }

    /// <summary>
    /// All the work happens before the single yield, so it finishes in the coroutine's first step,
    /// which StartCoroutine runs straight away.
    /// </summary>
    private IEnumerator SaveThread(BaseSO scriptable,bool load = true,System.Action<SaveStatus, string,object> callback =null,object objCallback = null)
    {
        // Reloading first keeps entries written to disk by other saves, since the whole dictionary
        // is rewritten below.
        if (load)
            Load();

        try
        {
            if (_savedData.ContainsKey(scriptable.name))
            {
                _savedData[scriptable.name] = scriptable.SerializeSet();
            }
            else
            {
                _savedData.Add(scriptable.name, scriptable.SerializeSet());
            }
            ObjectSerializer.SerializeItem(Path.Combine(persitantPath, "FILE_NAME"), ObjectSerializer.ObjectToByteArray(_savedData));
            if (callback != null)
                callback(SaveStatus.Success, scriptable.name + " Saved",objCallback);
        }
        catch (Exception ex)
        {
            if (callback != null)
                callback(SaveStatus.Failed, "ERROR during saving " + ex.Message,objCallback);
            Debug.LogError(scriptable.GetType().Name + "ERROR during saving " + ex.Message + "\n" + ex.StackTrace);
        }

        yield return null;
    }

    void Load()
    {

        try
        {
            string path = Path.Combine(persitantPath, "FILE_NAME");
            if (File.Exists(path))
                _savedData = ObjectSerializer.ByteArrayToObject(ObjectSerializer.DeserializeItem(path,false)) as Dictionary<string, byte[]>;
            else if (_savedData == null || _savedData.Count == 0)
                _savedData = new Dictionary<string, byte[]>();
           
        }
        catch (Exception ex)
        {
            // A load failure resets memory and overwrites the file with an empty dictionary, so
            // unreadable saved data is discarded.
            _savedData = new Dictionary<string, byte[]>();
            ObjectSerializer.SerializeItem(Path.Combine(persitantPath, "FILE_NAME"), ObjectSerializer.ObjectToByteArray(_savedData));
            Debug.LogError("Error loading save file " + ex.Message + "\n" + ex.StackTrace);
        }
    }

    public void Restore(BaseSO scriptable, bool load = true, System.Action<SaveStatus, string, object> callback = null, object objCallback = null)
    {
        StartCoroutine(RestoreThread(scriptable, load, callback, objCallback));
    }

    public IEnumerator RestoreThread(BaseSO scriptable, bool load = true, System.Action<SaveStatus, string, object> callback = null,object objCallback = null)
    {
        if (load)
            Load();

        try
        {
            // A missing key and a caught exception are both reported as Success, told apart only
            // by the message text.
            if (_savedData.ContainsKey(scriptable.name))
            {
                scriptable.DeserializeSet(_savedData[scriptable.name]);
                if (callback != null)
                    callback(SaveStatus.Success, scriptable.name + " Loaded",objCallback);
            }
            else
            {
                if (callback != null)
                    callback(SaveStatus.Success, scriptable.name + " scriptable not found",objCallback);
            }
        }
        catch (Exception)
        {
            if (callback != null)
                callback(SaveStatus.Success, scriptable.name + " ERROR during Load",objCallback);
        }

        yield return null;
    }

    public byte[] GetBytes()
    {
       
            string path = Path.Combine(persitantPath, "FILE_NAME");
            if (File.Exists(path))
            {
                return ObjectSerializer.DeserializeItem(path, true);
            }
            else
            {
                // With no file, data in memory is written out. With nothing in memory, the file is
                // loaded and the player profile saved; that save finishes before this returns
                // because its coroutine runs at once. The bytes returned are then serialized from
                // memory.
                if (_savedData.Count > 0)
                {
                    ObjectSerializer.SerializeItem(Path.Combine(persitantPath, "FILE_NAME"), ObjectSerializer.ObjectToByteArray(_savedData));
                }
                else
                {
                    Load();
                    Save(GameManager.instance.playerProfil, false, null, null);
                };
                return ObjectSerializer.SerializeItem(ObjectSerializer.ObjectToByteArray(_savedData));
            };
        

    }

    public void SaveLocalFromCloud(byte[] data, System.Action<SaveStatus,string> callback = null)
    {
        StartCoroutine(SaveLocalFromCloudThread(data, callback));
    }

    public IEnumerator SaveLocalFromCloudThread(byte[] data, System.Action<SaveStatus, string> callback = null)
    {
        try
        {
            // The data must contain a "PlayerProfil" entry; without it the lookup throws and the
            // callback gets Failed, but _savedData has already been replaced.
            _savedData = ObjectSerializer.ByteArrayToObject(ObjectSerializer.DeserializeCypherItem(data)) as Dictionary<string, byte[]>;
            GameManager.instance.playerProfil.DeserializeSet(_savedData["PlayerProfil"]);
            ObjectSerializer.SerializeItem(Path.Combine(persitantPath, "FILE_NAME"), ObjectSerializer.ObjectToByteArray(_savedData));
            if (callback != null)
                callback(SaveStatus.Success, "PlayerProfil Saved");
        }
        catch (Exception ex)
        {
            if (callback != null)
                callback(SaveStatus.Failed, ex.Message);
        }

        yield return null;
    }

    void OnApplicationQuit()
    {
        if (GameManager.instance)
        {
            // Uses the default load = true, so other entries on disk are merged before the file is
            // written.
            Save(GameManager.instance.playerProfil);
        }
        
    }
   
   

    public enum SaveStatus
    {
        Success,
        Failed
    }
    public delegate void SaverHandler(SaveStatus state, string message);

}
