/*
 * Serializable credit save record of remaining credits and coins, paseli, modes and game state.
 */
using System;

[Serializable]
public struct UJKCreditSaveData
{
    public int remain_credit;
    public int remain_coin;
    public int extra_paseli;
    public CreditSaveGameMode game_mode;
    public CreditSaveGachaMode gacha_mode;
    public string game_state;
}
