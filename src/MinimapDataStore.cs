/*
 * Keeps per-player minimap visibility for six entries, built from hide and force-display effects
 * reported by the battle buff store. The constructor subscribes to the game data stores' OnSetup,
 * and the first setup attaches OnChangeHideBuff to the BattleBuffEffectStore. Each buff change
 * then updates one flag of one source for one player. GetPlayerVisible and GetForcePlayerVisible
 * combine the four sources per player. Dispose removes both subscriptions and must come last, as
 * it clears the data store reference.
 */
using System;
using UnityEngine;
using ChaseGame.BattleBuffConstants;

public class MinimapDataStore : IMinimapDataStore, IDisposable
{
        private ByPlayer[] byPlayer;
        private IGameMainDataStores gameMainDataStores;
        /// <summary>
        /// Prevents a second buff subscription on repeated OnSetup and tells Dispose whether there
        /// is one to remove.
        /// </summary>
        private bool isSetUp;

        public float Size { get; private set; }
        public Vector3 Center { get; private set; }

        public MinimapDataStore(IGameMainDataStores iGMDS, IStageBoundData sbd)
        {
                isSetUp = false;
                // e.g. a stage 80 by 120 gives Size 60, half the larger side; Center stays at the
                // origin.
                Size = Mathf.Max(sbd.X, sbd.Z) * 0.5f; // 広い方を使う
                Center = Vector3.zero;
                gameMainDataStores = iGMDS;
                // Six slots; buff events and queries for entry numbers outside 0..5 are ignored or
                // answered with a default.
                byPlayer = new ByPlayer[6]; // エントリー最大数 (参照できない為ハードコーディング)
                for (int i = 0; i < byPlayer.Length; i++)
                {
                        byPlayer[i] = new ByPlayer();
                }
                gameMainDataStores.OnSetup += onSetUpGameMainDataStore;
        }

        private void onSetUpGameMainDataStore()
        {
                if (!isSetUp)
                {
                        var bb = gameMainDataStores.BattleBuffEffectStore;
                        bb.OnChangeHideBuff += OnChangeHideBuff;
                }
                isSetUp = true;
        }

        /// <summary>
        /// Unsubscribes from OnSetup first, then from the buff store only if setup had attached
        /// there.
        /// </summary>
        public void Dispose()
        {
                gameMainDataStores.OnSetup -= onSetUpGameMainDataStore;
                if (isSetUp)
                {
                        var bb = gameMainDataStores.BattleBuffEffectStore;
                        bb.OnChangeHideBuff -= OnChangeHideBuff;
                }
                gameMainDataStores = null;
        }

        /// <summary>
        /// A player is visible unless any source hides it; entries outside the range count as
        /// visible.
        /// </summary>
        public bool GetPlayerVisible(int entryNumber)
        {
                if (0 > entryNumber || entryNumber >= byPlayer.Length)
                {
                        return true;
                }
                return !byPlayer[entryNumber].IsHideEffect;
        }

        /// <summary>
        /// True when any source forces display, and entries outside the range are never forced.
        /// This flag is kept apart from hiding, so a player can be hidden and forced at once, and
        /// this store does not choose between them.
        /// </summary>
        public bool GetForcePlayerVisible(int entryNumber)
        {
                if (0 > entryNumber || entryNumber >= byPlayer.Length)
                {
                        return false;
                }
                return byPlayer[entryNumber].IsDisplayEffect;
        }

        /// <summary>
        /// The target is the player's entry number; out-of-range targets are dropped before any
        /// ByPlayer is touched.
        /// </summary>
        private void OnChangeHideBuff(BuffSource source, EffectHideType type, int target, float val)
        {
                if (0 > target || target >= byPlayer.Length)
                {
                        return;
                }

                byPlayer[target].RenewEffect(source, type, val);
        }

        private class ByPlayer
        {
                BuffValue bySkill;
                BuffValue byAbility;
                BuffValue byItem;
                BuffValue byArea;

                /// <summary>
                /// Sources are kept apart so that ending one source's effect does not cancel the
                /// same effect coming from another.
                /// </summary>
                public bool IsHideEffect { get { return bySkill.IsEffectHideIcon || byAbility.IsEffectHideIcon || byItem.IsEffectHideIcon || byArea.IsEffectHideIcon; } }
                public bool IsDisplayEffect { get { return bySkill.ForceDisplayMiniMap || byAbility.ForceDisplayMiniMap || byItem.ForceDisplayMiniMap || byArea.ForceDisplayMiniMap; } }

                public ByPlayer()
                {
                        bySkill = new BuffValue();
                        byAbility = new BuffValue();
                        byItem = new BuffValue();
                        byArea = new BuffValue();
                }

                /// <summary>
                /// A val above 0 turns the flag on, and 0 or below turns it off; e.g. SKILL with
                /// HIDE_MINIMAP_ICON at 1.0 sets bySkill.HideMiniMapIcon, and a later 0 clears it.
                /// Types or sources not listed here leave every flag as it was.
                /// </summary>
                public void RenewEffect(BuffSource source, EffectHideType type, float val)
                {
                        if (type == EffectHideType.HIDE_MINIMAP_ICON)
                        {
                                switch (source)
                                {
                                        case BuffSource.SKILL:
                                                bySkill.HideMiniMapIcon = 0 < val;
                                                break;
                                        case BuffSource.ABILITY:
                                                byAbility.HideMiniMapIcon = 0 < val;
                                                break;
                                        case BuffSource.ITEM:
                                                byItem.HideMiniMapIcon = 0 < val;
                                                break;
                                        case BuffSource.AREA:
                                                byArea.HideMiniMapIcon = 0 < val;
                                                break;
                                }
                        }
                        else if (type == EffectHideType.ALL_STEALTH)
                        {
                                switch (source)
                                {
                                        case BuffSource.SKILL:
                                                bySkill.AllStealth = 0 < val;
                                                break;
                                        case BuffSource.ABILITY:
                                                byAbility.AllStealth = 0 < val;
                                                break;
                                        case BuffSource.ITEM:
                                                byItem.AllStealth = 0 < val;
                                                break;
                                        case BuffSource.AREA:
                                                byArea.AllStealth = 0 < val;
                                                break;
                                }
                        }
                        else if (type == EffectHideType.DISPLAY_MINIMAP_ICON)
                        {
                                switch (source)
                                {
                                        case BuffSource.SKILL:
                                                bySkill.ForceDisplayMiniMap = 0 < val;
                                                break;
                                        case BuffSource.ABILITY:
                                                byAbility.ForceDisplayMiniMap = 0 < val;
                                                break;
                                        case BuffSource.ITEM:
                                                byItem.ForceDisplayMiniMap = 0 < val;
                                                break;
                                        case BuffSource.AREA:
                                                byArea.ForceDisplayMiniMap = 0 < val;
                                                break;
                                }
                        }
                }

                public class BuffValue
                {
                        /// <summary>
                        /// Hiding comes from either full stealth or icon hiding alone;
                        /// ForceDisplayMiniMap keeps its default false until a display event
                        /// arrives.
                        /// </summary>
                        public bool IsEffectHideIcon { get { return AllStealth || HideMiniMapIcon; } }
                        public bool AllStealth { get; set; }
                        public bool HideMiniMapIcon { get; set; }
                        public bool ForceDisplayMiniMap { get; set; }

                        public BuffValue()
                        {
                                AllStealth = false;
                                HideMiniMapIcon = false;
                        }
                }
        }
}
