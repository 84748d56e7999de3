/*
 * Loads per-decal values from a tab-separated table into four parallel arrays. Start sets the
 * static instance, keeps the object across scene loads and starts WaitForSwrve. WaitForSwrve waits
 * until SwrveController.IsReady reports ready or Global.contentWaitTime passes, then calls
 * LoadData, which prefers a file in the persistent data folder over the bundled Resources asset.
 */
using UnityEngine;
using System.Collections;

public class DecalsData : MonoBehaviour {

    public static DecalsData instance;

    /// <summary>
    /// Parallel arrays, where index k holds data row k + 1 in all four. A data row past an array's
    /// length throws IndexOutOfRangeException, and with fewer rows the remaining entries are left
    /// as they were.
    /// </summary>
    public int[] swrveId = new int[12];
    public float[] extraTime = new float[12];
    public float[] cashModifier = new float[12];
    public int[] currency = new int[12];

    bool initialized;

	// Use this for initialization
	void Start () {
        instance = this;
        DontDestroyOnLoad(gameObject);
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
        if (initialized) return;

        var path = Application.persistentDataPath + "/DECAL_SKILLS.txt";
        string[] rows;
        if (System.IO.File.Exists(path))
        {
            var data = System.IO.File.ReadAllText(path);
            rows = data.TrimEnd('\r', '\n').Split('\n');
        }
        else
        {
            path = "text/DECAL_SKILLS";
            TextAsset data = (TextAsset)Resources.Load(path);
            rows = data.text.TrimEnd('\r', '\n').Split('\n');
        }

        // Row 0 is a header and column 0 is not read; trailing line breaks are trimmed first.
        for (int i = 1; i < rows.Length; i++)
        {
            string[] columns = rows[i].Split('\t');
            swrveId[i - 1] = System.Convert.ToInt32(columns[1]);
            extraTime[i - 1] = System.Convert.ToSingle(columns[2], System.Globalization.CultureInfo.InvariantCulture);
            cashModifier[i - 1] = System.Convert.ToSingle(columns[3], System.Globalization.CultureInfo.InvariantCulture);
            currency[i - 1] = System.Convert.ToInt32(columns[4]);
        }
    }
}
