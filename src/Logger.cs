/*
 * Wraps the GameAnalytics SDK in a singleton that persists across scene loads. Awake keeps the
 * first instance in Logger.instance, Start initializes the SDK, and each public method passes its
 * arguments unchanged to the matching GameAnalytics call. Callers reach it through
 * Logger.instance, so an instance must have run Awake before any event is sent.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class Logger : MonoBehaviour 
{
	public static Logger instance;

	void Awake()
	{
		// A second Logger, for example from reloading the scene that holds one, destroys its whole
		// GameObject and leaves the first instance in place.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad (this);
		} 
		else
		{
			Destroy (gameObject);
		}
	}

	// Use this for initialization
	void Start () 
	{
		
		GameAnalytics.Initialize();
	}

	public void SendFacebookIDToGameAnalytics(string id)
	{
		GameAnalytics.SetFacebookId(id);
	}

	public void SetCustomId(string id)
	{
		GameAnalytics.SetCustomId(id);
	}

	public void NewDesignEvent(string eventName)
	{
		GameAnalytics.NewDesignEvent(eventName);
	}

	public void NewDesignEvent(string eventName, float eventValue)
	{
		GameAnalytics.NewDesignEvent(eventName, eventValue);
	}

	public void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
	{
		GameAnalytics.NewBusinessEvent(currency, amount, itemType, itemId, cartType);
	}

	/// <summary>
	/// The amount parameter is a float, so the int bet passed from GameStarter is widened
	/// implicitly.
	/// </summary>
	public void NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
	{
		GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
	}

	public void NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus progressionStatus, string progression01)
	{
		GameAnalytics.NewProgressionEvent(progressionStatus, progression01);
	}
	public void NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus progressionStatus, string progression01, int score)
	{
		GameAnalytics.NewProgressionEvent(progressionStatus, progression01, score);
	}
	public void NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus progressionStatus, string progression01, string progression02)
	{
		GameAnalytics.NewProgressionEvent(progressionStatus, progression01, progression02);
	}
	public void NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
	{
		GameAnalytics.NewProgressionEvent(progressionStatus, progression01, progression02, score);
	}
	public void NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
	{
		GameAnalytics.NewProgressionEvent(progressionStatus, progression01, progression02, progression03, score);
	}
}
