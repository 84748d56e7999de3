/*
 * Loads a list of words and sorts them into arrays by letter count, from three to seven. Start
 * sets the static instance and starts WaitForSwrve, which waits until SwrveController.IsReady
 * reports ready or Global.contentWaitTime passes. LoadData then reads the persistent-folder copy
 * of the list, or else the bundled asset. Each line gives a word and its count, and AddWord
 * appends the word to the matching array through NewWord. Unlike the other loaders, this object is
 * not kept across scene loads, and OnDestroy clears instance.
 */
using UnityEngine;
using System.Collections;

public class LettersData : MonoBehaviour
{
    public static LettersData instance;
    public string[] words3, words4, words5, words6, words7;
    bool initialized;

    void Start()
    {
        instance = this;
        TryLoadData();
    }

    void OnDestroy()
    {
        // Cleared so that instance does not keep pointing at a destroyed component.
        instance = null;
        Destroy(gameObject.rigidbody);
        Destroy(gameObject.collider);
        Destroy(gameObject);
        Destroy(this);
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
        // Set before parsing, so a load that throws partway still counts as done and keeps the
        // words added so far.
        initialized = true;

        var path = Application.persistentDataPath + "/MISSION_WORDS.txt";
        string[] rows;
        if (System.IO.File.Exists(path))
        {
            var data = System.IO.File.ReadAllText(path);
            rows = data.TrimEnd('\r', '\n').Split('\n');
        }
        else
        {
            path = "text/MISSION_WORDS";
            TextAsset data = (TextAsset)Resources.Load(path);
            rows = data.text.TrimEnd('\r', '\n').Split('\n');
        }

        // There is no header row; every line is treated as word then letter count. Trailing line
        // breaks are trimmed first, so no empty last line is read.
        for (int i = 0; i < rows.Length; i++)
        {
            string[] columns = rows[i].Split('\t');
            // A line without a tab has no columns[1] and throws, ending the load.
            AddWord(columns[0], columns[1]);
        }
    }
    /// <summary>
    /// Returns a new array one entry longer with newWord last; the array passed in is left
    /// unchanged. Example: [cat, dog] plus owl gives [cat, dog, owl]. Each call copies the whole
    /// list, so loading n words into one bucket costs on the order of n squared copies.
    /// </summary>
    string[] NewWord(string[] wordsArray, string newWord)
    {
        string[] oldWordsArray = new string[wordsArray.Length];
        for (int i = 0; i < wordsArray.Length; i++)
        {
            oldWordsArray[i] = wordsArray[i];
        }
        wordsArray = new string[oldWordsArray.Length + 1];
        for (int i = 0; i < oldWordsArray.Length; i++)
        {
            wordsArray[i] = oldWordsArray[i];
        }
        wordsArray[wordsArray.Length - 1] = newWord;
        return wordsArray;
    }

    void AddWord(string word, string lettersNum)
    {
        // The stated count is trusted and not checked against word.Length. Counts outside 3 to 7
        // match no case, and the word is dropped. The Length checks below need each array to be
        // non-null.
        int lettersCount = System.Convert.ToInt32(lettersNum);
        switch (lettersCount)
        {
            case 3:
                if (words3.Length > 0)
                {
                    words3 = NewWord(words3, word);
                }
                else
                {
                    words3 = new string[1];
                    words3[0] = word;
                }
                break;
            case 4:
                if (words4.Length > 0)
                {
                    words4 = NewWord(words4, word);
                }
                else
                {
                    words4 = new string[1];
                    words4[0] = word;
                }
                break;

            case 5:
                if (words5.Length > 0)
                {
                    words5 = NewWord(words5, word);
                }
                else
                {
                    words5 = new string[1];
                    words5[0] = word;
                }
                break;
            case 6:
                if (words6.Length > 0)
                {
                    words6 = NewWord(words6, word);
                }
                else
                {
                    words6 = new string[1];
                    words6[0] = word;
                }
                break;
            case 7:
                if (words7.Length > 0)
                {
                    words7 = NewWord(words7, word);
                }
                else
                {
                    words7 = new string[1];
                    words7[0] = word;
                }
                break;
        };
    }
}
