using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the program afresh through the example's host, with its own save folder and
// the stand-ins answering as they do by default.
public abstract class GameTest : IDisposable
{
    protected StringWriter Output = new StringWriter();
    protected Host Host;

    protected GameTest()
    {
        TextWriter output = TextWriter.Synchronized(Output);
        Console.SetOut(output);
        Engine.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
        Application.platform = RuntimePlatform.Android;
        DataCache.CurrentPlayerInfo = PlayerInfo.Load();
        UICharacterSelect.LanguageType = TextDataEnum.ENGLISH;
        UICharacterSelect.SelectCharacterType = StriveEnums.CharacterType.Assault;
        Global.IsNetWork = false;
        Network.isServer = false;
        FacebookPost.m_action = FacebookPost.Action.None;
        FacebookPost.postFlag = false;
        GooglePlayStore.Paid = false;
        GooglePlayStore.BillingSupported = 1;
        GameServer.MTStatus = "5";
        GameServer.DNStatus = "5";
        Device.NetworkReachable = true;
        Host = new Host(output);
    }

    // A script that threw is only logged by the engine; it fails the test.
    public void Dispose()
    {
        Assert.DoesNotContain("Exception", Output.ToString());
    }

    protected PlayerInfo Player
    {
        get { return DataCache.CurrentPlayerInfo; }
    }

    protected void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Execute(line);
        }
    }

    protected string Text(string path)
    {
        GameObject go = Host.Resolve(path);
        return go.active ? go.GetComponent<SpriteText>().Text : null;
    }

    protected bool Active(string path)
    {
        return Host.Resolve(path).active;
    }

    // Runs frames until the condition holds, as a player waits for the servers to answer.
    protected void RunUntil(Func<bool> condition)
    {
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Host.Run(1);
        }
        Assert.True(condition());
    }

    protected string Screen()
    {
        Output.GetStringBuilder().Clear();
        Host.Execute("screen");
        return Output.ToString();
    }

    protected void OpenShop(int gold, int gems)
    {
        Player.AddGold(gold);
        Player.AddSilicon(gems);
        Do("load Shop", "run 2");
    }

    protected void SendToListener(string method, string value)
    {
        GameObject.Find("NativeCodeListener").SendMessage(method, value);
    }
}
