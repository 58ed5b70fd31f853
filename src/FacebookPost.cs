/*
 * Handles the post prompt's shared state. Static checks decide whether a post is due and fill
 * m_postContent, and callers store the follow-up scene change in m_action. The prompt's OK or No
 * handler posts through the Prime31 Facebook plugin, then performs and clears that action. Both
 * the text and the action are static, so they carry over from the caller to the prompt instance.
 */
using UnityEngine;
using Prime31;

public class FacebookPost : MonoBehaviour
{
	public static string m_postContent = string.Empty;
	
	public enum Action
	{
		None,
		Enter_Store,
		Enter_NextWave,
		LoadScene2,
		Enter_Store_Network,
	}
	/// <summary>
	/// Logs the error if there is one, otherwise logs the result object.
	/// </summary>
	private void completionHandler( string error, object result )
	{

		if( error != null )
		{

			Debug.LogError( error );

		}
		else
		{

			Utils.logObject( result );

		}

	}
	/// <summary>
	/// Holds the scene change TapNo performs; TapNo resets it to None after every run.
	/// </summary>
	public static Action m_action = Action.None;

	// Use this for initialization
	void Start () {
		SpriteText describeText = transform.parent.FindChild("describe_TEXT").GetComponent<SpriteText>();
		describeText.Text = m_postContent.ToUpper();
	}
	
	private void TapOK()
	{
		if(!string.IsNullOrEmpty(m_postContent))
		{
			if(!string.IsNullOrEmpty(Global.postLink) && Global.postImageLink.Count > 0)
			{
			// Random.Range with integers excludes the upper bound, so the index always falls
			// inside postImageLink.
			Facebook.instance.postMessageWithLinkAndLinkToImage( m_postContent, Global.postLink, "Join me by download here:",Global.postImageLink[Random.Range(0,Global.postImageLink.Count)], string.Empty, completionHandler);
			}
			else
			{
				Facebook.instance.postMessage(m_postContent,completionHandler);
			}
		}
		// OK always falls through to TapNo, so the pending action runs whether or not a post was
		// sent.
		TapNo();					
	}
	
	private void TapNo()
	{
		if(m_action == Action.Enter_NextWave)
		{
			Global.LoadNextLevel();
		}		
		else if(m_action == Action.Enter_Store)
		{		
			Global.LoadScene(Global.ShopSceneName);
		}
		else if(m_action == Action.LoadScene2)
		{
			Global.LoadScene2Level();
		}
		else if(m_action == Action.Enter_Store_Network)
		{
			if (NetworkLevelLoad.ACTIVE)
			{
				NetworkLevelLoad.ACTIVE.QuitNetworkPlay();
			}
		}
		m_action = Action.None;
	}
	
	/// <summary>
	/// A one-shot flag: the first check that sees it clears it.
	/// </summary>
	public static bool postFlag = false;
	public static bool NeedFacebookPost()
	{		
		if(FacebookAndroid.isSessionValid())
		{		
			int currentLevel = DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
			if(postFlag)
			{
				postFlag = false;
				m_postContent = "Final Fury is so exciting! I've conquered wave " + Global.MAX_LEVEL_DOUBLE + " in stage Sector 503!";
				return true;
			}
			// A post is due after a win when the stored wave level is one past a multiple of five;
			// for example, level 11 reports wave 10.
			if ( currentLevel % 5 == 1 && Global.isJustWin) 
			{
				m_postContent = "Final Fury is so exciting! I've conquered wave " + (currentLevel - 1) + " in stage Sector 503!";									
				return true;	
			}
		}
		return false;
	}
	
	public static bool NeedFacebookPost1405()
	{		
		if(FacebookAndroid.isSessionValid())
		{					
			// Only player one's rank is checked.
			if(EndlessLevel.Active && EndlessLevel.Active.GetRank( EndlessLevel.PlayerIndex.P1 ).Equals("S"))
			{
				// The star value offsets a text table ID, which is read in English and lowercased.
				m_postContent = "Great! I've got an S rank in stage Power Plant ZC1405's " + DataTables.GetTextDataByID(316 + EndlessLevel.Active.m_star,TextDataEnum.ENGLISH).ToLower() + " level!";
				return true;
			}						
		}
		return false;
	}
	
	public static bool NeedFacebookPostRuin()
	{		
		if(FacebookAndroid.isSessionValid())
		{					
			if(postFlag)
			{
				// This check sets no post text, so m_postContent keeps whatever an earlier check
				// left in it.
				postFlag = false;				
				
				return true;				
			}						
		}
		return false;
	}
}
