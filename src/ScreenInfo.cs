/*
 * Shows one message at a time on the SpriteText beside it and hides it three seconds after the
 * last AddInfo; a new message replaces the old text and restarts the count.
 */
using UnityEngine;

/// <summary>
/// A short message shown on screen for a few seconds.
/// </summary>
public class ScreenInfo : MonoBehaviour
{
    public static ScreenInfo Active;
    private SpriteText m_text;
    private float m_timer;

    void Awake()
    {
        Active = this;
        m_text = GetComponent<SpriteText>();
        m_text.Hide(true);
    }

    void Update()
    {
        if (m_timer > 0)
        {
            m_timer -= Time.deltaTime;
            if (m_timer <= 0)
            {
                m_text.Hide(true);
            }
        }
    }

    public static void AddInfo(string info)
    {
        // Until a ScreenInfo has woken, messages are dropped.
        if (Active)
        {
            Active.m_text.Text = info;
            Active.m_text.Hide(false);
            Active.m_timer = 3.0f;
        }
    }
}
