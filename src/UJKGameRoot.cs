using System.Collections;
using ChaseGame.Auth;
using ChaseGame.Timer;
using ChaseGame.UserData;
using CYNEBEX;
using CYNEBEX.XrpcModuleCardmngTypes;
using JALTEDOR;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Root of the game mode (scene "UJKGameRoot", loaded by AcFrameGame and AcFrameQc): fetches the boot parameters and
/// the system data once, then waits for a player. A play goes through the entry, the billing, the player's data, the
/// battle (the owner's scene "GameMainManager") and the end of the play, then back to waiting.
/// </summary>
public class UJKGameRoot : MonoBehaviour
{
    [SerializeField] RectTransform m_Canvas;
    [SerializeField] RectTransform m_SubCanvas;
    [SerializeField] TimerObject m_Timer;

    IEnumerator Start()
    {
        yield return PcbControl.CoBoot(null);
        MasterDataManager.LoadMasterData();
        bool fetched = false;
        SystemDataManager.Instance.GetSystemData(_ => fetched = true);
        while (!fetched) yield return null;
        for (;;)
        {
            // While no play is going TEST may leave the mode, and the sound follows the attract setting.
            AcFrameGame.EnableEnterTestMode = true;
            UJKAudio.SetVolumeViaTestModeValue(true);
            while (!(UJKIO.IsDecideTrigger() && UJKPlaySession.IsBillableCredit(UJKConsumeType.Play))) yield return null;
            AcFrameGame.EnableEnterTestMode = false;
            UJKAudio.SetVolumeViaTestModeValue(false);
            yield return CoPlay();
        }
    }

    /// <summary>One play: a card on the reader that the server knows enters its player, otherwise a guest plays.</summary>
    IEnumerator CoPlay()
    {
        var card = UJKIO.GetCardUid();
        UJKPlaySession.Startup(null);
        var session = UJKPlaySession.Instance;
        if (card != null)
        {
            var inquire = new CallbackReceiver<XrpcBase, CardmngInquireResponse, object>();
            XrpcModuleCardmng.XrpcMethodInquire.Request(card.type, card.uid, false, inquire.Callback, null);
            yield return inquire;
            var r = inquire.result2;
            if (!inquire.result1.Status.HasError()) session.SetEntryResult(card, r.ecflag, r.binded, r.refid, r.dataid, r.expired);
        }

        // A card with e-money gives its PIN on the pad and is checked in to e-money, so that the billing offers PASELI.
        if (session.IsPaseliEnable())
        {
            AuthDialogCreator.Create(AuthDialogCreator.DialogAuthType.AUTH_CARD, m_Canvas, m_SubCanvas);
            yield return AuthDialogCreator.CoWaitSettingAuthDialogComponet();
            var auth = AuthDialogCreator.AuthDialogComponent;
            auth.SetTimerSystem(auth.gameObject.AddComponent<TimerSystem>());
            while (auth.DialogStatus == AuthDialog.Status.PROCESSING) yield return null;
            auth.Destroy();
            if (auth.DialogStatus == AuthDialog.Status.COMPLETE)
            {
                var checkin = BillingDialog.CreateCheckin(m_Canvas, auth.CardPass, m_Timer);
                yield return checkin;
                checkin.Destroy();
            }
        }

        // Billing ends the play unless it succeeds (a timeout, PASELI refused, a reserved game over).
        var billing = BillingDialog.CreateBilling(m_Canvas, m_SubCanvas, UJKConsumeType.Play, m_Timer);
        yield return billing;
        billing.Destroy();
        if (billing.result.result == BillingResult.Result.Success)
        {
            // The play's I/O counts start with it, without the keys pressed before it.
            TestModeSkeleton.CabinetManager.IOCounter.Start();
            session.GameStartEvent();
            session.GamePlayStartEvent(billing.result.billingType == BillingType.Paseli);
            yield return CoGame(session);
            UJKIOCount.instance?.EndAndSave();
            session.GamePlayEndEvent();
        }
        session.GameEndEvent();
    }

    /// <summary>The player's data around the battle: a card's player is checked in and loaded, and saved after the result.</summary>
    IEnumerator CoGame(UJKPlaySession session)
    {
        var data = XrpcDataManager.Instance;
        if (session.isCardEntry) yield return data.CoCheckIn();
        if (data.IsAlreadyLogIn) yield return data.LoadInEntry(null, null);
        // Only data that loaded whole, or a new player's, is saved; a guest or a failed load plays with the defaults.
        bool isNew = data.ErrorType == XrpcMethodErrorType.E_NODATA;
        bool save = data.IsAlreadyLogIn && (isNew || data.ErrorType == XrpcMethodErrorType.E_NON) && !data.IsOlderVersion;
        if (!save || isNew) data.SetNewData();

        yield return SceneLoader.LoadSceneAsync("GameMainManager", LoadSceneMode.Additive);
        var main = FindObjectOfType<GameMainManager>();
        while (!main.IsFinished) yield return null;
        var log = main.PlayLog;
        yield return SceneLoader.UnloadSceneAsync(main.gameObject.scene);

        if (save) yield return data.CoSaveAll(isNew);
        yield return data.CoCheckOut();
        yield return new NetGameData().CoSendPlayLog(session.refId, log);
        yield return XrpcDataManager.DestroyAsync();
    }
}
