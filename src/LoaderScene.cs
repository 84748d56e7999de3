using UnityEngine;
using System.Collections;

/// <summary>
/// Loading screen used between scenes; it loads Global.sceneToLoad and shows progress the same way
/// as Loader.
/// </summary>
public class LoaderScene : MonoBehaviour {

	public Transform loadingBar;
	public Renderer ScaleProgressPattern;
	//Loader Scale Texture pattern time offset
	private float patternOffset;
	
	// Use this for initialization
	void Start () {
		StartCoroutine("Load");
	}
	
	IEnumerator Load() {
		// Frees assets left over from the previous scene before the next one starts loading.
		Resources.UnloadUnusedAssets();
        AsyncOperation asyncOp = Application.LoadLevelAsync(Global.sceneToLoad);
		
        // While the scene is being loaded show the asynchronous loading process
        while (!asyncOp.isDone) {
			
			loadingBar.localScale = new Vector3(asyncOp.progress, 1f, 1f);
			ScaleProgressPattern.renderer.material.SetTextureScale("_MainTex", new Vector2(asyncOp.progress * 7f, 1f));
			patternOffset += 1f * Time.deltaTime;
			ScaleProgressPattern.renderer.material.SetTextureOffset("_MainTex", new Vector2(patternOffset * -1f, 1f));
            yield return null;
		}
	}
}
