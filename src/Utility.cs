/*
 * Chooses the UI language from the device's system language. It returns English unless that
 * language is a supported one and its Global availability flag is set.
 */
using UnityEngine;
[AddComponentMenu("CustomUI/Utility")]
public class Utility
{
    public enum LanguageId
    {
        English,
        Chinese,
        Korean,
        Turkey,
        Arabic,
        ChineseTra
    }

    public static Utility.LanguageId GetLanguage() 
    {
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            if (Global.m_HaveLanguageKo)
                return LanguageId.Korean;
            else
                return LanguageId.English;
        }
        else if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            // Both the generic and the simplified Chinese system settings land in this branch.
            if (Global.m_HaveLanguageCh)
                return LanguageId.Chinese;
            else
                return LanguageId.English;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            // Traditional Chinese reuses the Chinese flag, so one flag enables both Chinese
            // variants.
            if (Global.m_HaveLanguageCh)
                return LanguageId.ChineseTra;
            else
                return LanguageId.English;
        }
        else if (Application.systemLanguage == SystemLanguage.Turkish)
        {
            if (Global.m_HaveLanguageTu)
                return LanguageId.Turkey;
            else
                return LanguageId.English;
        }
        else if (Application.systemLanguage == SystemLanguage.Arabic)
        {
            if (Global.m_HaveLanguageAr)
                return LanguageId.Arabic;
            else
                return LanguageId.English;
        }
        else
        {
            // Every other system language falls back to English.
            return LanguageId.English;
        }
    }
}
