/*
 * Holds the settings of Sakasama mode: seven rule slots, each with a rule ID, rate and status,
 * plus CPU levels and enemy ID sets per entry number. The constructor fills these from master data
 * only when the user's selected mode is Sakasama; otherwise the floor ID stays 0 and
 * IsSakasamaMode is false. Rule statuses start as DISABLE and change through SetRuleStatus, which
 * calls OnChangeRuleStatus on a real change. They reach clients as one byte per slot through the
 * world snapshot methods.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 逆さま塔制御専用のデータストア
/// </summary>
public class SakasamaDataStore : ISakasamaDataStore
{
	private IGameMainDataStores gameMainDataStores;		// 外部参照用
    private int[] type;
    private float[] rate;
    private ISakasamaDataStore.RULE_STATUS[] status;
    private int friendsCPULv;
    private int enemyCPULv;
    /// <summary>
    /// Enemy IDs per entry number, six entries; null outside Sakasama mode, or for an entry whose
    /// group had no numbers.
    /// </summary>
    private List<int>[] enemyIDSet;

	public bool IsSakasamaMode {				// 逆さま塔モードかどうか
		get { return 0 != SakasamaFloorID; }
	}

    /// <summary>
    /// 闘う人数：自分を含む
    /// </summary>
    public int TeamMemberNum { get; set; }

    /// <summary>
    /// ルーム内に入ってきたプレイヤーの人数
    /// </summary>
    public int JoinPlayer { get; set; } = 3;

    /// <summary>
    /// 利用階層
    /// </summary>
    public int SakasamaFloorID { get; set; }	// 0:逆さまモードでない

    /// <summary>
    /// チェイサーが鬼か？
    /// </summary>
    public bool IsChaserStart { get; set; }

    /// <summary>
    /// 階層での特殊要因モード
    /// </summary>
    public ChaseGame.SakasamaTowerParam.SPECIAL_TYPE SakasamaSpecialMode { get; set; }

    /// <summary>
    /// CanvasのRuleに反映させるコールバック
    /// </summary>
    public Action<int, float, ISakasamaDataStore.RULE_STATUS> OnChangeRuleStatus { get; set; }


    public SakasamaDataStore( IGameMainDataStores iGMDS )
	{
		gameMainDataStores = iGMDS;								// 外部参照用
        type = new int[7];
        rate = new float[7];
        status = new ISakasamaDataStore.RULE_STATUS[7];

        friendsCPULv = 0;
        enemyCPULv = 0;

		if(ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize.SelectMode == ChaseGame.GameConstants.Mode.Sakasama) {
			SakasamaFloorID = ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize.SelectFloorID;
			var sakasamaConf = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData( SakasamaFloorID );

            TeamMemberNum = MatchingConfig.GetMatchMemberCount();

			IsChaserStart = sakasamaConf.isChaser;
            SakasamaSpecialMode = sakasamaConf.specialMode; 

            // Reads at most seven rules and stops early when the config has fewer; slots whose
            // rule ID is 0 stay empty.
            for(int i = 0; i < 7; ++i)
            {
                if(sakasamaConf.ruleType.Length <= i)
                    break;
                int ruleID = sakasamaConf.ruleType[i];
                if(ruleID == 0)
                    continue;
                float v = sakasamaConf.ruleValue[i];
                SetRule(i, ruleID, v);
            }
			enemyIDSet = new List<int>[6];
            SetCpuLv(sakasamaConf.friendCPULevel, sakasamaConf.enemyCPULevel, sakasamaConf.enemySet);
        }
		return;
	}

    public void SetRule(int index, int id, float rate)
    {
        
        this.type[index] = id;
        this.rate[index] = rate;
        // A newly set rule starts disabled.
        this.status[index] = ISakasamaDataStore.RULE_STATUS.DISABLE;
    }

    public int GetRuleID(int index)
    {
        if(index < 0 || this.type.Length <= index)
            return 0;

        return this.type[index];
    }

    public float GetRuleRate(int index)
    {
        if(index < 0 || this.rate.Length <= index)
            return 0f;

        return this.rate[index];
    }

    public bool IsSetRule(int id)
    {
        return Array.Exists(this.type, (x) => { return x == id; });
    }

    public ISakasamaDataStore.RULE_STATUS GetRuleStatus(int index)
    {
        if(index < 0 || this.status.Length <= index)
            return ISakasamaDataStore.RULE_STATUS.DISABLE;

        return this.status[index];
    }

    public void SetRuleStatus(int index, ISakasamaDataStore.RULE_STATUS status)
    {
        // The callback receives the slot's rule ID and rate. It runs only when the status differs,
        // and before the new status is stored.
        if(this.status[index] != status)
        {
            CallbackUtil.InvokeSafety(this.OnChangeRuleStatus, this.type[index], this.rate[index], status);
        }
        this.status[index] = status;
    }

    public bool IsCheckRuleActive(int id)
    {
        for(int i = 0; i < 7; ++i)
        {
            // The first ACTIVE slot with this ID decides; an inactive slot with the same ID does
            // not count.
            if(this.type[i] == id && this.status[i] == ISakasamaDataStore.RULE_STATUS.ACTIVE)
                return true; 
        }
        return false;
    }

    public float CheckRuleRate(int id)
    {
        for(int i = 0; i < 7; ++i)
        {
            if(this.type[i] == id && this.status[i] == ISakasamaDataStore.RULE_STATUS.ACTIVE)
                return this.rate[i]; 
        }
        // Returns 0 when no slot with this ID is active.
        return 0f;
    }

	public void SetCpuLv(int FriendsCPULv, int EnemyCPULv, string enemySet)
	{
        friendsCPULv = FriendsCPULv;
        enemyCPULv = EnemyCPULv;
		// Groups are separated by commas and IDs within a group by spaces, and a group's position
		// is its entry number. For example, "3 5,,7" gives entry 0 {3, 5}, entry 1 null and entry
		// 2 {7}. Tokens that are not integers are skipped.
		if(!string.IsNullOrEmpty(enemySet)) {
			var t = enemySet.Split(',');
			int i = 0;
			foreach(var f in t) {
				var a = f.Split(' ');
				var l = new List<int>();
				foreach(var b in a) {
					int ii = 0;
					if(int.TryParse(b, out ii))
						l.Add(ii);
				}
				if(l.Count > 0)
					enemyIDSet[i] = l;
				else
					enemyIDSet[i] = null;
				i++;
			}
		}
	}

    public int GetFriendsCpuLv()
    {
		return friendsCPULv;
	}

    public int GetEnemyCpuLv()
    {
		return enemyCPULv;
	}

    public List<int> GetEnemySet( int entryNumber )
    {
		if(entryNumber < 0 || entryNumber >= 6)	// エントリ番号が範囲外ならnull
			return null;
		if(enemyIDSet == null)
			return null;
		return enemyIDSet[entryNumber];			// エントリ番号の敵IDセットを返す
	}



	/// <summary>
	/// ClientApply 全員者の回数の状態を状態を見る
	/// </summary>
	/// <param name="index"></param>
	/// <param name="status"></param>
	public void ClientApplyWorldSnapShot( int index, byte status ) {
		if(false == this.IsSakasamaMode)
			return;
		// Unlike SetRuleStatus, this does not call OnChangeRuleStatus.
		this.status[index] = (ISakasamaDataStore.RULE_STATUS)status;
	}

	/// <summary>
	/// ServerCollect
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public byte ServerCollectWorldSnapShot( int index ) {
		// Outside Sakasama mode, every slot is sent as 0.
		if(false == this.IsSakasamaMode)
			return 0;
		return (byte)status[index];
	}

	public void Dispose() {
		OnChangeRuleStatus = null;
	}
}
