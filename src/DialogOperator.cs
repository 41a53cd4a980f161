/*
 * Lets a coroutine wait on a message dialog: MoveNext stays true until the callback receiver
 * reports finished, Current is always null, and Destroy removes the dialog's game object.
 */
using System.Collections;
using UnityEngine;
using System;

public class DialogOperator : IEnumerator
{
    public MessageDialog Dialog { get; set; }
    public CallbackReceiver<bool> m_CallbackOpResult = new CallbackReceiver<bool>();

    public void Destroy()
    {
        UnityEngine.Object.Destroy(Dialog.gameObject);
    }

    object IEnumerator.Current
    {
        get { return null; }
    }

    void IEnumerator.Reset()
    {

    }

    public bool MoveNext()
    {
        return !m_CallbackOpResult.isFinish;
    }
}
