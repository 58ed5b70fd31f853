namespace StriveEnums
{
    // HARD_1..HARD_6 and SOFT_1..SOFT_6 are the indexes of the shop's bank list; the others lie
    // outside it.
    public enum BankButtonType
    {
        HARD_1,
        HARD_2,
        HARD_3,
        HARD_4,
        HARD_5,
        HARD_6,
        SOFT_1,
        SOFT_2,
        SOFT_3,
        SOFT_4,
        SOFT_5,
        SOFT_6,
        EXCHANGE,
        ANTI_EXCHANGE,
        BACK,
        NONE
    }

    public enum CharacterType
    {
        Assault,
        Sniper,
        Heavy
    }
}
