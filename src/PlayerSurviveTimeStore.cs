/*
 * Tracks, on the server, each player's longest unbroken time alive while holding the Getter role.
 * The constructor subscribes to phase, role and down events, and Dispose removes them. The
 * handlers record whether the current phase counts and whether each player's role counts.
 * OnServerFixedUpdate adds the fixed step for counted players who are not down, a down resets the
 * running timer, and only the longest run is reported. Clients receive that best value through
 * ClientSetTime.
 */
using ChaseGame;
using UnityEngine;

/// <summary>
/// 生存時間共有
/// </summary>
public class PlayerSurviveTimeStore : IPlayerSurviveTimeStore
{
    private ByPlayer[] byPlayers;
    /// <summary>
    /// False until the first phase change arrives, so nothing is counted before then.
    /// </summary>
    private bool isOkPhase;

    // ダウン状態の確認とイベント登録解除に必要
    private IGameMainDataStores gameMainDataStores;

    /// <summary>
    /// 初期化
    /// </summary>
    public PlayerSurviveTimeStore(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;

        byPlayers = new ByPlayer[iGMDS.BattleTeamStore.Members.Length];
        for (int i = 0; i < byPlayers.Length; ++i)
        {
            byPlayers[i] = new ByPlayer();
        }

        {
            var l = iGMDS.PhaseStore;
            l.OnChange += onChangePhase;
        }

        {
            var s = iGMDS.BattleTeamStore;
            s.OnServerChangeTeamRole += onChangeRole;
        }

        {
            var s = iGMDS.BattleTeamStore;
            s.OnDown += onDown;
        }
    }

    public void Dispose()
    {
        if (gameMainDataStores != null)
        {
            {
                var l = gameMainDataStores.PhaseStore;
                l.OnChange -= onChangePhase;
            }

            {
                var s = gameMainDataStores.BattleTeamStore;
                s.OnServerChangeTeamRole -= onChangeRole;
            }

            {
                var s = gameMainDataStores.BattleTeamStore;
                s.OnDown -= onDown;
            }

            gameMainDataStores = null;
        }
    }


    // サーバーで呼ぶ
    public void OnServerFixedUpdate()
    {
        if (isOkPhase)
        {
            for (int i = 0; i < byPlayers.Length; ++i)
            {
                var bp = byPlayers[i];
                if (bp.IsOkRole)
                {
                    // Players who are down are skipped, so time spent down never counts.
                    if (!gameMainDataStores.BattleTeamStore.Member(i).IsDown)
                    {
                        bp.AddTime(Time.fixedDeltaTime);
                    }
                }
            }
        }
    }

    public float GetTime(int entryNumber)
    {
        // Returns the best run, not the one in progress.
        return byPlayers[entryNumber].MaxTime;
    }

    public void ClientSetTime(int entryNumber, float time)
    {
        byPlayers[entryNumber].SetMaxTime(time);
    }






    // ---------------------------イベント:

    private void onChangePhase(GameMainPhaseDefine.Phase beforePhase, GameMainPhaseDefine.Phase afterPhase)
    {
        switch (afterPhase)
        {
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
                isOkPhase = true;
                break;
            default:
                isOkPhase = false;
                break;
        }
    }

    private void onChangeRole(IBattleTeamStore iBTS)
    {
        for (int i = 0; i < byPlayers.Length; ++i)
        {
            var bp = byPlayers[i];
            var m = iBTS.Member(i);
            // Roles are re-read for every entry on each change, and only Getter counts.
            bp.IsOkRole = m.Role == GameConstants.Role.Getter;
        }
    }


    /// <summary>
    /// Only the downed entry's running timer is reset; its best run is kept.
    /// </summary>
    private void onDown(int killerEN, int targetEN, int downRemain)
    {
        // 倒されたら、倒された人がタイマーリセットされます
        byPlayers[targetEN].Reset();
    }




    private class ByPlayer
    {
        private float _timer;
        private float _maxTimer;

        public bool IsOkRole { get; set; }

        public float MaxTime
        {
            get { return _maxTimer; }
        }

        /// <summary>
        /// Example: 40 s alive, then a down, then 25 s alive leaves MaxTime at 40; it rises again
        /// only once the new run passes 40.
        /// </summary>
        public void AddTime(float dt)
        {
            _timer += dt;
            if (_maxTimer < _timer)
            {
                _maxTimer = _timer;
            }
        }

        public void Reset()
        {
            _timer = 0;
        }

        public void SetMaxTime(float time)
        {
            // Never lowers the best value, so a smaller client update is ignored.
            if (_maxTimer < time)
            {
                _maxTimer = time;
            }
        }
    }
}
