// Stand-in for the EZ GUI user-interface plug-in: texts and sprites keep their text and visibility
// for real (the example prints them), screen placement, panels, scroll lists, the input lock and
// position animations that run on the frame loop. PackedSprite carries the game's own
// AnimatePositionFinish / PositionFinish.
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    public enum Anchor_Pos
    {
        Middle_Left,
        Middle_Center,
        Middle_Right
    }

    // Every glyph is this wide on screen.
    public const float GlyphWidth = 10.0f;

    private string m_text = string.Empty;
    private bool m_hidden;
    public Anchor_Pos Anchor = Anchor_Pos.Middle_Center;

    public string Text
    {
        get { return m_text; }
        set { m_text = value ?? string.Empty; }
    }

    public float TotalScreenWidth
    {
        // Here the width is the text length times a fixed glyph width, so "ABC" gives 30; EZ GUI's
        // SpriteText measures each character of its font.
        get { return m_text.Length * GlyphWidth; }
    }

    public void Hide(bool hide)
    {
        m_hidden = hide;
    }

    public bool IsHidden()
    {
        return m_hidden;
    }
}

public class PackedSprite : MonoBehaviour
{
    private bool m_hidden;
    public Vector2 ImageSize;

    // The game's own: set when a position animation of this sprite has finished.
    public bool AnimatePositionFinish = true;

    public void Hide(bool hide)
    {
        m_hidden = hide;
    }

    public bool IsHidden()
    {
        return m_hidden;
    }

    public void PositionFinish(EZAnimation anim)
    {
        AnimatePositionFinish = true;
    }
}

public class EZScreenPlacement : MonoBehaviour
{
    public Vector3 screenPos;
    public Transform relativeObject;

    public void PositionOnScreen(Vector3 pos)
    {
        screenPos = pos;
        transform.localPosition = pos;
    }
}

public class UIPanel : MonoBehaviour
{
    public void BringIn()
    {
        // Here BringIn only activates the panel; EZ GUI's UIPanel plays its bring-in transition.
        gameObject.SetActiveRecursively(true);
    }
}

public class UIScrollList : MonoBehaviour
{
    private List<GameObject> m_items = new List<GameObject>();

    public void ClearList(bool destroy)
    {
        foreach (GameObject item in m_items)
        {
            item.transform.parent = null;
            if (destroy)
            {
                Destroy(item);
            }
        }
        m_items.Clear();
    }

    public void AddItem(GameObject item)
    {
        item.transform.parent = transform;
        m_items.Add(item);
    }
}

public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    private bool m_inputLocked;

    void Awake()
    {
        instance = this;
    }

    public void LockInput()
    {
        m_inputLocked = true;
    }

    public void UnlockInput()
    {
        m_inputLocked = false;
    }

    public bool IsInputLocked()
    {
        return m_inputLocked;
    }
}

public abstract class EZAnimation
{
    public enum ANIM_MODE
    {
        FromTo
    }

    public enum EASING_TYPE
    {
        Linear
    }

    public delegate void CompletionDelegate(EZAnimation anim);
    public delegate float Interpolator(float time, float start, float delta, float duration);

    internal static List<EZAnimation> s_running = new List<EZAnimation>();

    public static Interpolator GetInterpolator(EASING_TYPE type)
    {
        return (time, start, delta, duration) => start + delta * time / duration;
    }

    // Advances by one frame; false once finished.
    internal abstract bool Step(float deltaTime);
}

public class AnimatePosition : EZAnimation
{
    private GameObject m_subject;
    private Vector3 m_start;
    private Vector3 m_delta;
    private Interpolator m_interpolator;
    private float m_duration;
    private float m_wait;
    private float m_time;
    private CompletionDelegate m_startDelegate;
    private CompletionDelegate m_finishDelegate;

    public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
    {
        AnimatePosition anim = new AnimatePosition();
        anim.m_subject = sub;
        anim.m_start = begin;
        anim.m_delta = new Vector3(dest.x - begin.x, dest.y - begin.y, dest.z - begin.z);
        anim.m_interpolator = interp;
        anim.m_duration = dur;
        anim.m_wait = delay;
        anim.m_startDelegate = startDel;
        anim.m_finishDelegate = del;
        sub.transform.localPosition = begin;
        // A new position animation of an object takes the place of the one it had.
        EZAnimation.s_running.RemoveAll(a => a is AnimatePosition && ((AnimatePosition)a).m_subject == sub);
        EZAnimator.Run(anim);
        return anim;
    }

    internal override bool Step(float deltaTime)
    {
        if (!m_subject)
        {
            return false;
        }
        if (m_wait > 0)
        {
            m_wait -= deltaTime;
            return true;
        }
        if (m_time == 0 && m_startDelegate != null)
        {
            m_startDelegate(this);
        }
        m_time += deltaTime;
        float t = m_time < m_duration ? m_time : m_duration;
        m_subject.transform.localPosition = new Vector3(m_interpolator(t, m_start.x, m_delta.x, m_duration), m_interpolator(t, m_start.y, m_delta.y, m_duration), m_interpolator(t, m_start.z, m_delta.z, m_duration));
        if (m_time < m_duration)
        {
            return true;
        }
        if (m_finishDelegate != null)
        {
            m_finishDelegate(this);
        }
        return false;
    }
}

// Runs the animations once a frame; made on the first animation and kept across scene loads.
public class EZAnimator : MonoBehaviour
{
    private static EZAnimator s_instance;

    internal static void Run(EZAnimation anim)
    {
        if (!s_instance)
        {
            GameObject go = new GameObject("EZAnimator");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<EZAnimator>();
        }
        EZAnimation.s_running.Add(anim);
    }

    void Update()
    {
        foreach (EZAnimation anim in EZAnimation.s_running.ToArray())
        {
            if (!anim.Step(Time.deltaTime))
            {
                EZAnimation.s_running.Remove(anim);
            }
        }
    }
}
