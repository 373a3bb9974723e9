using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class SaveDataClass : MonoBehaviour
{
    // Specify the path to the save file
    private static string path = Application.dataPath + "/../save.json";
    private static string directoryPath = Path.GetDirectoryName(path);

    // Function to load data from a JSON file
    public static GameSettings GetData()
    {
        GameSettings settings = null;
        if (File.Exists(path))
        {
            string jsonData = File.ReadAllText(path);
            // Values come back as plain objects; Newtonsoft gives whole numbers as long.
            Dictionary<string, object> savedProperties = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);
            settings = new GameSettings(savedProperties);
        }
        return settings;
    }

    public static void SaveData(GameSettings data)
    {
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }

        // Serialize the data to JSON
        string jsonData = JsonConvert.SerializeObject(data.properties, Formatting.Indented);

        // Save the JSON data to the file
        File.WriteAllText(path, jsonData);

        Debug.Log("Data saved to file at : " + path);


    }


}
