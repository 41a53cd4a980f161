/*
 * Keeps a per-player speed rate that is driven by area buffs. Once the data stores signal setup,
 * it listens to speed-up buff changes and records only area-sourced common-speed values per entry
 * number. Value returns the stored rate. The store's dispose signal removes every handler this
 * class added.
 */
using ChaseGame;
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

public class SpeedrateByAreaEffect : ISpeedrateNonMultiplayUpJudgement
{

    private class ByPlayer
    {

        const float SPEED_RATE_DEFAULT = 1f;
        public float SpeedRate { get; private set; }

        public ByPlayer()
        {
            this.SpeedRate = SPEED_RATE_DEFAULT;
        }

        public void RenewSpeedRate(float val)
        {
            // The buff value is an offset from 1, and the result is floored at 0: 0.2 gives 1.2,
            // while -1.5 gives -0.5, which is raised to 0.
            this.SpeedRate = Mathf.Max(1f + val, 0);
        }

    }

    private IGameMainDataStores gameMainDataStores;
    private ByPlayer[] byPlayers;

    public SpeedrateByAreaEffect(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
        // Six fixed slots are indexed by entry number, and each starts at a rate of 1.
        this.byPlayers = new ByPlayer[6];

        for (int i = 0; i < byPlayers.Length; i++)
        {
            this.byPlayers[i] = new ByPlayer();
        }
        // With no data stores, no events are hooked and every rate stays at 1.
        if (this.gameMainDataStores != null)
        {
            this.gameMainDataStores.OnSetup += OnSetUpGameMainDataStore;
            this.gameMainDataStores.OnDispose += OnDisposeGameMainDataStore;
        }
    }

    public void Dispose()
    {
        this.byPlayers = null;
        this.gameMainDataStores = null;
    }

    public float Value(int entryNumber)
    {
        ByPlayer tempPlayer = GetByPlayer(entryNumber);
        return (tempPlayer != null) ? tempPlayer.SpeedRate : 0f;
    }

    private ByPlayer GetByPlayer(int entryNumber)
    {
        return byPlayers[entryNumber];
    }

    void OnSetUpGameMainDataStore()
    {
        IBattleBuffDataStore battleBuffDataStore = this.gameMainDataStores.BattleBuffEffectStore;
        battleBuffDataStore.OnChangeSpeedUpBuff += this.OnTriggerEnterPlayer;

    }

    void OnDisposeGameMainDataStore()
    {
        IBattleBuffDataStore battleBuffDataStore = this.gameMainDataStores.BattleBuffEffectStore;
        battleBuffDataStore.OnChangeSpeedUpBuff -= this.OnTriggerEnterPlayer;

        this.gameMainDataStores.OnSetup -= OnSetUpGameMainDataStore;
        this.gameMainDataStores.OnDispose -= OnDisposeGameMainDataStore;
    }

    void OnTriggerEnterPlayer(BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectSpeedUpType type, int entryNumber, float val)
    {
        // Any other source or speed type leaves the stored rate unchanged.
        if (source == BattleBuffConstants.BuffSource.AREA && type == BattleBuffConstants.EffectSpeedUpType.COMMON_SPEED)
        {
            ByPlayer tempPlayer = GetByPlayer(entryNumber);
            if (tempPlayer != null)
            {
                tempPlayer.RenewSpeedRate(val); 
            }
        }
    }
}
