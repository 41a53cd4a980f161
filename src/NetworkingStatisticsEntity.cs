/*
 * Gathers latency and received-length samples into two StatisticsValue accumulators. Fix snapshots
 * their max, average, median and mode into the Trafic and Latency properties. Call the Add methods
 * first, then Fix. Dispose sets the accumulators to null, so any later Add, Clear or Fix call
 * throws NullReferenceException.
 */
using System;

/// <summary>
/// プレイ通信IO量/レイテンシ情報取得、計算システム
/// </summary>
public class NetworkingStatisticsEntity : IDisposable
{
	private StatisticsValue latency;
	private StatisticsValue trafic;

	//============================================================
	public NetworkingStatisticsEntity()
	{
		latency = new StatisticsValue (100, 5);
		trafic = new StatisticsValue (100, 5);
	}

	public void Dispose()
	{
		latency = null;
		trafic = null;
	}

	public void ClearLatency()
	{
		latency.Clear ();
	}

	public void AddLatency( long tickTime )
	{
		if (tickTime <= 0)
			return;
		// Ticks are 100 ns each, so 10000 ticks make one millisecond, e.g. 25,000,000 ticks gives
		// 2500 ms; values that are zero or negative are skipped above.
		int ms = (int)(tickTime/10000); // 100ns =>  ms
		latency.Add (ms);
	}

	public void AddRecvLength( long recvLength )
	{
		if (recvLength <= 0)
			return;
		trafic.Add ((int)recvLength);
	}

	public void Fix()
	{
		// Each call builds new LogValue objects, so snapshots taken earlier keep their values.
		Trafic = new LogValue (){
			max = trafic.max,
			ave = trafic.ave,
			med = trafic.med,
			mod = trafic.mod,
		};
		Latency = new LogValue () {
			max = latency.max,
			ave = latency.ave,
			med = latency.med,
			mod = latency.mod,
		};
	}

	public LogValue Trafic
	{
		get; set;
	}

	public LogValue Latency
	{
		get; set;
	}
}
