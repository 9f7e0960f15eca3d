/*
 * Keeps a serializable list of BaseC items, hands their ids to an update request, downloads asset
 * bytes with WebClient and saves them to disk. CheckForUpdate has to run first: it clears the
 * download state and caches the persistent data path that the save and serialize methods build
 * paths from. Each finished download is stored under its item name. Once there is one payload per
 * list item, each payload is written as a .txt file and the whole set is serialized to FILE_NAME,
 * which DeserializeSet reads back to take only its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;

public abstract class BaseSet : ScriptableObject
{
    public delegate void UpdateMethod(int[] ids, string buildTarget);

    public List<BaseC> list = new List<BaseC>();

    /// <summary>
    /// These fields are static, so every BaseSet instance reads and writes the same progress and
    /// completion flags.
    /// </summary>
    public static float progress;
    public static bool download;
    public string FILE_NAME = string.Empty;

    protected Dictionary<string,int> progressValues = new Dictionary<string, int>();
    protected Dictionary<string,byte[]> dataList = new Dictionary<string, byte[]>();
    protected string persitantPath = string.Empty;

    protected int result;
    public static bool threadCompleted = false;

    public void CheckForUpdate(UpdateMethod updateMethod)
    {
        dataList.Clear();
        progressValues.Clear();
        progress = 0;
        result = 0;
        download = true;
        // SaveAsset and SerializeSet build their file paths from this cached field, not from Unity
        // directly.
        this.persitantPath = Application.persistentDataPath;
        List<int> ids = new List<int>();
        foreach (BaseC t in list)
        {
            ids.Add(t.id);
        }
        updateMethod(ids.ToArray(), "ANDROID");
    }

    protected abstract void BuildObject(object[] result);

    public void OnUpdateCompleted(Exception ex, object[] e)
    {
        if (ex != null)
            Debug.LogError(ex.Message);
        else if (e == null)
            Debug.LogError("Result eqal null");
        else
            this.BuildObject(e);
    }

    public abstract void AssignAssetBundle();

    /// <summary>
    /// Add item T to the list
    /// </summary>
    /// <param name="item"> Item T</param>
    public void Add(BaseC item)
    {
        list.Add(item);
    }

    public void Remove(BaseC item)
    {
        list.Remove(item);
    }

    protected void DownloadAssets(string url, string itemName)
    {
        WebClient webClient = new WebClient();

        webClient.DownloadDataCompleted += new DownloadDataCompletedEventHandler(webClient_DownloadDataCompleted);
        webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
        webClient.DownloadDataAsync(new Uri(url), itemName);
    }

    private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        // Only names already present as keys in progressValues are counted; a download whose
        // UserState is not among them leaves progress unchanged.
        string[] names = progressValues.Keys.ToArray();

        for (int i = 0; i < names.Length; i++)
        {
            if (names[i] == e.UserState.ToString())
            {
                progressValues[names[i]] += e.ProgressPercentage;
                result += progressValues[names[i]];
                // Integer division runs before the float division, so progress is cut to whole
                // percents: with two tracked names and result 151, 15100 / 200 gives 75 and
                // progress becomes 0.75.
                progress = (result * 100 / (100 * progressValues.Count)) / 100F;
            }
        }
    }

    private void webClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
    {
        if (e.Error == null)
        {
            // The key is the itemName given to DownloadDataAsync; Dictionary.Add throws if the
            // same name completes twice.
            dataList.Add(e.UserState.ToString(), e.Result);
            // Saving waits until the number of stored payloads equals the number of list items.
            if (dataList.Count == list.Count)
            {
                foreach(KeyValuePair<string, byte[]> pair in dataList)
                {
                    SaveAsset(pair.Value, pair.Key, "txt");
                }

                SerializeSet();
                threadCompleted = true;
            }
        }
        else
        {
            Debug.LogError("Download ERROR "+ e.Error.Message);
            // The completion flag is raised on failure too, so this flag alone does not tell
            // success from error.
            threadCompleted = true;
        }
    }

    public void UpdateField(object field)
    {
        
    }
    public void SaveAsset(byte[] data, string name, string ext)
    {
        // For name "song" and ext "txt" this gives the persistent path, the platform separator,
        // then song.txt.
        string assetPath = persitantPath + Path.DirectorySeparatorChar + name + "." + ext;
        ObjectSerializer.SerializeItem(assetPath, data);
    }

    public void SerializeSet()
    {
        IFormatter formatter = new BinaryFormatter();
        ObjectSerializer.SerializeItem(Path.Combine(persitantPath, FILE_NAME), formatter, this);
    }

    public void DeserializeSet()
    {
        try
        {
            persitantPath = Application.persistentDataPath;
            IFormatter formatter = new BinaryFormatter();
            Wrapper wrap = ObjectSerializer.DeserializeItem(Path.Combine(persitantPath, FILE_NAME), formatter);
            // If the stored object is not a BaseSet, set is null and the next line throws, which
            // the catch below logs.
            BaseSet set = wrap.scriptable as BaseSet;
            list = set.list;
        }
        catch(Exception e)
        {
            Debug.LogError("ERROR " + e.Message +"\n"+e.StackTrace);
        }
    }
}
