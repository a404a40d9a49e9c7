using UnityEngine;

/// <summary>
/// Starts the game from the first scene: loads the config and starts the managers, and saves what
/// they keep when the game pauses or quits.
/// </summary>
public class GameStart : MonoBehaviour
{
	private const string JUJUBASE_STATE_KEY = "JujuBaseState";

	void Awake()
	{
		DontDestroyOnLoad(gameObject);

		ConfigData.Load("config");

		AchievementsMgr.Init();
		SocialMgr.Init();
		StoreMgr.Init();
		JujuBase.Init(ConfigData.GetRootConfig("jujubase"), UserData.GetString(JUJUBASE_STATE_KEY));
		gameObject.AddComponent<GoopDriver>();
		Flurry.startSession(FlurryKey);
	}

	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			SaveState();
			Flurry.endSession();
		}
		else
		{
			Flurry.startSession(FlurryKey);
		}
	}

	void OnApplicationQuit()
	{
		SaveState();
		Flurry.endSession();
	}

	void SaveState()
	{
		AchievementsMgr.SaveState();
		StoreMgr.FlushState();
		UserData.SetString(JUJUBASE_STATE_KEY, JujuBase.PersistentState);
		GoopDriver.flush_player_data();
	}

	static string FlurryKey
	{
		get { return ConfigData.GetRootConfig("flurry").GetPlatform().GetString("apiKey"); }
	}
}
