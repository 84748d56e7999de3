using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net;
using UnityEngine;
using MIVEFEN.Rater.Standard;
using MIVEFEN.Rater.Example;

public class SwrveController : MonoBehaviour
{
    private string urlContent;
    private string raterContent;
    private string raterUrl;
    private int fileDownloaded;

    private static bool contentReady = false;

    private string tempPath;
    private string destinationPath;

    public static SwrveController instance = null;

    private float btnH = Screen.height / 8f;
    private float btnW = Screen.width / 5f;
    private float btnHSpace = Screen.height / 20f;

    private int fileNum = 14;
    private string[] files = new string[14] {"ACHIEVEMENTS", "BOOSTS", "CAR_SKILLS", "CARS", "CARS_UPGRADES", "DAILY_RACE", "DAILY_REWARD", "DECAL_SKILLS", "GAME_PARAMETERS", "MISSION_WORDS", "PLAYER_LEVEL", "STAGES", "STORE", "TIERS" };

    private float startTime;
    private float currentTime;
    private bool setReplaceContent;
    private bool setContentUrl;

    private WebClient client = new WebClient();

    void Start()
    {
        instance = this;

        DontDestroyOnLoad(gameObject);

        tempPath = Application.persistentDataPath + "/temp/";
        destinationPath = Application.persistentDataPath + "/";

        Directory.CreateDirectory(tempPath);

        if (PlayerPrefs.GetInt("replaceContent", 0) == 1)
        {
            ReplaceCurrentContent();
            PlayerPrefs.SetInt("replaceContent", 0);
        }

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            StartCoroutine("LoadContentCor");
        }
        else
        {
            contentReady = true;
            Rater.instance.Init();
        }
    }

    void Update()
    {
        currentTime = Time.time;

        if (setReplaceContent)
        {
            PlayerPrefs.SetInt("replaceContent", 1);
            setReplaceContent = false;
        }

        if (setContentUrl)
        {
            PlayerPrefs.SetString("contentUrl", urlContent);
            setContentUrl = false;
        }
    }

    public static bool IsReady()
    {
        return contentReady;
    }

    public void CheckNewContent()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {          
            StartCoroutine("LoadContentCor");
        }
    }

    //API USE
    private IEnumerator LoadContentCor()
    {
        startTime = Time.time;
        fileDownloaded = 0;

        while (!SwrveComponent.Instance.SDK.Initialised && currentTime-startTime < Global.contentWaitTime)
        {
            yield return 0;
        }

        if (SwrveComponent.Instance.SDK.Initialised)
        {                     
            urlContent = SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<string>("ALL","ContentURL","null");
            while (urlContent == "null" && currentTime-startTime < Global.contentWaitTime)
            {
                urlContent = SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<string>("ALL","ContentURL","null");
                yield return 0;
            }

            raterContent = SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<string>("APP_RATER","LOCAL_APPRATER","1");
            if (raterContent == "0")
            {
                raterUrl = SwrveComponent.Instance.SDK.ResourceManager.GetResourceAttribute<string>("APP_RATER","URL","null");
                StandardRater.Instance.SetConfigUrlOverride(raterUrl);
            }

            if(urlContent != "null")
            {
                if(urlContent != PlayerPrefs.GetString("contentUrl", string.Empty))
                {
                    DownloadContentFile();                 
                }
                else
                {
                    contentReady = true;                    
                }
            }
            else
            {
                contentReady = true;                
            }
        }       
        else
        {
            contentReady = true;
        }

        Rater.instance.Init();
    }

    //RAW DOWNLOAD
    public void DownloadContentFile()
    {                      
        Uri uri = new Uri(urlContent + files[fileDownloaded] + ".txt");
        StartCoroutine(GetContent(new WWW(urlContent + files[fileDownloaded] + ".txt")));
    }

    public IEnumerator GetContent(WWW request)
    {
        yield return null;

        int bytesDownloaded = 0;               
        float waitTime = 5f;

        // Wrap the request in a using statement, this will dispose the 
        // request when it completes
        using(request)
        {           
            // Keep checking the request and timeout counting down until we 
            // have gone past the timeout period or the request has completed
            while(!request.isDone && (waitTime > 0f))
            {    
                // Count the timeout down
                waitTime -= Time.deltaTime;

                // Check if the amount downloaded is greater than the last update
                // if so, we're still downloading something, so reset the timeout
                if(bytesDownloaded < request.bytesDownloaded)
                {
                    waitTime = 5f;
                    bytesDownloaded = request.bytesDownloaded;
                }    

                // Wait a bit, we're trying to update frequently enough to look 
                // "real time" while not hogging resources.
                yield return new WaitForSeconds(0.1f);
            }   

            // If we've timed out, stop and let the current content be used
            if(waitTime < 0) { contentReady = true; yield break; }

            // On success pass the received text on, otherwise let the current content be used
            if(string.IsNullOrEmpty(request.error))
            {
                FileDownloaded(request.text);
            }
            else contentReady = true;
        }
    }

    public void FileDownloaded(string content)
    {
        //Write downloaded file to TEMP directory
        //Check if file has any content
        //Update file counter
        //If all files are downloaded enable to content usage
        //If not download the next file

        //Check File
        File.WriteAllText(tempPath + files[fileDownloaded] + ".txt", content);
        FileInfo downloadedFile = new FileInfo(tempPath + files[fileDownloaded] + ".txt");
        if (downloadedFile.Length != 0 && (currentTime-startTime) < Global.contentWaitTime)
        {
            //File ok
            //Update counter
            fileDownloaded++;
            if (fileDownloaded >= fileNum)
            {
                //Replace files
                if (!contentReady)
                {                
                    ReplaceCurrentContent();
                    contentReady = true;
                }
                else
                {
                    setReplaceContent = true;
                }
                setContentUrl = true;
            }
            else
            {
                //Download next file
                //Check if waited enough
                if ((currentTime-startTime) < Global.contentWaitTime)
                {
                    DownloadContentFile();
                }
                else
                {
                    contentReady = true;
                }
            }
        }
        else
        {
            //File incomplete
            //Don't download and allow current content usage
            contentReady = true;
        }
    }

    public void FileDownloaded(object sender, AsyncCompletedEventArgs e)
    {
        //Check File
        FileInfo downloadedFile = new FileInfo(tempPath + files[fileDownloaded] + ".txt");
        if (downloadedFile.Length != 0 && (currentTime-startTime) < Global.contentWaitTime)
        {
            //File ok
            //Update counter
            fileDownloaded++;
            if (fileDownloaded >= fileNum)
            {
                //Replace files
                if (!contentReady)
                {                
                    ReplaceCurrentContent();
                    contentReady = true;
                }
                else
                {
                    setReplaceContent = true;
                }
                setContentUrl = true;
            }
            else
            {
                //Download next file
                //Check if waited enough
                if ((currentTime-startTime) < Global.contentWaitTime)
                {
                    DownloadContentFile();
                }
                else
                {
                    contentReady = true;
                }
            }
        }
        else
        {
            //File incomplete
            //Don't download and allow current content usage
            contentReady = true;
        }
    }

    public void FileDownloadProgress(object sender, DownloadProgressChangedEventArgs e)
    {        
        double bytesIn = double.Parse(e.BytesReceived.ToString());
        double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
        double percentage = bytesIn / totalBytes * 100;
    }

    public void ReplaceCurrentContent()
    {
        foreach (string tempFile in Directory.GetFiles(tempPath, "*txt"))
        {
            if (File.Exists(destinationPath + Path.GetFileName(tempFile)))
            {
                File.Delete(destinationPath + Path.GetFileName(tempFile));
            }
            File.Move(tempFile, destinationPath + Path.GetFileName(tempFile));
        }
    }
}
