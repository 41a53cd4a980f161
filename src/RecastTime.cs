/// <summary>
/// Cooldown counter. Update adds elapsed time, clamps it at the limit and sets IsRecastEnd once the
/// limit is reached; for example, limit 5, current 4.5 and update 1 give 5 and true. Recast
/// restarts from zero, and the limit can be replaced or restored to the constructor's default.
/// </summary>
public class RecastTime
{
    private float Current;
    private float TimeDefault;  // 省略時はこれを代入
    private float TimeLimit;
    public bool IsRecastEnd = false;

    public RecastTime(float current, float defailt)
    {
        this.TimeDefault = defailt;
        this.TimeLimit = TimeDefault;
        this.Current = current;
    }

    public void Update(float updateTime)
    {
        Current += updateTime;

        if(Current >= TimeLimit)
        {
            Current = TimeLimit;
            IsRecastEnd = true;
        }
        else
        {
            IsRecastEnd = false;
        }
    }

    public void Recast()
    {
        Current = 0;
        IsRecastEnd = false;
    }

    public void SetLimitDefault()
    {
        TimeLimit = TimeDefault;
    }

    public void SetLimit(float limit)
    {
        TimeLimit = limit;
    }
}
