/*
 * Wraps a dictionary of named values behind a string indexer that reads missing keys as null.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSettings
{
    public Dictionary<string, object> properties;

    public GameSettings(Dictionary<string, object> param)
    {
        // Stores the caller's dictionary itself, so changes through either reference show in both.
        this.properties = param;
    }

    public object this[string key]
    {
        get
        {
            // A missing key yields null instead of throwing KeyNotFoundException.
            if (!this.properties.ContainsKey(key))
            {
                return null;
            }
            else
            {
                return this.properties[key];
            }
        }
        set
        {
            // Adds the key if absent, otherwise replaces its value.
            this.properties[key] = value;
        }
    }
}
