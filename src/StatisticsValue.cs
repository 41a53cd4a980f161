using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Statistics over the last <c>capacity</c> samples: maximum, average, median and mode. The mode is
/// taken over classes <c>step</c> wide (a value counts for the lower bound of its class).
/// </summary>
public class StatisticsValue
{
    private readonly int capacity;
    private readonly int step;
    private readonly Queue<int> values = new Queue<int>();

    public StatisticsValue(int capacity, int step)
    {
        this.capacity = capacity < 1 ? 1 : capacity;
        this.step = step < 1 ? 1 : step;
    }

    public void Clear() { values.Clear(); }

    public void Add(int value)
    {
        values.Enqueue(value);
        while (values.Count > capacity) values.Dequeue();
    }

    public int max => values.Count == 0 ? 0 : values.Max();

    public int ave => values.Count == 0 ? 0 : (int)(values.Sum(v => (long)v) / values.Count);

    public int med
    {
        get
        {
            if (values.Count == 0) return 0;
            var sorted = values.OrderBy(v => v).ToArray();
            return sorted[sorted.Length / 2];
        }
    }

    public int mod
    {
        get
        {
            if (values.Count == 0) return 0;
            return values.GroupBy(v => (v / step) * step).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).First().Key;
        }
    }
}
