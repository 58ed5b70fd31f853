/*
 * Checks the end-of-level screen and what its buttons lead to by sending text commands to the
 * example's host, then reading the texts and active flags of named objects. The "end" command
 * passes the level statistics, and frames are run until each reveal step becomes active. Taps on
 * Restart and Quit then go through the post dialog, the network ready flags or a scene load. A few
 * tests call static helpers directly to check score, rank, post, loading-icon and language
 * decisions without the screen.
 */
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    private const string End = "EndlessLevel/LevelEnd/";

    // Ends the level and waits for the reward, then skips it to the buttons.
    private void EndAndSkipReward(string statistics)
    {
        Do("end " + statistics);
        RunUntil(() => Active(End + "Reward"));
        Do("tap " + End + "Reward");
    }

    [Fact]
    public void ResultsScreen_RevealsEachStepInOrderAndPaysTheSavedReward()
    {
        // The time argument is in seconds: 3725 is 1 h 2 min 5 s, which the screen shows as "01 :
        // 02 : 05".
        Do("end 12 3725 340 4 57 3 1500 7", "run 2");
        Assert.Equal("MISSION COMPLETED", Text(End + "Title_MissionCompleted"));
        // Right after the end only the title shows; Text returns null for an inactive object, so
        // the row titles are still hidden.
        Assert.Null(Text(End + "Titles/Text_Waves"));
        RunUntil(() => Active(End + "Titles"));
        Assert.Equal("WAVES", Text(End + "Titles/Text_Waves"));
        // The statistics come one by one, in the order of the categories.
        string[] rows = { "Waves", "Time", "EnemiesKilled", "BossKilled", "BestCombo", "PerfectWaves", "Score" };
        string[] values = { "12", "01 : 02 : 05", "340", "4", "57", "3", "19440" };
        for (int i = 0; i < rows.Length; i++)
        {
            RunUntil(() => Active(End + "Player1/Number_" + rows[i]));
            Assert.Equal(values[i], Text(End + "Player1/Number_" + rows[i]));
            // Each row is checked before the next appears: the following row must still be
            // inactive when this one shows.
            Assert.True(i == rows.Length - 1 || !Active(End + "Player1/Number_" + rows[i + 1]));
        }
        RunUntil(() => Active(End + "Player1_Rank/B"));
        // These statistics earn rank B, and the S rank object stays hidden.
        Assert.False(Active(End + "Player1_Rank/S"));
        RunUntil(() => Active(End + "Reward"));
        Assert.Equal("3444", Text(End + "Reward/Icon_Money/Text"));
        Assert.Equal("7", Text(End + "Reward/Icon_Rocks/Text"));
        // Restart only appears once the reward is tapped away, and its P1 ready flag stays off
        // outside network play.
        Assert.False(Active(End + "Button_Restart"));
        Do("tap " + End + "Reward");
        Assert.False(Active(End + "Reward"));
        Assert.Equal("RESTART", Text(End + "Button_Restart/Text"));
        Assert.False(Active(End + "Button_Restart/P1"));
        // Reading the save back from disk shows that the reward was written, not only held in
        // memory.
        PlayerInfo saved = PlayerInfo.Load();
        Assert.Equal(3444, saved.GetRealGold());
        Assert.Equal(7, saved.GetRealSilicon());
    }

    [Fact]
    public void TimeString_CapsHoursAndIsReversedInArabic()
    {
        UICharacterSelect.LanguageType = TextDataEnum.ARABIC;
        // 360061 seconds is 100 h 1 min 1 s; the hours are capped at 99 and in Arabic the three
        // parts are reversed, giving "01 : 01 : 99".
        Do("end 1 360061 0 0 0 0");
        RunUntil(() => Active(End + "Player1/Number_Time"));
        Assert.Equal("01 : 01 : 99", Text(End + "Player1/Number_Time"));
        Assert.Equal("الوقت", Text(End + "Titles/Text_Time"));
    }

    [Fact]
    public void ScoreAndRank_FollowTheStatisticsAndTheDifficulty()
    {
        // Sets player one's statistics directly on the running level and asks it for score, rank
        // and reward without ending the level.
        EndlessLevel level = EndlessLevel.Active;
        level.m_wave[0] = 10;
        level.m_enemyKilledNumber[0] = 100;
        level.m_bossKilledNumber[0] = 2;
        level.m_bestCombo[0] = 50;
        level.m_perfectWave[0] = 5;
        Assert.Equal(14500, level.CalculateScore(EndlessLevel.PlayerIndex.P1));
        // With 5 perfect waves the rank is C; 7 gives B, a star of 1 or 2 lifts it to A, and 12
        // waves then reach S.
        Assert.Equal("C", level.GetRank(EndlessLevel.PlayerIndex.P1));
        Assert.Equal(1450, level.GetCoinNumberReward());
        level.m_perfectWave[0] = 7;
        Assert.Equal("B", level.GetRank(EndlessLevel.PlayerIndex.P1));
        level.m_star = 1;
        Assert.Equal("A", level.GetRank(EndlessLevel.PlayerIndex.P1));
        level.m_star = 2;
        Assert.Equal("A", level.GetRank(EndlessLevel.PlayerIndex.P1));
        level.m_wave[0] = 12;
        Assert.Equal("S", level.GetRank(EndlessLevel.PlayerIndex.P1));
    }

    [Fact]
    public void SRank_PlaysItsAnimationAndRestartAsksForAPostFirst()
    {
        // These statistics earn an S rank, and that makes a post due.
        EndAndSkipReward("45 5400 900 9 120 10");
        Assert.Equal("Rank", Host.Resolve(End + "Player1_Rank/S").GetComponent<Animation>().m_playing);
        Do("tap " + End + "Button_Restart");
        // Restart does not reload at once: it records the pending action and opens the post
        // dialog, whose text is uppercased.
        Assert.Equal(FacebookPost.Action.LoadScene2, FacebookPost.m_action);
        Assert.Equal("GREAT! I'VE GOT AN S RANK IN STAGE POWER PLANT ZC1405'S EASY LEVEL!", Text("UIGameManager/FacebookPost/describe_TEXT"));
        EndlessLevel before = EndlessLevel.Active;
        // Confirming posts the text in normal case with the download link, then carries out the
        // pending restart and clears the action.
        Do("tap UIGameManager/FacebookPost/Post/OK");
        Assert.Contains("[facebook] post: Great! I've got an S rank", Output.ToString());
        Assert.Contains("Join me by download here: " + Global.postLink, Output.ToString());
        Assert.True(EndlessLevel.Active != before);
        Assert.Equal(FacebookPost.Action.None, FacebookPost.m_action);
    }

    [Fact]
    public void Quit_WithAPostDue_NoSkipsThePostAndOpensTheShop()
    {
        EndAndSkipReward("45 5400 900 9 120 10");
        Do("tap " + End + "Button_Quit");
        Do("tap UIGameManager/FacebookPost/Post/No", "run 2");
        Assert.DoesNotContain("[facebook] post", Output.ToString());
        Assert.Equal("Shop", Application.loadedLevelName);
    }

    [Fact]
    public void RestartAndQuit_WithoutAPost_LoadTheLevelAndTheShop()
    {
        // Low statistics make no post due, so Restart reloads the level at once and Quit goes
        // straight to the shop.
        EndAndSkipReward("2 60 10 0 3 0");
        EndlessLevel before = EndlessLevel.Active;
        Do("tap " + End + "Button_Restart");
        Assert.True(EndlessLevel.Active != before);
        Assert.Equal(FacebookPost.Action.None, FacebookPost.m_action);
        EndAndSkipReward("2 60 10 0 3 0");
        Do("tap " + End + "Button_Quit", "run 2");
        Assert.Equal("Shop", Application.loadedLevelName);
    }

    [Fact]
    public void NetworkRestart_ShowsReadyFlagsAndTheServerReloadsOnceBothAreReady()
    {
        // The "network" command makes this two-player play, so the screen also fills the Player2
        // column.
        Do("network");
        EndAndSkipReward("5 300 40 0 8 1");
        Assert.Equal("PLAYER 2", Text(End + "Player2/Name_Player"));
        Do("tap " + End + "Button_Restart");
        // Tapping Restart marks only the local player as ready; the level reloads once the peer
        // reports ready too, and network play continues.
        Assert.True(Active(End + "Button_Restart/P1"));
        Assert.False(Active(End + "Button_Restart/P2"));
        EndlessLevel before = EndlessLevel.Active;
        Do("peer ready", "run 2");
        Assert.True(EndlessLevel.Active != before);
        Assert.True(Global.IsNetWork);
    }

    [Fact]
    public void NetworkRestart_IsRefusedOnceAPlayerQuit_AndQuitLeavesNetworkPlay()
    {
        Do("network");
        EndAndSkipReward("5 300 40 0 8 1");
        // Once the peer quits, its flag shows on Quit and tapping Restart no longer marks anyone
        // ready; quitting then ends network play.
        Do("peer quit");
        Assert.True(Active(End + "Button_Quit/P2"));
        Do("tap " + End + "Button_Restart");
        Assert.False(Active(End + "Button_Restart/P1"));
        Do("tap " + End + "Button_Quit", "run 2");
        Assert.False(Global.IsNetWork);
        Assert.Equal("Shop", Application.loadedLevelName);
    }

    [Fact]
    public void PostDecisions()
    {
        // The post flag forces a post with the fixed wave-50 text, and the check uses the flag up.
        FacebookPost.postFlag = true;
        Assert.True(FacebookPost.NeedFacebookPost());
        Assert.Equal("Final Fury is so exciting! I've conquered wave 50 in stage Sector 503!", FacebookPost.m_postContent);
        Assert.False(FacebookPost.postFlag);
        // Without the flag, a post is due only right after a win, and the text then carries the
        // current wave, 0 here.
        Global.isJustWin = false;
        Assert.False(FacebookPost.NeedFacebookPost());
        Global.isJustWin = true;
        Assert.True(FacebookPost.NeedFacebookPost());
        Assert.Contains("conquered wave 0 ", FacebookPost.m_postContent);
        Global.isJustWin = false;
        // The ruin variant needs the flag when there was no win; the 1405 variant is not due here.
        Assert.False(FacebookPost.NeedFacebookPostRuin());
        FacebookPost.postFlag = true;
        Assert.True(FacebookPost.NeedFacebookPostRuin());
        Assert.False(FacebookPost.NeedFacebookPost1405());
    }

    [Fact]
    public void LoadingIcon_IsKeptAcrossALoadOfSceneOneOnly()
    {
        // Scene 1 is the shop: the loading icon from that load survives it, but loading scene two
        // leaves none.
        Global.LoadScene(Global.ShopSceneName);
        Do("run 2");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Single(Object.FindObjectsOfType(typeof(LoadingIcon)));
        Global.LoadScene2Level();
        Do("run 2");
        Assert.Empty(Object.FindObjectsOfType(typeof(LoadingIcon)));
    }

    [Fact]
    public void Language_IsEnglishUnlessTheGameHasThePhonesLanguage()
    {
        // Korean is chosen only while the game has Korean text; each of the two Chinese system
        // languages maps to its own id.
        Application.systemLanguage = SystemLanguage.Korean;
        Assert.Equal(Utility.LanguageId.Korean, Utility.GetLanguage());
        Global.m_HaveLanguageKo = false;
        Assert.Equal(Utility.LanguageId.English, Utility.GetLanguage());
        Global.m_HaveLanguageKo = true;
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        Assert.Equal(Utility.LanguageId.Chinese, Utility.GetLanguage());
        Application.systemLanguage = SystemLanguage.ChineseTraditional;
        Assert.Equal(Utility.LanguageId.ChineseTra, Utility.GetLanguage());
        Application.systemLanguage = SystemLanguage.English;
    }
}
