/// <summary>
/// Wipe that shows nothing and always reports itself finished.
/// </summary>
public class WipeNone : WipeBehaviour
{
    public override void WipeIn(string param, bool immediate) {}

    public override void WipeOut(){}

    public override bool IsEnd()
    {
        return true;
    }
}
