/*
 * Runs the endless mode's end-of-run results screen. Awake caches the child widgets for one player
 * offline or two in network play. Activate fills them from the text tables and EndlessLevel.Active
 * and credits the gold and gem rewards. Each call to UpdateLevelEnd then reveals one EndState
 * step, paced by a single countdown, m_waveEndTimer; a Mathf.Infinity wait holds the sequence
 * until the timer is reset. At ShowButtons in network play, the shared restart and quit arrays
 * drive the player flags, and the server starts a reload once both players are ready.
 */
using UnityEngine;

public class EndlessLevelEnd : MonoBehaviour 
{
	/// <summary>
	/// The order matches EndState from ShowWave onward and indexes m_itemName and each m_itemText
	/// row; Length is the count of stats, not a stat itself.
	/// </summary>
	public enum Category
	{
		Wave,
		ElapsedTime,
		EnemyKilled,
		BossKilled,
		BestCombo,
		PerfectWave,		
		Score,		
		Length
	}
	/// <summary>
	/// UpdateLevelEnd moves through these by incrementing, so declaration order is the order pieces
	/// appear on screen.
	/// </summary>
	public enum EndState
	{
		ShowTitle,
		ShowCategory,		
		ShowWave,
		ShowTime,
		ShowEnemyKilled,
		ShowBossKilled,
		ShowBestCombo,
		ShowPerfectWave,		
		ShowScore,		
		ShowRank,
		ShowRewards,
		ShowButtons,	
	}
	private GameObject m_bgPanel;
	private GameObject m_items;
	private GameObject[] m_player;	
	private SpriteText[] m_playerName;
	private SpriteText[][] m_itemText;
	private GameObject[] m_playerRank;
	private GameObject m_title;
	private SpriteText m_titleText;
	private UIPanel m_titlePanel;
	private GameObject m_restartButton;
	
	//参战情况
	[HideInInspector]public bool[] m_restartReady = new bool[2];
	private GameObject m_restartFlagP1;
	private GameObject m_restartFlagP2;
	
	private SpriteText m_restartText;
	
	private GameObject m_quitButton;
	
	//参战情况
	[HideInInspector]public bool[] m_quitAlready = new bool[2];
	private GameObject m_quitFlagP1;
	private GameObject m_quitFlagP2;
	
	private SpriteText m_quitText;
	private GameObject m_rewardObject;
	private SpriteText m_rewardText;
	private SpriteText m_coinNumberText;
	private SpriteText m_gemNumberText;
	/// <summary>
	/// Holds one row label per Category, seven in all.
	/// </summary>
	private SpriteText[] m_itemName = new SpriteText[(int)Category.Length];
	/// <summary>
	/// Seconds left before the next step runs; a step runs only once this drops below zero, and a
	/// value of Mathf.Infinity is never decremented.
	/// </summary>
	private float m_waveEndTimer;
	private EndState m_waveEndState;
	/// <summary>
	/// Set to 1 in Awake when not networked, before every per-player array is sized from it.
	/// </summary>
	private int m_playerNum = 2;

	void Awake () 
	{
		if (!Global.IsNetWork)
		{
			m_playerNum = 1;
		}
		
		// Every FindChild path in Awake must exist under this object, or the following .gameObject
		// or GetComponent access throws.
		m_title = transform.FindChild("Title_MissionCompleted").gameObject;
		m_titleText = m_title.GetComponent<SpriteText>();
		m_titlePanel = m_title.GetComponent<UIPanel>();
		
		//标题
		m_bgPanel = transform.FindChild("BG").gameObject;
		m_items = transform.FindChild("Titles").gameObject;
		m_itemName[(int)Category.Wave] = transform.FindChild("Titles/Text_Waves").GetComponent<SpriteText>();
		m_itemName[(int)Category.ElapsedTime] = transform.FindChild("Titles/Text_Time").GetComponent<SpriteText>();
		m_itemName[(int)Category.EnemyKilled] = transform.FindChild("Titles/Text_EnemiesKilled").GetComponent<SpriteText>();
		m_itemName[(int)Category.BossKilled] = transform.FindChild("Titles/Text_Bosskilled").GetComponent<SpriteText>();
		m_itemName[(int)Category.BestCombo] = transform.FindChild("Titles/Text_BestCombo").GetComponent<SpriteText>();
		m_itemName[(int)Category.PerfectWave] = transform.FindChild("Titles/Text_PerfectWave").GetComponent<SpriteText>();
		m_itemName[(int)Category.Score] = transform.FindChild("Titles/Text_Score").GetComponent<SpriteText>();
		
		//玩家
		m_player = new GameObject[m_playerNum];
		m_playerName = new SpriteText[m_playerNum];
		m_itemText = new SpriteText[m_playerNum][];
		m_playerRank = new GameObject[m_playerNum];
		
		for (int i=0; i<m_playerNum; i++)
		{
			// Player children are named Player1 and Player2, and their rank holders are
			// Player1_Rank and Player2_Rank.
			string playerPath = "Player" + (i + 1).ToString();
			m_player[i] = transform.FindChild(playerPath).gameObject;
			m_playerName[i] = transform.FindChild(playerPath + "/Name_Player").GetComponent<SpriteText>();
			m_itemText[i] = new SpriteText[(int)Category.Length];
			m_itemText[i][(int)Category.Wave] = transform.FindChild(playerPath + "/Number_Waves").GetComponent<SpriteText>();
			m_itemText[i][(int)Category.ElapsedTime] = transform.FindChild(playerPath + "/Number_Time").GetComponent<SpriteText>();
			m_itemText[i][(int)Category.EnemyKilled] = transform.FindChild(playerPath + "/Number_EnemiesKilled").GetComponent<SpriteText>();
			m_itemText[i][(int)Category.BossKilled] = transform.FindChild(playerPath + "/Number_BossKilled").GetComponent<SpriteText>();
			m_itemText[i][(int)Category.BestCombo] = transform.FindChild(playerPath + "/Number_BestCombo").GetComponent<SpriteText>();
			m_itemText[i][(int)Category.PerfectWave] = transform.FindChild(playerPath + "/Number_PerfectWaves").GetComponent<SpriteText>();
			m_itemText[i][(int)Category.Score] = transform.FindChild(playerPath + "/Number_Score").GetComponent<SpriteText>();
			m_playerRank[i] = transform.FindChild(playerPath + "_Rank").gameObject;
		}
		
		//重玩
		m_restartButton = transform.FindChild("Button_Restart").gameObject;
		m_restartFlagP1 = transform.FindChild("Button_Restart/P1").gameObject;
		m_restartFlagP2 = transform.FindChild("Button_Restart/P2").gameObject;
		m_restartText = transform.FindChild("Button_Restart/Text").GetComponent<SpriteText>();

		//退出
		m_quitButton = transform.FindChild("Button_Quit").gameObject;
		m_quitFlagP1 = transform.FindChild("Button_Quit/P1").gameObject;
		m_quitFlagP2 = transform.FindChild("Button_Quit/P2").gameObject;
		m_quitText = transform.FindChild("Button_Quit/Text").GetComponent<SpriteText>();
		
		//金币和水晶
		m_rewardObject = transform.FindChild("Reward").gameObject;
		m_rewardText = m_rewardObject.transform.FindChild("Text_Reward").GetComponent<SpriteText>();
		m_coinNumberText = m_rewardObject.transform.FindChild("Icon_Money/Text").GetComponent<SpriteText>();
		m_gemNumberText = m_rewardObject.transform.FindChild("Icon_Rocks/Text").GetComponent<SpriteText>();
	}
	void Start () 
	{
		// Hides the whole hierarchy, so the title, stats, rewards and buttons start inactive and
		// UpdateLevelEnd turns them on piece by piece.
		gameObject.SetActiveRecursively(false);
	}
	public void Activate()
	{
		// Hides the disconnect notice so it does not cover the results.
		if (EndlessLevel.Active && EndlessLevel.Active.m_disconnectUiObject)
		{
			EndlessLevel.Active.m_disconnectUiObject.SetActiveRecursively(false);
		}
		
		TextDataEnum language = UICharacterSelect.LanguageType;
		m_titleText.Text = DataTables.GetTextDataByID(300, language);
		m_itemName[(int)Category.Wave].Text = DataTables.GetTextDataByID(261, language);
		m_itemName[(int)Category.ElapsedTime].Text = DataTables.GetTextDataByID(99, language);
		m_itemName[(int)Category.EnemyKilled].Text = DataTables.GetTextDataByID(296, language);
		m_itemName[(int)Category.BossKilled].Text = DataTables.GetTextDataByID(297, language);
		m_itemName[(int)Category.BestCombo].Text = DataTables.GetTextDataByID(241, language);
		m_itemName[(int)Category.PerfectWave].Text = DataTables.GetTextDataByID(298, language);
		m_itemName[(int)Category.Score].Text = DataTables.GetTextDataByID(299, language);
		
		//根据玩家个数刷新交互界面
		for (int i=0; i<m_playerNum; i++)
		{
			// Offline there is one row and it shows no name.
			if (!Global.IsNetWork)
			{
				m_playerName[i].Text = string.Empty;
			}
			else if (i == 0)
			{
				m_playerName[i].Text = Global.NetworkPlay1Name;
			}
			else
			{
				m_playerName[i].Text = Global.NetworkPlay2Name;
			}
			
			// Without an active EndlessLevel, the number texts keep whatever they held before.
			if (EndlessLevel.Active)
			{
				m_itemText[i][(int)Category.Wave].Text = string.Empty + EndlessLevel.Active.m_wave[i];
				m_itemText[i][(int)Category.ElapsedTime].Text = GetTimeString(EndlessLevel.Active.m_time[i]);
				m_itemText[i][(int)Category.EnemyKilled].Text = string.Empty + EndlessLevel.Active.m_enemyKilledNumber[i];
				m_itemText[i][(int)Category.BossKilled].Text = string.Empty + EndlessLevel.Active.m_bossKilledNumber[i];
				m_itemText[i][(int)Category.BestCombo].Text = string.Empty + EndlessLevel.Active.m_bestCombo[i];
				m_itemText[i][(int)Category.PerfectWave].Text = string.Empty + EndlessLevel.Active.m_perfectWave[i];
				// The score is calculated on demand per player rather than read from a stored
				// field.
				m_itemText[i][(int)Category.Score].Text = string.Empty + EndlessLevel.Active.CalculateScore((EndlessLevel.PlayerIndex)i);
			}
		}
		
		//奖励和按钮
		m_rewardText.Text = DataTables.GetTextDataByID(301, language);
		// Gold is the level's gain plus the endless coin reward. Both rewards are credited to the
		// saved player info right here, so each Activate call credits them again.
		int goldReward = LevelInfo.GetGainGlod() + EndlessLevel.Active.GetCoinNumberReward();
		m_coinNumberText.Text = string.Empty + goldReward;
		int gemReward = LevelInfo.GetGemGain();
		m_gemNumberText.Text = string.Empty + gemReward;
		DataCache.CurrentPlayerInfo.AddGold(goldReward);
		DataCache.CurrentPlayerInfo.AddSilicon(gemReward);
		
		m_restartText.Text = DataTables.GetTextDataByID(302, language);
		m_quitText.Text = DataTables.GetTextDataByID(303, language);
		
		// Zero is not below zero, so the first UpdateLevelEnd subtracts deltaTime and then runs
		// ShowTitle.
		SetWaveEndWaitTime(0);		
	}
	
	public bool CheckWaveEndWaitOk()
	{
		// The test is strictly less than zero, so a wait of 0 still lasts one update.
		if (m_waveEndTimer < 0)
		{
			return true;
		}
		return false;
	}
	public void SetWaveEndWaitTime(float time)
	{
		m_waveEndTimer = time;		
	}
	
	public void UpdateWaveEndWaitTime()
	{
		// An infinite wait stays infinite until SetWaveEndWaitTime replaces it.
		if (m_waveEndTimer != Mathf.Infinity)
		{
			m_waveEndTimer -= Time.deltaTime;
		}
	}
	public void UpdateLevelEnd()
	{		
		UpdateWaveEndWaitTime();
		if (CheckWaveEndWaitOk())
		{
			// Set to false only by the two states that wait for input, so m_waveEndState stays on
			// them.
			bool continueToNext = true;
			switch(m_waveEndState)
			{
			case EndState.ShowTitle:
				if (UIGameManager.Active && UIGameManager.Active.WaveFinishedMusic)
				{
					AudioManager.PlayMusicOneShot(LevelInfo.Active.GetAudioSource(), UIGameManager.Active.WaveFinishedMusic);
				}
				m_title.SetActiveRecursively(true);
				m_titlePanel.BringIn();
				// Waits one second before showing the background and row labels.
				SetWaveEndWaitTime(1);
				break;
			case EndState.ShowCategory:
				m_bgPanel.SetActiveRecursively(true);
				for (int j=0; j<m_playerNum; j++)
				{
					// The player names appear now, while the stat numbers stay hidden until their
					// own states.
					m_playerName[j].gameObject.active = true;
				}
				m_items.SetActiveRecursively(true);
				SetWaveEndWaitTime(1);
				break;
			case EndState.ShowWave:
			case EndState.ShowTime:
			case EndState.ShowEnemyKilled:
			case EndState.ShowBossKilled:
			case EndState.ShowBestCombo:
			case EndState.ShowPerfectWave:
			case EndState.ShowScore:
				for (int i=0; i<m_playerNum; i++)
				{
					// The stat states follow ShowWave in the same order as Category, so a Show*
					// state less ShowWave is its Category index, e.g. ShowTime - ShowWave =
					// ElapsedTime. Reordering either enum breaks this.
					m_itemText[i][(int)m_waveEndState - (int)EndState.ShowWave].gameObject.active = true;
				}
				// Half a second between stat rows, so the seven rows take 3.5 s.
				SetWaveEndWaitTime(0.5f);
				break;
			case EndState.ShowRank:
				for (int i=0; i<m_playerNum; i++)
				{
					// GetRank's string names which child under the player's rank holder is shown.
					GameObject rank = m_playerRank[i].transform.FindChild(EndlessLevel.Active.GetRank((EndlessLevel.PlayerIndex)i)).gameObject;
					rank.active = true;
					Animation ani = rank.animation;
					string name = "Rank";
					if (ani && ani[name])
					{
						ani.Play(name);
						// With two players the wait is set once per player, so the second player's
						// value wins; for example, a 1.5 s clip gives 2.5 s.
						SetWaveEndWaitTime(ani[name].length + 1);
					}
					else
					{
						SetWaveEndWaitTime(2);
					}
				}
				break;
			case EndState.ShowRewards:
				m_rewardObject.SetActiveRecursively(true);
				// The screen waits here indefinitely; SkipReward jumps straight to ShowButtons
				// with a 0.2 s wait.
				SetWaveEndWaitTime(Mathf.Infinity);
				continueToNext = false;
				break;
			case EndState.ShowButtons:
				m_restartButton.SetActiveRecursively(true);
				m_restartFlagP1.active = false;
				m_restartFlagP2.active = false;
				
				m_quitButton.SetActiveRecursively(true);
				m_quitFlagP1.active = false;
				m_quitFlagP2.active = false;
				
				// ShowButtons is final, so the block below runs on every later call.
				SetWaveEndWaitTime(Mathf.Infinity);
				continueToNext = false;
				break;
			}
			if (continueToNext)
			{
				m_waveEndState++;
			}
		}
		
		if (Global.IsNetWork && m_waveEndState == EndState.ShowButtons && EndlessLevel.Active != null)
		{
			m_restartFlagP1.active = m_restartReady[0];
			m_restartFlagP2.active = m_restartReady[1];
			
			m_quitFlagP1.active = m_quitAlready[0];
			m_quitFlagP2.active = m_quitAlready[1];
			
			// Only the server starts the reload, and it checks again on each call while both flags
			// stay true.
			if (m_restartReady[0] && m_restartReady[1] && Network.isServer)
			{
				NetworkLevelLoad networkloadLevel = (NetworkLevelLoad)FindObjectOfType(typeof(NetworkLevelLoad));
				if (networkloadLevel)
				{
					networkloadLevel.OnStartLoadNetWorkGame();
				}
			}
		}
	}

	void SkipReward()
	{
		m_rewardObject.SetActiveRecursively(false);
		// Setting the state directly bypasses the ShowRewards step.
		m_waveEndState = EndState.ShowButtons;
		SetWaveEndWaitTime(0.2f);
	}

	void Restart()
	{
		if (Global.IsNetWork)
		{
			// A restart is refused once either player has asked to quit.
			if (m_quitAlready[1] || m_quitAlready[0])
			{
				return;
			}
			if (NetworkLevelLoad.ACTIVE)
			{
				// The server reports itself as player 0 and the client as player 1.
				NetworkLevelLoad.ACTIVE.CallReadyToRestart(Network.isServer?0:1);
			}	
		}
		else 
		{
			// When a post is due, the prompt loads the scene itself after OK or No, using
			// m_action.
			if(FacebookPost.NeedFacebookPost1405())
			{
				FacebookPost.m_action = FacebookPost.Action.LoadScene2;
				if (UIGameManager.Active)
				{
					UIGameManager.Active.ShowFacebookPost();
				}
			}
			else
			{
				Global.LoadScene2Level();
			}
		}
		
		
	}

	void Quit()
	{
		if (Global.IsNetWork)
		{			
			// The network quit is deferred in the same way, and the prompt's handler calls
			// QuitNetworkPlay.
			if(FacebookPost.NeedFacebookPost1405())
			{				
				FacebookPost.m_action = FacebookPost.Action.Enter_Store_Network;
				if (UIGameManager.Active)
				{
					UIGameManager.Active.ShowFacebookPost();
				}
			}
			else if (NetworkLevelLoad.ACTIVE)
			{
				NetworkLevelLoad.ACTIVE.QuitNetworkPlay();
			}				
		}
		else
		{
			if(FacebookPost.NeedFacebookPost1405())
			{				
				FacebookPost.m_action = FacebookPost.Action.Enter_Store;
				if (UIGameManager.Active)
				{
					UIGameManager.Active.ShowFacebookPost();
				}
			}
			else
			{
				Global.LoadScene(Global.ShopSceneName);
			}
		}
	}
	
	//秒传转换成时分秒，格式为00:00:00，如果99:59:59
	private string GetTimeString(int timeInSecond)
	{
		// For example, 3725 s gives 1 h, 2 min and 5 s, which formats as "01 : 02 : 05".
		int hour = timeInSecond / 3600;
		int minute = timeInSecond % 3600 / 60;
		int second = timeInSecond % 60;
		
		// Only the hours are clamped: 360000 s is 100 h and shows as "99 : 00 : 00".
		string hourString = (hour > 99)? "99" : ((hour < 10)?  ("0" + hour) : (string.Empty + hour));
		string minuteString = (minute < 10)? ("0" + minute) : (string.Empty + minute);
		string secondString = (second < 10)? ("0" + second) : (string.Empty + second);
		// For Arabic the parts are reversed, with seconds first.
		if(UICharacterSelect.LanguageType == TextDataEnum.ARABIC)
		{
			return secondString + " : " + minuteString + " : " + hourString;
		}		
		else
		{
			return hourString + " : " + minuteString + " : " + secondString;			
		}
		
	}
}
