/*
 * Reads and writes objects of any type JsonUtility can handle as JSON text files under
 * Application.persistentDataPath. The relative path is joined to that directory by plain string
 * concatenation, so callers must supply their own leading separator. LoadData leaves the caller's
 * object untouched and returns it when no file exists. SaveData overwrites any existing file and
 * reports success as a boolean instead of throwing.
 */
using System.IO;
using UnityEngine;

public class DataService
{
    public T LoadData<T>(string relativePath, ref T data)
    {
        string path = Application.persistentDataPath + relativePath;

        if (File.Exists(path))
        {
            try
            {
                string dataToLoad;
                using(FileStream stream = new FileStream(path, FileMode.Open))
                {
                    using(StreamReader reader = new StreamReader(stream))
                    {
                        dataToLoad = reader.ReadToEnd();
                    }
                }
                // data is assigned only after the whole file has been read and parsed, so a failed
                // parse leaves the caller's object unchanged.
                data = JsonUtility.FromJson<T>(dataToLoad);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"Failed to load data due to: {e.Message} {e.StackTrace}");
                // Rethrows after logging so a corrupt or unreadable file reaches the caller.
                throw;
            }
        }
        return data;
    }

    public bool SaveData<T>(string relativePath, ref T data)
    {
        string path = Application.persistentDataPath + relativePath;

        try
        {
            // The second argument asks for pretty-printed JSON.
            string dataToStore = JsonUtility.ToJson(data, true);

            using(FileStream stream = new FileStream(path, FileMode.Create))
            {
                using(StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(dataToStore);
                    return true;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError($"Failed to save data due to: {e.Message} {e.StackTrace}");
            return false;
        }
    }
}
