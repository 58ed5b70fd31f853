/*
 * The player's info is loaded once, when DataCache is first used.
 */
using UnityEngine;

public class DataCache
{
    public static PlayerInfo CurrentPlayerInfo = PlayerInfo.Load();
}
