/*
 * Serializable struct of four integer log values: ave, max, med and mod.
 */
using UnityEngine;
using System;

[Serializable]
public struct LogValue
{
    public int ave;
    public int max;
    public int med;
    public int mod;
}
