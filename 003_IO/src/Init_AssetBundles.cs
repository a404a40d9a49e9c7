using UnityEngine;
using System.Collections;

/// <summary>
/// Lives across scene loads until the bundle is cached, then sets Vars.assetBundleLoaded and
/// destroys itself.
/// </summary>
public class Init_AssetBundles : MonoBehaviour 
{
	public string ios;
	public string android;
	public string webplayer;
	
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Vars.assetBundleURL = Vars.assetBundlePath + (Application.platform == RuntimePlatform.IPhonePlayer ? ios : Application.isWebPlayer ? webplayer : android);
	} 
	
	
	void Start() 
	{
		StartCoroutine( DownloadAndCache() );
   	}
    
    IEnumerator DownloadAndCache ()
	{
        // Wait for the Caching system to be ready
        while (!Caching.ready)
            yield return null;

        // Load the AssetBundle file from Cache if it exists with the same version or download and store it in the cache     
        using (WWW www = WWW.LoadFromCacheOrDownload (Vars.assetBundleURL, Vars.assetBundleVersion)) 
        {
        	yield return www;
			
		 	if (www.error != null)
			{
				if(Vars.debugMode)
				{
					Debug.Log("WWW download had an error.");
					// Destroying here means the retry scheduled below never fires.
					DestroyObj();
				}
				
				print("Connection to server failed.");
				
				// Retries with a new coroutine after 60 seconds, and keeps retrying until a
				// download succeeds.
				Invoke("RestartQuery",60);
				
			}
			else
			{
				AssetBundle bundle = www.assetBundle;
	        	// Only filling the cache matters here, so the bundle is unloaded at once.
	        	bundle.Unload(false);
				Done();
			}
		} // memory is freed from the web stream (www.Dispose() gets called implicitly)   
	}
	
	void RestartQuery()
	{
		StartCoroutine( DownloadAndCache() );
	}
	void Done()
	{
		if(Application.isEditor)
			Debug.Log("Asset Bundles Downloaded");
		
		Vars.assetBundleLoaded = true;
		DestroyObj();
	}
	
	void DestroyObj()
	{
		Destroy(gameObject);
	}
}
