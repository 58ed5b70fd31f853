/*
 * Drives the game from typed commands. The constructor registers the scenes, starts GameServer
 * with a URL from Global, loads scene 0 and steps two frames. Execute then turns each line into
 * input, device state, level statistics or a scene load. Frames move only through Run or
 * Engine.Step, in steps of FrameTime, so after most actions Host runs a few frames to let the
 * scripts react. Buttons and Screen print each object by the path PathOf builds, and Tap finds the
 * object again with Resolve, which reads that same path form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The engine's part of running the game: it starts the game-server stand-in, loads the first
/// scene, runs frames at a fixed step and turns typed lines into taps, keys and application events.
/// </summary>
public class Host
{
    /// <summary>
    /// Each frame that Run steps moves the engine on by this many seconds. The 0.1 s in Help is
    /// written out separately and must be kept in step with it.
    /// </summary>
    public const float FrameTime = 0.1f;
    private TextWriter m_out;
    /// <summary>
    /// The level instance that EndLevel last ended. Ending that same instance again is refused, but
    /// a freshly loaded level is a new instance and can be ended.
    /// </summary>
    private EndlessLevel m_endedLevel;

    public Host(TextWriter output)
    {
        m_out = output;
        // The scenes are registered before the first load, which asks for scene 0.
        Scenes.Register();
        GameServer.Start(Global.ServerRockPayGetUrl);
        Application.LoadLevel(0);
        // Two steps follow the load, just as after the load and network commands, so the scene has
        // run frames before the first command is read.
        Engine.Step(FrameTime);
        Engine.Step(FrameTime);
    }

    public const string Help =
        "screen                  the texts on screen\n" +
        "buttons                 the buttons that can be tapped\n" +
        "tap PATH                tap a button (a number in the path picks a list item)\n" +
        "run [N]                 run N frames of 0.1 s (default 1)\n" +
        "key NAME                hold Escape, Home or Menu for one frame\n" +
        "pause | resume | quit   the application is paused, resumed or quit\n" +
        "offline | online        the phone loses or finds its network\n" +
        "end W T E B C P [G M]   end the level: waves, seconds, enemies, bosses, best combo,\n" +
        "                        perfect waves, and gold and gems picked up\n" +
        "load SCENE              load EndlessLevel or Shop\n" +
        "network                 play the endless level as the server of a network game\n" +
        "peer ready | peer quit  the other player of the network game restarts or quits";

    public void Execute(string line)
    {
        // Runs of spaces are dropped, so "run   5" means run 5. Command words are matched exactly,
        // case included.
        string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        switch (words[0])
        {
            case "help": m_out.WriteLine(Help); break;
            case "screen": Screen(); break;
            case "buttons": Buttons(); break;
            case "tap": Tap(words.Length > 1 ? words[1] : string.Empty); break;
            // int.Parse throws on a word that is not a number. Execute does not catch it, so
            // Program reports it as "cannot do that".
            case "run": Run(words.Length > 1 ? int.Parse(words[1]) : 1); break;
            case "key":
                // The key name is matched ignoring case, so escape and Escape both work. The key
                // is held for exactly one Run frame and released after it.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                Input.SetKey(key, true);
                Run(1);
                Input.SetKey(key, false);
                break;
            case "pause": Engine.Pause(true); break;
            case "resume": Engine.Pause(false); break;
            case "quit": Application.Quit(); break;
            case "offline": Device.NetworkReachable = false; break;
            case "online": Device.NetworkReachable = true; break;
            case "end": EndLevel(words); break;
            case "load":
                // A negative SceneIndex means no scene of that name is registered. Otherwise two
                // frames let the new scene start.
                if (Engine.SceneIndex(words[1]) < 0)
                {
                    m_out.WriteLine("no scene " + words[1]);
                    break;
                }
                Application.LoadLevel(words[1]);
                Run(2);
                break;
            case "network":
                // Both flags are set before the load. EndlessLevel.GetCoinNumberReward reads them,
                // and for the server it pays on player 1's score.
                Global.IsNetWork = true;
                Network.isServer = true;
                Application.LoadLevel(Global.EndlessSceneName);
                Run(2);
                break;
            case "peer":
                // Any word other than "ready", or no word at all, counts as the other player
                // quitting. Index 1 in m_quitAlready is the second player.
                if (words.Length > 1 && words[1] == "ready")
                {
                    NetworkLevelLoad.ACTIVE.CallReadyToRestart(1);
                }
                else
                {
                    EndlessLevel.Active.m_levelEnd.m_quitAlready[1] = true;
                }
                Run(1);
                break;
            default: m_out.WriteLine("unknown command; type help"); break;
        }
    }

    public void Run(int frames)
    {
        // Stops early once the engine has quit. Each frame also waits 5 ms of real time, so "run
        // 10" takes at least 50 ms.
        for (int i = 0; i < frames && !Engine.HasQuit; i++)
        {
            Engine.Step(FrameTime);
            Thread.Sleep(5);
        }
    }

    // Stands in for play: the level's statistics for player 1, then the level ends.
    private void EndLevel(string[] words)
    {
        // Numbers not given stay 0 and words past the eighth are ignored. So "end 5 300 40 2 12 3"
        // leaves gold and gems at 0.
        int[] n = new int[8];
        for (int i = 1; i < words.Length && i <= 8; i++)
        {
            n[i - 1] = int.Parse(words[i], CultureInfo.InvariantCulture);
        }
        EndlessLevel level = EndlessLevel.Active;
        if (!level || level == m_endedLevel)
        {
            m_out.WriteLine("no level is being played");
            return;
        }
        m_endedLevel = level;
        // Only player 1's slot, index 0, is filled. With m_star 0, the example above scores 5·1000
        // + 40·10 + 2·500 + 12·20 + 3·300 = 7540, which is rank C; the time does not count.
        level.m_wave[0] = n[0];
        level.m_time[0] = n[1];
        level.m_enemyKilledNumber[0] = n[2];
        level.m_bossKilledNumber[0] = n[3];
        level.m_bestCombo[0] = n[4];
        level.m_perfectWave[0] = n[5];
        LevelInfo.m_gainGold = n[6];
        LevelInfo.m_gainGem = n[7];
        // This opens the results screen, which EndlessLevel.Update then drives on each later
        // frame. No frames are stepped here, so a "run" is needed to see it.
        level.EndLevel();
    }

    private void Tap(string path)
    {
        GameObject target = Resolve(path);
        UIButton button = target ? target.GetComponent<UIButton>() : null;
        // A button that is inactive or off the screen cannot be tapped. While UI input is locked,
        // the tap is refused and nothing changes.
        if (!button || !Visible(target))
        {
            m_out.WriteLine("no button to tap at " + path);
        }
        else if (UIManager.instance && UIManager.instance.IsInputLocked())
        {
            m_out.WriteLine("input is locked");
        }
        else
        {
            button.Tap();
            // Three frames let the handler, and any change of screen it causes, run before the
            // next command.
            Run(3);
        }
    }

    public static GameObject Resolve(string path)
    {
        // Only objects without a parent count as roots. Each root named by the first part is tried
        // in turn, and the first whose whole path resolves wins. A numeric part picks the child at
        // that index, and an index past the last child ends the search for that root.
        string[] parts = path.Split('/');
        foreach (GameObject root in Engine.Objects)
        {
            if (root.transform.parent != null || root.name != parts[0])
            {
                continue;
            }
            Transform current = root.transform;
            for (int i = 1; i < parts.Length && current != null; i++)
            {
                int index;
                if (int.TryParse(parts[i], out index))
                {
                    current = index < current.childCount ? current.GetChild(index) : null;
                }
                else
                {
                    current = current.FindChild(parts[i]);
                }
            }
            if (current != null)
            {
                return current.gameObject;
            }
        }
        return null;
    }

    private void Screen()
    {
        // A SpriteText with visible text wins. An object whose text is empty or hidden is printed
        // as <sprite> only if it has a PackedSprite that is not hidden.
        foreach (GameObject go in Engine.Objects)
        {
            if (!Visible(go))
            {
                continue;
            }
            SpriteText text = go.GetComponent<SpriteText>();
            PackedSprite sprite = go.GetComponent<PackedSprite>();
            if (text && !text.IsHidden() && text.Text.Length > 0)
            {
                m_out.WriteLine(PathOf(go) + ": " + text.Text);
            }
            else if (sprite && !sprite.IsHidden())
            {
                m_out.WriteLine(PathOf(go) + ": <sprite>");
            }
        }
    }

    private void Buttons()
    {
        foreach (GameObject go in Engine.Objects)
        {
            if (Visible(go) && go.GetComponent<UIButton>())
            {
                m_out.WriteLine("tap " + PathOf(go));
            }
        }
    }

    // Shown: active, and standing on the 960 x 640 screen.
    private static bool Visible(GameObject go)
    {
        float x = 0;
        float y = 0;
        // Local positions are summed up the parent chain with no rotation or scale, and the bounds
        // are inclusive. A child at x 100 under a parent at x 450 sits at 550 and is not visible.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            x += t.localPosition.x;
            y += t.localPosition.y;
        }
        return go.active && x >= -480 && x <= 480 && y >= -320 && y <= 320;
    }

    // A child whose name its siblings share is named by its index.
    private static string PathOf(GameObject go)
    {
        Transform parent = go.transform.parent;
        if (parent == null)
        {
            return go.name;
        }
        int index = 0;
        int same = 0;
        // index is the child's place among all its siblings, which is what GetChild in Resolve
        // expects. same counts every child with that name, this one included, so two siblings
        // named Item_Pbp_Gold get paths ending /0 and /1.
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i) == go.transform)
            {
                index = i;
            }
            if (parent.GetChild(i).name == go.name)
            {
                same++;
            }
        }
        return PathOf(parent.gameObject) + "/" + (same > 1 ? index.ToString() : go.name);
    }
}
