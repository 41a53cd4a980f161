/*
 * Copies each charge point's charging flag into a server snapshot array and applies such an array
 * back on clients, matching entries by index.
 */
using System;
using UnityEngine;

public class ChargePointStore : IChargePointStore, IDisposable
{
    public IChargePoint[] ChargePoints => this._chargePoints;

    private IChargePoint[] _chargePoints;
    private IGameMainDataStores _gameMainDataStores;

    public ChargePointStore(IChargePoint[] chargePoints, IGameMainDataStores iGMDS)
    {
        this._chargePoints = chargePoints;
        this._gameMainDataStores = iGMDS;
    }

    public void Dispose()
    {
        this._gameMainDataStores = null;
        this._chargePoints = null;
    }

    /// <summary>
    /// The array must have at least ChargePoints.Length slots. After Dispose both methods throw,
    /// because the point array is null.
    /// </summary>
    public void ServerCollectWorldSnapshot(bool[] charings)
    {
        for (int idx = 0; idx < this._chargePoints.Length; idx++)
        {
            charings[idx] = this._chargePoints[idx].IsCharging;
        }
    }

    public void ClientApplyWorldSnapshot(bool[] chargings)
    {
        for (int idx = 0; idx < this._chargePoints.Length; idx++)
        {
            this._chargePoints[idx].Charging(chargings[idx]);
        }
    }
}
