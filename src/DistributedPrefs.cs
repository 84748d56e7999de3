using UnityEngine;

/// <summary>
/// Use DistributedPrefs for iCloud enabled access to playerpref.
/// </summary>
public static class  DistributedPrefs
{
    /// <summary>
    /// Global flag to switch iCloud/PlayerPrefs
    /// </summary>
    public static bool useDistributedStorage = false;

    /// <summary>
    /// Initialise the iCloud plugin 
    /// </summary>
    public static void Init()
    {
        // Init does nothing unless useDistributedStorage is already true, so set the flag before
        // calling it.
        if( useDistributedStorage )
        {
      
            iCloudBinding.Init();
            // This marker is always written to local PlayerPrefs, even though later calls go to
            // iCloud.
            PlayerPrefs.SetInt("iCloudReady" ,1);
        }
    }
    /// <summary>
    /// Stores an integer variable
    /// </summary>
    /// <param name="key"> Key </param>
    /// <param name="value"> An integer value</param>
    public static void SetInt(string key, int value)
    {
        // Every method checks the flag on each call. Changing useDistributedStorage during a
        // session sends later reads and writes to the other store, so values written earlier can
        // seem to be missing.
        if( useDistributedStorage )
        {
            
            iCloudBinding.SetInt(key, value);
        }
        else
            PlayerPrefs.SetInt(key, value);
    }

    /// <summary>
    /// Stores an float variable
    /// </summary>
    /// <param name="key"> Key </param>
    /// <param name="value"> An float value</param>
    public static void SetFloat(string key, float value)
    {
        if( useDistributedStorage )
        {
            iCloudBinding.SetFloat(key, value);
           
        }
        else
            PlayerPrefs.SetFloat(key, value);
    }

    /// <summary>
    /// Stores an string variable
    /// </summary>
    /// <param name="key"> Key </param>
    /// <param name="value"> An string value</param>
    public static void SetString(string key, string value)
    {
        if( useDistributedStorage )
        {
            iCloudBinding.SetString(key, value);
            
        }
        else
            PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// Deletes the key.
    /// </summary>
    /// <param name="key"> Key </param>
    public static void DeleteKey(string key)
    {

        if( useDistributedStorage )
        {
            iCloudBinding.DeleteKey(key);
            
        }
        else
            PlayerPrefs.DeleteKey(key);
    }
    /// <summary>
    /// Clears all keys
    /// </summary>
    public static void DeleteAll()
    {

        if( useDistributedStorage )
        {
            // Clears only the store the flag currently selects. The other store keeps its keys.
            iCloudBinding.DeleteAll();
            
        }
        else
            PlayerPrefs.DeleteAll();
    }
    /// <summary>
    /// Checks if a key exists
    /// </summary>
    /// <param name="key"> Key to check </param>
    public static bool HasKey(string key)
    {
        
        if( useDistributedStorage )
        {
            return iCloudBinding.HasKey(key);
        }
        else
            return PlayerPrefs.HasKey(key);
    }
    /// <summary>
    /// Return stored int value.
    /// </summary>
    /// <param name="key"> Key </param>
    /// <param name="defaultValue"> Return value if no key found. </param>
    public static int GetInt(string key, int defaultValue = 0)
    {
        // defaultValue is returned when the key is absent, so a missing key and a stored default
        // look the same.
        if( useDistributedStorage )
            return iCloudBinding.GetInt(key, defaultValue);
        else
            return PlayerPrefs.GetInt(key, defaultValue);
    }
    /// <summary>
    /// Return stored float value.
    /// </summary>
    /// <param name="key"> Key </param>
    /// <param name="defaultValue"> Return value if no key found. </param>
    public static float GetFloat(string key, float defaultValue = 0)
    {
        if( useDistributedStorage )
            return iCloudBinding.GetFloat(key, defaultValue);
        else
            return PlayerPrefs.GetFloat(key, defaultValue);
    }

    /// <summary>
    /// Return stored string value.
    /// </summary>
    /// <param name="key"> Key </param>
    /// <param name="defaultValue"> Return value if no key found. </param>
    public static string GetString(string key, string defaultValue = "")
    {
        if( useDistributedStorage )
            return iCloudBinding.GetString(key, defaultValue);
        else
            return PlayerPrefs.GetString(key, defaultValue);
    }

    /// <summary>
    /// Save the current state
    /// </summary>
    public static void Save()
    {
        // For PlayerPrefs this writes pending changes to disk now instead of waiting for a normal
        // quit, so data survives a crash.
        if(useDistributedStorage )
        {
            iCloudBinding.Save();
            
        }
        else
            PlayerPrefs.Save();    
    }

    
}
