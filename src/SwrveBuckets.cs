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
        if (initialized)
            return;

        initialized = true;

        string path = Application.persistentDataPath + "/BUCKETS.txt";

        string text = string.Empty;
        string[] txt;

        if (File.Exists(path))
        {
            text = File.ReadAllText(path);
            txt = text.TrimEnd('\r', '\n').Split('\n');
        }
        else
        {
            path = "text/BUCKETS";

            TextAsset txtSrc = Resources.Load(path) as TextAsset;          
            txt = txtSrc.text.TrimEnd('\r', '\n').Split('\n');
        }

        string[] bucketsValues = new string[txt.Length-1];
        buckets = new Bucket[txt.Length - 1];

        for (int i = 1; i < txt.Length; i++)
        {
            string[] line = txt[i].Split('\t');
            bucketsValues[i - 1] = line[2];
        }

        for (int i = 0; i < txt.Length - 1; i++)
        {
            buckets[i] = new Bucket();
            string[] v = bucketsValues[i].Split(';');
            buckets[i].bucketValues = new int[v.Length];
            for (int j = 0; j < v.Length; j++)
            {
                buckets[i].bucketValues[j] = Convert.ToInt32(v[j]);
            }
        }

    }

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
