/*
 * Copies one player's result into a BattleStatusView, scaling charge and assist values by one
 * tenth and flooring survive time, or zeroes every stat when no result is given.
 */
using UnityEngine;
using TMPro;

namespace ChaseGame
{
    public static class BattleStatusViewSupport
    {
        public static void Apply(this BattleStatusView view, IResultPlayerInfo personalResult)
        {
            if (!view) { return; }
            if (personalResult != null)
            {
                view.ChainCount = personalResult.ChainCount;
                // Float division keeps the tenth: 395 becomes 39.5, shown as "39.5".
                view.ChargeAmount = personalResult.ChargedKeyPower / 10.0f;
                view.DownCount = personalResult.DownCount;
                // Truncates to whole seconds, e.g. 59.9 shows as 59.
                view.EscapeDuration = Mathf.FloorToInt(personalResult.MaxSurviveTime);
                view.AssistKillCount = personalResult.AssistKillCount / 10.0f;
                view.KillCount = personalResult.KillGetterCount;
            }
            else
            {
                // These zeros equal a fresh view's initial values, so the setters leave the labels
                // unchanged until Start redraws them.
                view.ChainCount = 0;
                view.ChargeAmount = 0.0f;
                view.DownCount = 0;
                view.EscapeDuration = 0;
                view.AssistKillCount = 0;
                view.KillCount = 0;
            }
        }
    }
}
