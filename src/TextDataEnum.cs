// The text table's languages, in the order of Utility.LanguageId.
public enum TextDataEnum
{
    ENGLISH,
    CHINESE,
    KOREAN,
    TURKEY,
    ARABIC,
    CHINESE_TRA
}
