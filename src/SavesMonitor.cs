/*
 * Uploads save text to a remote file store and downloads a save back through Unity WWW coroutines
 * that send a bearer token. Uploads run without inspecting the response. Downloads fetch one fixed
 * file and unpack a JSON container whose Save field holds further JSON, then hand both parts to
 * GameStateController.SaveToPlayerPrefs. Instance points at the component whose Awake ran last.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Collections;


public class SavesMonitor : MonoBehaviour
{
    private string _authUrl = "https://content.dropboxapi.com/2/files/upload";
    private string _downloadUrl = "https://content.dropboxapi.com/2/files/download";
    private string token = "YOUR_DROPBOX_ACCESS_TOKEN";

    public static SavesMonitor Instance { get; private set; }

    public void UploadSaveFile(string data, string fileName)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);
        StartCoroutine(Post(fileName, bytes));
    }

    IEnumerator Post(string fileName, byte[] fileContent)
    {
        // The API argument header places the file under the root folder and requests add mode with
        // autorename.
        Dictionary<string, string> headers = new Dictionary<string, string>
        {
            { "Authorization", "Bearer " + token },
            { "Dropbox-API-Arg",  "{\"path\": \""+ "/" + fileName + "\", \"mode\": \"add\", \"autorename\": true, \"mute\": true}" },
            {"Content-Type", "application/octet-stream" }
        };

        WWW www = new WWW(_authUrl, fileContent, headers);
       
        yield return www;
    }

    public void DownloadSaveFile()
    {
        StartCoroutine(CallContent(_downloadUrl, "this_one"));
    }

    [Serializable]
    public class SaveContainer
    {
        public string Save;
        public string GameModel;
    }

    public static string GetSessionId()
    {
        // Version, a dash, then local time as year, month, day, hour, minute and second in fixed
        // widths with no separators.
        return string.Format("{0}-{1}", GlobalConfig.Instance.Version, DateTimeToString(DateTime.Now));
    }

    private static string DateTimeToString(DateTime dt)
    {
        return string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
    }

    IEnumerator CallContent(string endpoint, string fileName)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", "Bearer " + token);
        headers.Add("Dropbox-API-Arg", "{ \"path\" : \"/" + fileName + "\"}");
        
        WWW www = new WWW(endpoint, null, headers);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {

            // On an HTTP error the coroutine ends without logging or touching saved data.
            yield break;
        }



        SaveContainer saveContainer = JsonConvert.DeserializeObject<SaveContainer>(www.text);
        // Second pass: the container's Save string is itself JSON for the Save type.
        Save saveData = JsonConvert.DeserializeObject<Save>(saveContainer.Save);
        GameStateController.SaveToPlayerPrefs(saveData, saveContainer.GameModel); 
        Debug.Log("done");
    }

    void Awake()
    {
        Instance = this;
    }

}
