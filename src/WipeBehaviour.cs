/*
 * Contract every wipe implements: start in or out, then poll IsEnd.
 */
using UnityEngine;

// ワイプ用コンポーネント
public abstract class WipeBehaviour : MonoBehaviour
{
    public abstract void WipeIn(string param, bool immediate);

    public abstract void WipeOut();

    public abstract bool IsEnd();
}
