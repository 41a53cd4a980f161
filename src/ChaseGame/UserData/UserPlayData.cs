/*
 * Holds a player's play record: play and login counts, last build and location, terms acceptance,
 * matching rank and experience, recent contribution points, play counts per event, and floor
 * progress in a tower mode. Event play counts are one decimal digit per event in a string, indexed
 * by the enum value. Floor status lives in a list indexed by master floor id minus one. Reads and
 * writes of floor status only honour ids up to the configured enableLastFloorId, and the
 * tower/floor overloads first turn their pair into a floor id through master data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame.UserData
{
public class UserPlayData : BaseXrpcUseSingleData<PlayData>
{
    public override string DataTypeName { get; } = "UserPlayData";
    protected override int LatestVersion { get; } = 230725;

    public int PlayCount => m_userData.playCount;

    /// <summary>
    /// Always false, whatever the stored data.
    /// </summary>
    public bool IsFirstPlay => false;

    public string LastPlaySoftIdCode => m_userData.lastPlaySoftIdCode;
    public string LastPlayLocationId => m_userData.lastPlayLocationId;

    /// <summary>
    /// Keeps each event count a single digit. IncrementEventPlayCount never stores a value of 9 or
    /// more, so a count of 8 stays 8.
    /// </summary>
    private const int c_eventPlayCountMax = 9;

    public UserPlayData()
    {
        SetDefaultData();
    }

    public void IncrementPlayCount()
    {
        m_userData.playCount++;
    }

    public void SetPlayLastBuildVersion(string version)
    {
        m_userData.lastPlaySoftIdCode = version;
    }

    public void SetPlayLastLocationId(string locationId)
    {
        m_userData.lastPlayLocationId = locationId;
    }

    /// <summary>
    /// Stored as text and parsed back by GetLastLoginDate.
    /// </summary>
    public void SetLastLoginDate(DateTimeOffset timestamp)
    {
        m_userData.lastLoginDate = timestamp.ToString();
    }
    public DateTimeOffset GetLastLoginDate()
    {
        // Null or empty text gives MinValue. SetDefaultData does not set this field.
        if (string.IsNullOrEmpty(m_userData.lastLoginDate))
        {
            return DateTimeOffset.MinValue;
        }
        return DateTimeOffset.Parse(m_userData.lastLoginDate);
    }

    /// <summary>
    /// With a streak of 3, a continued login makes it 4 and may raise the maximum. A broken streak
    /// resets to 1 because today's login counts.
    /// </summary>
    public void IncrementLoginCount(bool isContinue)
    {
        m_userData.totalLoginCount++;

        if (isContinue)
        {
            m_userData.continueLoginCount++;
        }
        else
        {
            m_userData.continueLoginCount = 1;
        }

        m_userData.maxContinueLoginCount =
            Math.Max(m_userData.maxContinueLoginCount, m_userData.continueLoginCount);
    }

    public uint GetLoginCount()
    {
        return m_userData.totalLoginCount;
    }

    public uint GetContinueLoginCount()
    {
        return m_userData.continueLoginCount;
    }

    public uint GetMaxContinueLoginCount()
    {
        return m_userData.maxContinueLoginCount;
    }

    public override void SetDefaultData()
    {
        m_userData = new PlayData();
        m_userData.playCount = 0;
        m_userData.acceptVersion = 0;
        m_userData.lastPlaySoftIdCode = "";
        m_userData.eventPlayCount = "";
        // Aging mode starts at rank 9 instead of 1.
        if (OBLAZAAgingPlayManager.EnableAging)
        {
            m_userData.MatchingRank = 9;
        }
        else
        {
            m_userData.MatchingRank = 1;
        }
        m_userData.MatchExp = 50;
        m_userData.ContributePointHistory = new List<int>();
        m_userData.SakasamaFloorStatus = new List<int>();
        m_userData.SakasamaLastSelect = 1;
    }

    public void IncrementEventPlayCount(Event eventEnum)
    {
        int currentCount = GetEventPlayCount(eventEnum);

        currentCount++;

        if (currentCount >= c_eventPlayCountMax)
        {
            return;
        }
        SetEventPlayCount(eventEnum, currentCount);
    }
    public int GetEventPlayCount(Event eventEnum)
    {
        int num = 0;
        // With the string "302", event 1 reads '0' and gives 0. Event 5 lies past the end and also
        // gives 0.
        if (m_userData.eventPlayCount.Length > (int)eventEnum)
        {
            num = int.Parse(m_userData.eventPlayCount[(int)eventEnum].ToString());
        }
        else
        {
            num = 0;
        }

        return num;
    }
    private void SetEventPlayCount(Event eventEnum, int setNum)
    {
        //値がない場合に0の文字を追加する
        if (m_userData.eventPlayCount.Length  < (int)eventEnum +1 )
        {
            // Pads with '0' up to the event's index. For example "3" with event 2 becomes "300"
            // before that position is set.
            for (int i = m_userData.eventPlayCount.Length; i < ((int)eventEnum + 1); i++)
            {
                m_userData.eventPlayCount = m_userData.eventPlayCount + "0";
            }
        }
        char[] counts = m_userData.eventPlayCount.ToCharArray();
        // Turns the number into a single digit character, which holds because callers stay below
        // 9.
        counts[(int)eventEnum] = (char)('0' + setNum);
        m_userData.eventPlayCount = new string(counts);
    }

    public bool IsNeverAccept()
    {
        // An acceptVersion of 0, the default, means no terms have been accepted.
        return m_userData.acceptVersion == 0;
    }

    public bool IsAcceptTOS(int version)
    {
        return m_userData.acceptVersion == version;
    }

    public void AcceptTOS(int version)
    {
        m_userData.acceptVersion = version;
    }



    public GameConstants.MatchingRank MatchingRank
    {
        get { return (GameConstants.MatchingRank)m_userData.MatchingRank; }
    }

    public int MatchExp
    {
        get { return m_userData.MatchExp; }
    }

    public void SetMatchingRank(GameConstants.MatchingRank rank, int exp)
    {
        m_userData.MatchingRank = (int)rank;
        m_userData.MatchExp = exp;
    }

    /// <summary>
    /// S2以上だったらリーグ切替
    /// </summary>
    public GameConstants.MatchingRank UpdateSRank(int pointBorder)
    {
        // Ranks below S2 come back unchanged and are not written. From S2 up, a border of 0 or
        // league points below the border force S2. Points at or above the border keep the rank.
        // Either way the result is saved.
        GameConstants.MatchingRank rank = this.MatchingRank;
        if (rank >= GameConstants.MatchingRank.S2)
        {
            int league_pt = UserLeagueData.CalcLeaguePoint(rank, this.MatchExp);
            if ((pointBorder == 0) || (league_pt < pointBorder))
            {
                rank = GameConstants.MatchingRank.S2;
            }

            // ※引数のポイント境界値以上ならそのまま※
            // Sランク行った後連勝でGOLD,PLに突入して其処から負けた場合にSに落とさないようにする為の措置
            m_userData.MatchingRank = (int)rank;
        }
        return rank;
    }

    public void AddContributePointHistory(int cp)
    {
        m_userData.ContributePointHistory.Add(cp);

        // Keeps at most 15 entries: adding the 16th brings the count to 16, and the oldest is
        // removed.
        while (m_userData.ContributePointHistory.Count >= 16)
        {
            m_userData.ContributePointHistory.RemoveAt(0);
        }
    }

    public int GetContributePointAverage()
    {
        int sum = 0;
        int avecount = 0;
        // Averages at most the three newest entries, newest first, using integer division. For
        // example 10, 20 and 25 give 55 / 3 = 18. An empty history returns 0.
        for (int i = this.m_userData.ContributePointHistory.Count - 1; i >= 0; i--)
        {
            sum += m_userData.ContributePointHistory[i];
            avecount++;
            if (avecount >= 3)
            {
                break;
            }
        }
        if (avecount == 0)
        {
            return 0;
        }
        return sum / avecount;
    }

    public void SetSakasamaFloorStatus(int towerID, int floorNumber, GameConstants.SakasamaFloorStatus status)
    {
        // Tower and floor numbers are 1-based. Non-positive values, or a pair unknown to master
        // data, are ignored.
        if (towerID < 1 || floorNumber < 1) { return; }
        SakasamaTowerParam sakasamaTower = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(towerID, floorNumber);
        if (sakasamaTower == null) { return; }

        int enableLastFloorId = SystemDataManager.Instance.GameConfigSakasama.enableLastFloorId;
        if (sakasamaTower.id <= enableLastFloorId)
        {
            SetSakasamaFloorStatus(sakasamaTower.id, status);
        }
    }

    public void SetSakasamaFloorStatus(int floorID, GameConstants.SakasamaFloorStatus status)
    {
        int enableLastFloorId = SystemDataManager.Instance.GameConfigSakasama.enableLastFloorId;
        if (floorID <= enableLastFloorId)
        {
            // Pads with zeros so index floorID - 1 exists. An empty list and floor 3 become [0, 0,
            // status].
            while (m_userData.SakasamaFloorStatus.Count < floorID)
            {
                m_userData.SakasamaFloorStatus.Add(0);
            }
            m_userData.SakasamaFloorStatus[floorID - 1] = (int)status;
        }
    }


    public GameConstants.SakasamaFloorStatus GetSakasamaFloorStatus(int floorID)
    {
        int enableLastFloorId = SystemDataManager.Instance.GameConfigSakasama.enableLastFloorId;
        // Floors beyond the enabled limit, or never stored, read as NO_CHALLENGE.
        if (floorID > enableLastFloorId) { return GameConstants.SakasamaFloorStatus.NO_CHALLENGE; }

        if (floorID > m_userData.SakasamaFloorStatus.Count) { return GameConstants.SakasamaFloorStatus.NO_CHALLENGE; }
        return (GameConstants.SakasamaFloorStatus)m_userData.SakasamaFloorStatus[floorID - 1];
    }
    public GameConstants.SakasamaFloorStatus GetSakasamaFloorStatus(int towerID, int floorNumber)
    {
        if (towerID < 1 || floorNumber < 1) { return GameConstants.SakasamaFloorStatus.NO_CHALLENGE; }
        SakasamaTowerParam sakasamaTower = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(towerID, floorNumber);
        if (sakasamaTower == null) { return GameConstants.SakasamaFloorStatus.NO_CHALLENGE; }

        return GetSakasamaFloorStatus(sakasamaTower.id);
    }
    public int GetSakasamaReachFloorNumber(int towerID)
    {
        if (towerID < 1) { return 0; }

        // Starts at floor 1 of the tower and steps through master floor ids one at a time. It
        // stops at the first floor that is outside this tower, not stored, beyond the enabled
        // limit, or not above NO_CHALLENGE. It returns the last floor number passed, or 0 if floor
        // 1 fails.
        SakasamaTowerParam sakasamaTower = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(towerID, 1);
        int num = 0;

        int enableLastFloorId = SystemDataManager.Instance.GameConfigSakasama.enableLastFloorId;
        while (sakasamaTower != null
            && sakasamaTower.towerID == towerID
            && m_userData.SakasamaFloorStatus.Count >= sakasamaTower.id
            && sakasamaTower.id <= enableLastFloorId
            && m_userData.SakasamaFloorStatus[sakasamaTower.id - 1] > (int)GameConstants.SakasamaFloorStatus.NO_CHALLENGE)
        {
            num = sakasamaTower.floorNumber;
            sakasamaTower = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(sakasamaTower.id + 1);
        }
        return num;
    }

    public int GetSakasamaLastChallenge()
    {
        int enableLastFloorId = SystemDataManager.Instance.GameConfigSakasama.enableLastFloorId;
        // A stored selection beyond the enabled limit falls back to 1.
        if (m_userData.SakasamaLastSelect > enableLastFloorId) { return 1; }
        return m_userData.SakasamaLastSelect;
    }
    public void SetSakasamaLastChallenge(int floorID)
    {
        SakasamaTowerParam sakasamaTower = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(floorID);
        int enableLastFloorId = SystemDataManager.Instance.GameConfigSakasama.enableLastFloorId;
        // An unknown id above the limit stores the limit. When master data knows the floor, its id
        // is written last and replaces that clamp. An unknown id within the limit leaves the
        // stored value unchanged.
        if (floorID > enableLastFloorId)
        {
            m_userData.SakasamaLastSelect = enableLastFloorId;
        }
        if (sakasamaTower != null)
        {
            m_userData.SakasamaLastSelect = sakasamaTower.id;
        }
    }

    /// <summary>
    /// Data whose type name differs is ignored. Otherwise the updater's result replaces all current
    /// data.
    /// </summary>
    public override void LoadData(JALTEDOR.OblazaXrpcModuleTypes.UserJsonData data)
    {
        if (data.datatype == DataTypeName)
        {
            m_userData = PlayDataUpdater.Update(data.version, data.jsondata);
        }
    }
}
}
