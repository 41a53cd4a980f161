/// <summary>
/// Base for chase logic on the Oni side: subclasses decide when to attack and when to dash.
/// </summary>
public abstract class ACpuOniChase : ACpuThinkAction
{
    /// <summary>
    /// 鬼の攻撃入力の判定
    /// </summary>
    /// <param name="targetEntryNumber"></param>
    /// <param name="distance"></param>
    /// <param name="isExternal"></param>
    /// <returns></returns>
    public abstract bool IsOniAttackInput(int targetEntryNumber, float distance, bool isExternal);

    /// <summary>
    /// 鬼のダッシュ可否の判定
    /// </summary>
    /// <param name="distance"></param>
    /// <param name="dashableInAction"></param>
    /// <returns></returns>
    public abstract bool IsOniDashInput(float distance, bool dashableInAction);
}
