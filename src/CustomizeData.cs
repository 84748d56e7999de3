/*
 * Loads price type, price and bonus type for customization items from the bundled text/customize
 * table into three parallel arrays when Start runs. No persistent copy or service wait is used.
 */
using UnityEngine;

public class CustomizeData : MonoBehaviour {
	
    public static CustomizeData instance;

    public int[] priceType = new int[30];
    public int[] price = new int[30];
    public int[] bonusType = new int[30];
    
    private bool initialized;

	// Use this for initialization
	void Start () {
        instance = this;
        
		DontDestroyOnLoad(gameObject);
        LoadData();
	}
    
    private void LoadData(){
		if(initialized){
			return;	
		}
		
			// Load data from resources storage
			string path = "text/customize";
			TextAsset asset = Resources.Load(path) as TextAsset;
			string[] lines = asset.text.TrimEnd('\r', '\n').Split('\n');
        // Row 0 is a header, data row i fills index i-1, and the arrays hold 30 entries.
        for(int i=1; i<lines.Length; i++){
            string[] words = lines[i].Split('\t');
            priceType[i-1] = System.Convert.ToInt32(words[0]);
            price[i-1] = System.Convert.ToInt32(words[1]);
            bonusType[i-1] = System.Convert.ToInt32(words[2]);
        }
		initialized = true;
    }
}
