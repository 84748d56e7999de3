/*
 * Loads numeric range tables once remote content is ready and turns a value into a text label for
 * its range. Start launches WaitForSwrve, which polls SwrveController.IsReady every 0.01 s for at
 * most Global.contentWaitTime before LoadData runs. buckets stays null until then.
 */
using System.Collections;
using System;
using System.IO;
using UnityEngine;

public class SwrveBuckets : MonoBehaviour
{
    public static SwrveBuckets instance;

    public bool initialized;

    public Bucket[] buckets;

    void Start()
    {
        instance = this;
        TryLoadData();
    }

    void TryLoadData()
    {
        StartCoroutine("WaitForSwrve");
    }

    IEnumerator WaitForSwrve()
    {
        float startTime = Time.time;
        while (!SwrveController.IsReady() && Time.time - startTime < Global.contentWaitTime)
        {         
            yield return new WaitForSeconds(0.01f);
        }

        yield return 0;
        LoadData();
    }

    void LoadData()
    {
        // The initialized flag turns any later call into a no-op.
        if (initialized)
            return;

        initialized = true;

        string path = Application.persistentDataPath + "/BUCKETS.txt";

        string[] lines;

        // A BUCKETS.txt in persistentDataPath takes precedence over the built-in text/BUCKETS
        // resource.
        if (File.Exists(path))
        {
            lines = File.ReadAllText(path).TrimEnd('\r', '\n').Split('\n');
        }
        else
        {
            path = "text/BUCKETS";

            TextAsset asset = Resources.Load(path) as TextAsset;          
            lines = asset.text.TrimEnd('\r', '\n').Split('\n');
        }

        // The first line is a header; each later line yields one bucket from its third
        // tab-separated column, a ';'-separated list of integers.
        string[] bucketsValues = new string[lines.Length-1];
        buckets = new Bucket[lines.Length - 1];

        for (int i = 1; i < lines.Length; i++)
        {
            string[] columns = lines[i].Split('\t');
            bucketsValues[i - 1] = columns[2];
        }

        for (int i = 0; i < lines.Length - 1; i++)
        {
            buckets[i] = new Bucket();
            string[] rangeBounds = bucketsValues[i].Split(';');
            buckets[i].bucketValues = new int[rangeBounds.Length];
            for (int j = 0; j < rangeBounds.Length; j++)
            {
                buckets[i].bucketValues[j] = Convert.ToInt32(rangeBounds[j]);
            }
        }

    }

    /// <summary>
    /// bucketNr is 1-based, and the bounds are read as inclusive low/high pairs. Example: with
    /// bounds 0;9;10;99, value 50 matches the last pair and gives "10-Infinity", value 5 gives
    /// "0-9", and a value in no pair gives an empty string. A later matching pair overwrites an
    /// earlier one.
    /// </summary>
    public string GetBucket(int bucketNr, int value)
    {       
        bucketNr--;
        string ret = string.Empty;
        for (int i = 0; i < buckets[bucketNr].bucketValues.Length; i += 2)
        {                 
            if (value >= buckets[bucketNr].bucketValues[i] && value <= buckets[bucketNr].bucketValues[i + 1])
            {
                if (i + 1 == buckets[bucketNr].bucketValues.Length - 1)
                {
                    ret = buckets[bucketNr].bucketValues[i] + "-Infinity";
                }
                else
                {
                    ret = buckets[bucketNr].bucketValues[i] + "-" + buckets[bucketNr].bucketValues[i+1];
                }
                
            }
        }

        return ret;
    }

    [Serializable]
    public class Bucket
    {
        public int[] bucketValues;
    }
}
