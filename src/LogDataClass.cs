/*
 * Serializable data classes for logs and cabinet status: error entries, one play's statistics,
 * input counts, online update progress, test-mode settings, clock, storage and memory readings.
 * Apart from the three checks in OnlineUpdateStatus they have no behaviour. Field names become the
 * serialized keys, so renaming a field changes the output. Nested members that are created with
 * new start as empty objects rather than null.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// Three timestamps from different clock sources are kept as strings, next to Unity's log type and
/// the stack trace.
/// </summary>
[Serializable]
public class ErrorLog
{
	public string timestampNtp;
	public string timestampAvs;
	public string timestampLocal;
	public UnityEngine.LogType logType;
	public string message;
	public string stacktrace;
	public string scenes;
	public string tag;
	public string logHistory;
}

/// <summary>
/// One record per play. The trafic, latency and frameTime summaries use LogValue, the same type
/// NetworkingStatisticsEntity.Fix produces.
/// </summary>
[Serializable]
public class LocaPlayLogData
{
	public int modeSelect;
	public int sakasamaFloorId;
	public int matchingId;
	public string stageId;
	public int teamId;
	public int humanCount;
	public int entryNumber;
	public int firstHito;
	public int result;
	public int roleChangeCount;
	public int timeRemain;
	public float myTeamScore;
	public float rivalTeamScore;
	public int contributePoint;
	public bool isMvp;
	public int mvpEntryNumber;
	public int killCount;
	public int assistKillCount;
	public int downCount;
	public int downCountNonFullCharge;
	public float charge;
	public int keyPowerGetCount;
	public int chainCount;
	public float maxEscapeTime;
	public float dangerPoint;
	public string[] medals;
	public int exp;
	public int matchingRank;
	public int matchingPower;
	public int charaId;
	public int charaLv;
	public int mainSkillCount;
	public int subSkillCount;
	public int dashCount;
	public int shutterDestroy;
	public int shutterHit;
	public int chatCount;
	public int killGetter3ComboCount;
	public int escapeBlockCount;
	public int warpCount;
	public int jumpPointCount;
	public bool isAllChara;
	public int MainSkillToKillCount;
	public int MainAbilityCount;
	public int gachaSelect;
	public string gachaId;
	public int playCount;
	public int entryPlayCount;
	/// <summary>
	/// Unlike the nested members in the test-mode classes, this is not created here, so it stays
	/// null unless it is assigned.
	/// </summary>
	public CharacterModelCustomize modelCustomize;
	public int subSkillId;
	public int ability1;
	public int ability2;
	public int ability3;
	public string changeSingleTimestamp;
	public LogValue trafic;
	public LogValue latency;
	public LogValue frameTime;
}

/// <summary>
/// Unsigned counters of input operations per direction and axis, stored together with the game
/// start time.
/// </summary>
[Serializable]
public class OneGameIOCount
{
	public string gameStartTime;
	public uint AnalogStickOp_U;
	public uint AnalogStickOp_D;
	public uint AnalogStickOp_L;
	public uint AnalogStickOp_R;
	public uint JoyStickButtonOp;
	public uint TrackballOp_X;
	public uint TrackballOp_Y;
	public uint TrackballMv_X;
	public uint TrackballMv_Y;
}

[Serializable]
public class OnlineUpdateStatus
{
    public int status;
    public int progress;

    public bool IsExists()
    {
        // A status of zero means there is no update.
        return status != 0;
    }

    public bool IsDownloadFinsh()
    {
        // The threshold is 999, one below the 1000 that IsUpdateReady needs, so a progress of
        // exactly 999 counts as finished but not ready.
        return progress >= 999;
    }

    public bool IsUpdateReady()
    {
        // This is an exact match, so any value other than 1000 is not ready.
        return progress == 1000;
    }
}

[Serializable]
public class TestModeDataSound
{
	public int	volume;
	public int	volumeInAttractMode;
}

[Serializable]
public class TestModeDataGame
{
	public int shopClose;
	public int	shopCloseTime;
	public int	privateMatch;
	public int	matchCode;
	/// <summary>
	/// This field is capitalised, unlike its neighbours, and its serialized key is "Team".
	/// </summary>
	public int Team;
}

[Serializable]
public class TestModeDataCoin
{
	public int	freePlay;
	public int	coinSlot;
	public int	start;
	public int	continuation;
	public int	dressGacha;
	public int	dressGacha5;
}

[Serializable]
public class TestModeDataLang
{
	public int	gameModeLanguage;
	public int	testModeLanguage;
}

[Serializable]
public class TestModeDataBook
{
	public int	bookKeeping;
}

[Serializable]
public class TestModeDataClock
{
	public int	offsetTime;
}

[Serializable]
public class TestModeDataVirtualCoinPattern
{
	public int	basicRate;
	public int	balanceOfCredit;
	public int	timeService;
	public int	serviceValue;
	public int	serviceLimit;
	public int	serviceTimeStart;
	public int	serviceTimeEnd;
}

[Serializable]
public class TestModeDataVirtualCoin
{
	/// <summary>
	/// Both lists start empty rather than null, so a fresh object serializes and iterates without
	/// null checks.
	/// </summary>
	public List<TestModeDataVirtualCoinPattern>	pattern = new List<TestModeDataVirtualCoinPattern>();
	public List<int> schedules = new List<int>();
}

[Serializable]
public class ClockValue
{
	/// <summary>
	/// Each clock is stored both as a number and as a string form.
	/// </summary>
	public ulong	timeLocal;
	public ulong	timeNtp;
	public ulong	timeServer;
	public string	timeLocalStr;
	public string	timeNtpStr;
	public string	timeServerStr;
	public int		localOffset;
	public int		gmtOffset;
}

[Serializable]
public class StrageInfo
{
	/// <summary>
	/// All three sizes are in bytes.
	/// </summary>
	public ulong	total;		    // [byte]
	public ulong	user_free;	    // [byte] アプリ使用可能な格納可能サイズ
	public ulong	free;         // [byte] 格納可能サイズ
};

[Serializable]
public class StragesValue
{
	/// <summary>
	/// All four StrageInfo entries are created up front, so none is null.
	/// </summary>
	public StrageInfo c = new StrageInfo();
	public StrageInfo d = new StrageInfo();
	public StrageInfo e = new StrageInfo();
	public StrageInfo f = new StrageInfo();
};

[Serializable]
public class MemoryStatus
{
	public string	bootTime;
	public string	timing;
	public int		SendCount;
	public long		AllocatedMemoryForGraphicsDriver;
	public long		MonoHeapSize;
	public long		MonoUsedSize;
	public long		TotalAllocatedMemory;
	public long		TotalReservedMemory;
	public long		TotalUnusedReservedMemory;

	public uint		avs_sz_bytes;
	// 空き領域の合計[バイト数]
	public uint		avs_total_free_block_size;
	// 最大の空きブロックサイズ[バイト数]
	public uint		avs_free_block_size;
	// 最小の空きブロックサイズ[バイト数]
	public uint		avs_minimize_free_block_size;
	// 確保した回数
	public uint		avs_alloc_count;
	// 解放した回数
	public uint		avs_free_count;
	// 確保に失敗した最大のサイズ
	public uint		avs_max_alloc_size;
}

/// <summary>
/// Combines every test-mode section, clock and storage reading into one object, with every nested
/// section created up front.
/// </summary>
[Serializable]
public class TestModeData
{
	public uint		sendCount;
	public string	zzzRomText;
	public string	icccInfo;
	public TestModeDataSound sound = new TestModeDataSound();
	public TestModeDataGame game = new TestModeDataGame();
	public TestModeDataCoin coin = new TestModeDataCoin();
	public TestModeDataLang lang = new TestModeDataLang();
	public TestModeDataBook book = new TestModeDataBook();
	public TestModeDataClock clock = new TestModeDataClock();
	public TestModeDataVirtualCoin virtualCoin = new TestModeDataVirtualCoin();
	public ClockValue clockValue = new ClockValue();
	public StragesValue stragesValue = new StragesValue();
}

[Serializable]
public class Win10ActLogStatus
{
	/// <summary>
	/// The last generation time is kept both as a number and as a string.
	/// </summary>
	public uint lastGenerateTime;
	public string lastGenerateTimeStr;
	public uint count;
}
