/*
 * Keeps one persistent per-play session object that stores the card entry result, drives coin-slot
 * billing through AvsEa3Coin, CreditManager and CabinetManager, and reports game start, continue
 * and end to bookkeeping and the credit display. Instance is created lazily, and Startup replaces
 * it, so every counter and flag starts fresh for each card. Billing follows a fixed order:
 * optionally VirtualCoinFix, then BeginBilling, then ConsumeCredit or ConsumePaseli (with
 * IsPaseliNeedReauth and PaseliReauth before it as needed), then EndBilling. Checkin and
 * consumption run as coroutines on this component. They poll the busy status once per frame and
 * report back through callbacks.
 */
using System;
using System.Collections;
using UnityEngine;
using KAM;
using CYNEBEX;
using CabinetManager = TestModeSkeleton.CabinetManager;
using BookKeepingSettings = TestModeSkeleton.BookKeepingSettings;
using JALTEDOR;

// プレイセッションクラス.
// 筐体との通信に関わるシステム的な役割もこなす
public class UJKPlaySession : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; it is null until the first access or Startup, and null again
    /// after Unload.
    /// </summary>
    private static UJKPlaySession _instance;

    /// <summary>
    /// Slot path passed to the session-level AvsEa3Coin calls such as checkin, reauth, balance,
    /// notch and checkout.
    /// </summary>
    public const string SLOT_PATH = "/opt/eacoin/slot1/player";
    /// <summary>
    /// Article paths chosen by GetPaseliArticlePath; each one names what ConsumePaseli and
    /// GetPaseliPrice charge for.
    /// </summary>
    public const string ARTICLE_GAMESTART_PATH = "/eacoin/start";
    public const string ARTICLE_CONTINUE_PATH = "/eacoin/start_c";
    public const string ARTICLE_DRESSGACHA_PATH = "/eacoin/dress_gacha";
    public const string ARTICLE_DRESSGACHA5_PATH = "/eacoin/dress_gacha5";

    /// <summary>
    /// Set by VirtualCoinFix so BeginBilling skips a second NotifyToAvs; only EndBilling clears it.
    /// </summary>
    private bool m_VirtualCoinFix = false;
    /// <summary>
    /// True from BeginBilling until either EndBilling or the end of CoConsumePaseli; ConsumeCredit,
    /// ConsumePaseli and the reauth calls throw while it is false.
    /// </summary>
    private bool m_InBilling = false;
    /// <summary>
    /// Counts consecutive AUTH_ERROR results from PaseliReauth; only a successful reauth or a fresh
    /// instance resets it.
    /// </summary>
    private int m_PaseliReauthRetryCount = 0;
    /// <summary>
    /// Set by GameStartEvent and cleared by GameEndEvent; it blocks a double start and a continue
    /// without a start.
    /// </summary>
    private bool m_IsIngame = false;
    /// <summary>
    /// Cached notch value, so GetPaseliLastNotch can still answer after the session has closed.
    /// </summary>
    private int m_PaseliLastNotch = 0;
    /// <summary>
    /// Records GamePlayStartEvent, so GamePlayEndEvent reports PpPlay only once per start.
    /// </summary>
    private bool isPlaying;

    public static UJKPlaySession Instance
    {
        get
        {
            // Lazy creation: the first access in a run, or any access after Unload, builds a new
            // session object.
            if(_instance == null)
            {
                Reload();
            }

            return _instance;
        }

        protected set
        {
            _instance = value;
        }
    }

    private static void Reload()
    {
        // A fresh component means every property, counter and flag returns to its default value.
        var obj = new GameObject(nameof(UJKPlaySession), typeof(UJKPlaySession));
        if (_instance != null)
        {
            GameObject.Destroy(_instance.gameObject);
        }

        _instance = obj.GetComponent<UJKPlaySession>();
        // Keeps the session alive across scene loads; only Reload or Unload removes it.
        GameObject.DontDestroyOnLoad(_instance);
    }

    public static void Unload()
    {
        if (_instance != null)
        {
            GameObject.Destroy(_instance.gameObject);
            _instance = null;
        }
    }

    // カードエントリされたかどうか.
    public bool isCardEntry => cardUid != null;

    // カードエントリした場合のカードIDを保持するもの.
    public CardUid cardUid { get; protected set; }

    // カードバインドしているかどうか.
    public bool binded { get; set; }

    // ＥＣ月額フラグ.
    public bool ecFlag { get; set; }

    // 期限切れかどうか.
    public bool expired { get; set; }

    /// <summary>
    /// Stays empty until SetEntryResult stores the value from the card entry check.
    /// </summary>
    public string refId { get; protected set; } = "";

    public string dataId { get; protected set; } = "";

    // e-amusementシステムのセッションがオープン中かどうか.
    public bool isPaseliSessionOpen
    {
        get
        {
            // Returns early without calling into AvsEa3Coin when the EA3 layer did not boot.
            if(!CynebexInstance.isEa3Boot)
            {
                return false;
            }

            return AvsEa3Coin.Ea3EacoinQuerySessionIsOpen(SLOT_PATH);
        }
    }
    /*
        【注意事項】
        isPaseliSessionOpen とチェックインしてるかは別モノなので、
        チェックインしているか判定したい時は、 IsPaseliEnable() を利用してください。
    */

    // 消費したクレジット数.
    public int consumeCreditCount { get; protected set; }

    // 消費したパセリ金額.
    public int consumePaseliPrice { get; protected set; }

    // ゲームのコンティニュー回数.
    public int continueCount { get; protected set; }



    // セッション開始.
    public static void Startup(CardUid cardUid)
    {
        // Always replaces the current instance, so continueCount, consumeCreditCount and
        // consumePaseliPrice restart at zero for the new card.
        Reload();
        Instance.cardUid = cardUid;
    }

    // カードエントリ判定の結果を設定する.
    public void SetEntryResult(CardUid cardUid, bool ecflag, bool bind, string refid, string dataid, bool expire)
    {
        // This also overwrites the cardUid set by Startup; passing null here makes isCardEntry
        // false.
        this.cardUid = cardUid;
        ecFlag = ecflag;
        binded = bind;
        refId = refid;
        dataId = dataid;
        expired = expire;
    }

    // パセリが有効かどうか.入場済みの場合のみtrueとなる.
    // INGAME開始時に渡されたフラグが有効かどうか.
    public bool IsPaseliEnable()
    {
        // Free play on slot 1 overrides every other condition, so checkin is never offered there.
        var credit = CreditManager.Instance.GetCredit(CreditManager.SlotIndex.Slot1);

        // フリープレイ
        if (credit.creditTransInfo.isFree)
        {
            return false;
        }

        // eAmusement-ea3チェックイン判定
        if (
                CynebexInstance.isEa3Boot &&
                AvsEa3Coin.Ea3EacoinGetStatus() == 0 &&
                isCardEntry &&
                ecFlag
           )
        {
            // All four conditions must hold: EA3 booted, coin status zero, a card entered and
            // ecFlag set. If any one is missing, the result is false.
            return true;
        }


        return false;
    }

    // パセリチェックインを行う.
    public void PaseliCheckin(string passward, Action<Result, AvsEa3CoinTypes.EA3_EACOIN_ERROR> callback)
    {
        // Precondition: IsPaseliEnable must be true, which also guarantees that cardUid is
        // non-null inside the coroutine.
        if (IsPaseliEnable() == false)
        {
            throw new InvalidOperationException();
        }

        StartCoroutine(CoPaseliCheckin(passward, callback));
    }
    private IEnumerator CoPaseliCheckin(string passward, Action<Result, AvsEa3CoinTypes.EA3_EACOIN_ERROR> callback)
    {
        // Starts the checkin. An immediate error ends the coroutine with Failed and leaves the
        // entry status untouched.
        var status = AvsEa3Coin.Ea3EacoinCheckin(SLOT_PATH, cardUid.type, cardUid.uid, passward);
        if(status != AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE)
        {
            Debug.LogError($"Ea3EacoinCheckin status:{status}");
            CallbackUtil.InvokeSafety(callback, Result.Failed, status);
            yield break;
        }

        // Polls once per frame; because this is a do-while, at least one frame passes even if the
        // first query is already done.
        do
        {
            status = AvsEa3Coin.Ea3EacoinQueryCheckinStatus(SLOT_PATH);
            yield return null;
        } while (status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_BUSY);

        // エントリ完了を通知する.
        CreditDisp.Instance.SetEntryStatus(true);

        // The entry status above is set whatever the final status is; only NONE maps to Success.
        CallbackUtil.InvokeSafety(callback, status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE ? Result.Success : Result.Failed, status);
    }

    // エントリ完了通知を送る
    public void NoticeEntryEnd()
    {
        // 入場完了後ロード中にカードを抜いた場合の対応
        CreditDisp.Instance.SetEntryStatus(true);
    }

    // 仮想コインを内部固定する.
    public void VirtualCoinFix()
    {
        // Runs once per billing cycle; repeated calls do nothing until EndBilling clears the flag.
        if(m_VirtualCoinFix == false)
        {
            // The notify is skipped when CynebexInstance is inactive, but the flag is still set.
            if(CynebexInstance.isActive)
            {
                CabinetManager.VirtualCoin.NotifyToAvs(CabinetManager.Clock.GetTime(), CabinetManager.Coin.Data);
            }

            m_VirtualCoinFix = true;
        }
    }

    // パセリ請求を開始する.
    public void BeginBilling()
    {
        // Precondition: no billing in progress. A second call throws unless EndBilling ran or a
        // ConsumePaseli finished in between.
        if (m_InBilling)
        {
            // 連続呼出し未サポート
            throw new InvalidOperationException();
        }

        // VirtualCoinFix() が呼び出されていない場合は、ここで内部固定をおこなう.
        if(CynebexInstance.isActive && m_VirtualCoinFix == false)
        {
            // Unlike VirtualCoinFix, this path leaves m_VirtualCoinFix false.
            CabinetManager.VirtualCoin.NotifyToAvs(CabinetManager.Clock.GetTime(), CabinetManager.Coin.Data);
        }

        // The balance display stays unmasked for the whole billing cycle; EndBilling masks it
        // again.
        CreditDisp.Instance.SetPaseliBalanceMask(false);

        m_InBilling = true;
    }

    // パセリ請求を終了する.
    public void EndBilling()
    {
        CreditDisp.Instance.SetPaseliBalanceMask(true);

        // Clears both flags so the next cycle can fix the virtual coin again.
        m_VirtualCoinFix = false;
        m_InBilling = false;
    }

    public static int GetNeedCredits(UJKConsumeType type)
    {
        switch (type)
        {
        case UJKConsumeType.Play:
            // The required credits are the setting plus one: Data.Start = 0 gives 1 credit, and 2
            // gives 3. An unknown type throws ArgumentException.
            return 1 + (int)CabinetManager.Coin.Data.Start;
        case UJKConsumeType.Continue:
            return 1 + (int)CabinetManager.Coin.Data.Continuation;
        case UJKConsumeType.DressGacha:
            return 1 + (int)CabinetManager.Coin.Data.DressGacha;
        case UJKConsumeType.DressGacha5:
            return 1 + (int)CabinetManager.Coin.Data.DressGacha5;
        default:
            throw new ArgumentException();
        }
    }

    public static bool IsBillableCredit(UJKConsumeType type)
    {
        // Billable only when the credit object reports that no coins are still missing for the
        // required count.
        return CalcRemainCoin(type) == 0;
    }

    public static int CalcRemainCoin(UJKConsumeType type)
    {
        var manager = CreditManager.Instance;
        var credit = manager.GetCredit(CreditManager.SlotIndex.Slot1);
        int need_credits = UJKPlaySession.GetNeedCredits(type);
        // Delegates to slot 1's credit object, passing the credit count from GetNeedCredits.
        return credit.CalcRemainCoin(need_credits);
    }

    // クレジット消費
    public void ConsumeCredit(UJKConsumeType type)
    {
        // Preconditions are checked in order: billing must be active, then enough credits must
        // remain. An unknown type already throws ArgumentException inside IsBillableCredit.
        if(m_InBilling == false)
        {
            throw new InvalidOperationException();
        }

        // クレジットの消費が可能かどうか.
        if (IsBillableCredit(type) == false)
        {
            throw new InvalidOperationException();
        }

        var manager = CreditManager.Instance;
        var credit = manager.GetCredit(CreditManager.SlotIndex.Slot1);
        // Free play selects the *Free posting types for play and continue.
        bool isFreePlay = credit.creditTransInfo.isFree;


        int need_credits = UJKPlaySession.GetNeedCredits(type);
        switch (type)
        {
            case UJKConsumeType.Play:
                if (isFreePlay)
                {
                    CreditManager.Instance.ConsumeCredit(need_credits, AcPosevType.GameStartFree, CreditManager.SlotIndex.Slot1);
                }
                else
                {
                    CreditManager.Instance.ConsumeCredit(need_credits, AcPosevType.GameStart, CreditManager.SlotIndex.Slot1);
                }

                break;

            case UJKConsumeType.Continue:
                if (isFreePlay)
                {
                    CreditManager.Instance.ConsumeCredit(need_credits, AcPosevType.ContinuationFree, CreditManager.SlotIndex.Slot1);
                }
                else
                {
                    CreditManager.Instance.ConsumeCredit(need_credits, AcPosevType.Continuation, CreditManager.SlotIndex.Slot1);
                }

                break;

            case UJKConsumeType.DressGacha:

                // パセリのみ
                if (isFreePlay)
                {
                    // Dress gacha cannot be bought with free-play credits.
                    throw new ArgumentException();
                }

                CreditManager.Instance.ConsumeCredit(need_credits, AcPosevType.DressGacha, CreditManager.SlotIndex.Slot1);

                break;

            case UJKConsumeType.DressGacha5:

                // パセリのみ
                if (isFreePlay)
                {
                    throw new ArgumentException();
                }

                CreditManager.Instance.ConsumeCredit(need_credits, AcPosevType.DressGacha5, CreditManager.SlotIndex.Slot1);

                break;

            default:
                throw new ArgumentException();
        }

        // Reached only when nothing threw, so the total counts only credits that were actually
        // consumed.
        consumeCreditCount += need_credits;
    }

    private string GetPaseliArticlePath(UJKConsumeType type)
    {
        switch (type)
        {
        case UJKConsumeType.Play:
            return ARTICLE_GAMESTART_PATH;
        case UJKConsumeType.Continue:
            return ARTICLE_CONTINUE_PATH;
        case UJKConsumeType.DressGacha:
            return ARTICLE_DRESSGACHA_PATH;
        case UJKConsumeType.DressGacha5:
            return ARTICLE_DRESSGACHA5_PATH;
        default:
            throw new ArgumentException();
        }
    }

    // パセリ請求価格の取得.
    public int GetPaseliPrice(UJKConsumeType type)
    {
        // VirtualCoinFix()で内部固定中は、BeginBilling()を行っていない場合がある.
        if (m_InBilling == false && m_VirtualCoinFix == false)
        {
            // Allowed either inside billing or after VirtualCoinFix alone.
            throw new InvalidOperationException();
        }

        return AvsEa3Coin.Ea3EacoinQueryPrice(GetPaseliArticlePath(type));
    }

    // パセリ請求開始時に利用し、再認証が必要かどうかを確認.
    public bool IsPaseliNeedReauth()
    {
        if (m_InBilling == false)
        {
            throw new InvalidOperationException();
        }

        // Requires active billing. Only the AUTH_NEED result gives true; every other code reads as
        // no reauth needed.
        return AvsEa3Coin.Ea3EacoinQuertReauthNeed(SLOT_PATH) == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_AUTH_NEED;
    }

    public AvsEa3CoinTypes.EA3_EACOIN_ERROR PaseliReauth(string pass)
    {
        if(m_InBilling == false)
        {
            throw new InvalidOperationException();
        }

        var result = AvsEa3Coin.Ea3EacoinReauth(SLOT_PATH, pass);
        if (result == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE)
        {
            // A success clears the consecutive-failure count.
            m_PaseliReauthRetryCount = 0;
        }
        else if(result == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_AUTH_ERROR)
        {
            // 3回連続で失敗したチェックアウトする
            ++m_PaseliReauthRetryCount;
            // The third consecutive AUTH_ERROR checks out and reserves a game over. Earlier
            // failures just return the error so the caller can try again.
            if (m_PaseliReauthRetryCount >= 3)
            {
                AvsEa3Coin.Ea3EacoinCheckout(SLOT_PATH);
                GameOverReserve.Reserve(2u);
            }
        }
        else
        {
            // Any other error checks out at once, with a different reserve code.
            AvsEa3Coin.Ea3EacoinCheckout(SLOT_PATH);
            GameOverReserve.Reserve(3u);
        }

        // The raw result is returned in every case so the caller can act on the reason.
        return result;
    }

    // パセリ請求.
    public CallbackReceiver<PaseliConsumeResult> ConsumePaseli(UJKConsumeType type)
    {
        var receiver = new CallbackReceiver<PaseliConsumeResult>();

        // When billing is not active, this throws before any coroutine starts, and the receiver is
        // discarded.
        if (m_InBilling == false)
        {
            throw new InvalidOperationException();
        }

        string article_path = GetPaseliArticlePath(type);

        // Returns immediately; the receiver's callback fires only when CoConsumePaseli finishes
        // polling.
        StartCoroutine(CoConsumePaseli(type, article_path, receiver.Callback));

        return receiver;
    }

    // メソッド.
    private IEnumerator CoConsumePaseli(UJKConsumeType type, string articlePath, Action<PaseliConsumeResult> callback)
    {
        bool is_paseli_session_open = isPaseliSessionOpen;
        // Collects type, price, status, balance and the excess check for the callback.
        PaseliConsumeResult result = new PaseliConsumeResult();
        result.type = type;

        // 課金する金額の取得.
        result.price = AvsEa3Coin.Ea3EacoinQueryPrice(articlePath);

        // 課金開始.
        AvsEa3Coin.Ea3EacoinConsume(articlePath);

        // 課金終了まで待つ.
        AvsEa3CoinTypes.EA3_EACOIN_ERROR status;
        // Polls the consume status once per frame until it is no longer BUSY.
        do
        {
            status = AvsEa3Coin.Ea3EacoinQueryConsumeStatus(GetPaseliArticlePath(UJKConsumeType.Play));
            yield return null;
        } while (status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_BUSY);

        result.status = status;
        result.balance = AvsEa3Coin.Ea3EacoinQueryBalance(SLOT_PATH);
        // Refreshes the cache that GetPaseliLastNotch falls back on.
        m_PaseliLastNotch = (int)AvsEa3Coin.Ea3EacoinQueryLastNotch(SLOT_PATH);

        // 仮想残高を消費する.
        if (status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE)
        {
            // The virtual service balance is consumed only on success.
            CabinetManager.VirtualCoin.ConsumeServiceRemain();
        }

        // パセリの金額不足エラーだった場合は即時Checkoutする
        if (status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_OVERBALANCE ||
            status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NOASSET ||
            status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_PLAYLOCK ||
            status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_USERLOCK_PASSWORD ||
            status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_USERLOCK_MEMBERFEE ||
            status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_FALIER_ISOLATION ||
            status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_USERLOCK_USED
        )
        {
            // These balance and lock errors check out without reserving a game over, and the
            // excess is not queried.
            AvsEa3Coin.Ea3EacoinCheckout(SLOT_PATH);

        } else {

            // パセリの課金余剰金をチェックする.
            result.consumeExcess = AvsEa3Coin.Ea3EacoinQueryConsumeExcess(SLOT_PATH);
            // Any non-NONE excess result, even after a successful charge, forces a checkout and a
            // game-over reservation.
            if(result.consumeExcess != AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE)
            {
                // 金額不足エラーだった場合は強制Checkoutを実施する.
                AvsEa3Coin.Ea3EacoinCheckout(SLOT_PATH);

                GameOverReserve.Reserve(1u);
            }
        }

        // Only successful charges add to the running total, using the price queried before the
        // charge.
        if (status == AvsEa3CoinTypes.EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE)
        {
            // 消費したパセリの金額を記録する.
            consumePaseliPrice += result.price;
        }

        // Billing ends here whatever the outcome, so another ConsumePaseli needs a new
        // BeginBilling. EndBilling is still needed to mask the balance again and reset the coin
        // fix.
        m_InBilling = false;
        CallbackUtil.InvokeSafety(callback, result);
    }

    public int GetPaseliTotalConsume()
    {
        return (int)AvsEa3Coin.Ea3EacoinQueryTotalConsume(SLOT_PATH);
    }

    public int GetPaseliLastNotch()
    {
        // With no open session, this returns the value cached by the last query or consume, or 0
        // if there was none.
        if (isPaseliSessionOpen)
        {
            m_PaseliLastNotch = (int)AvsEa3Coin.Ea3EacoinQueryLastNotch(SLOT_PATH);
        }

        return m_PaseliLastNotch;
    }

    // 汎用プレイ開始.
    public void GameStartEvent()
    {
        // Starting twice without a GameEndEvent in between throws.
        if (m_IsIngame)
        {
            throw new InvalidOperationException();
        }
        m_IsIngame = true;

        // KANA2
        // 計測開始
        if(CynebexInstance.isActive)
        {
            CabinetManager.Book.StartGamePlayTime();
            CabinetManager.Book.AddPlayCount(BookKeepingSettings.Variable.GameStarting);
        }
    }

    // 汎用プレイ・コンティニュー.
    public void GameContinueEvent()
    {
        if (m_IsIngame == false)
        {
            throw new InvalidOperationException();
        }

        // Counted even when bookkeeping is inactive.
        ++continueCount;

        // ＫＡＮＡ２
        // ゲームオーバー扱いにして、コンティニュー開始扱いにしている.
        if(CynebexInstance.isActive)
        {
            // Ending and then restarting the play timer turns each continuation into its own timed
            // play.
            CabinetManager.Book.EndGamePlayTime();
            CabinetManager.Book.StartGamePlayTime();
            CabinetManager.Book.AddPlayCount(BookKeepingSettings.Variable.Continuation);
        }
    }

    // 汎用プレイ終了.
    public void GameEndEvent()
    {
        // INGAMEが呼び出された時に、入場している場合はチェックアウトを行ってください.
        if(isPaseliSessionOpen)
        {
            // Checks out whenever a session is open, even if GameStartEvent was never called.
            AvsEa3Coin.Ea3EacoinCheckout(SLOT_PATH);
        }

        CreditDisp.Instance.SetEntryStatus(false);

        // Bookkeeping and the GameEnd report run once per started game; a repeated call only
        // checks out and clears the entry display.
        if (m_IsIngame)
        {
            // ゲームが終了.
            // ＫＡＮＡ２
            // 計測終了
            if(CynebexInstance.isActive)
            {
                CabinetManager.Book.EndGamePlayTime();
            }

            // キャラ別plpp通知.
            AcPosev.Report(AcPosevType.GameEnd);

            m_IsIngame = false;
        }
    }

    public void GamePlayStartEvent(bool isPaseli)
    {
        // Independent of m_IsIngame; this flag pairs only with GamePlayEndEvent.
        isPlaying = true;

        // クレジット表示の保存.
        var save = GameObject.FindObjectOfType<UJKCreditSave>();
        // The credit save component may be absent, in which case nothing is recorded.
        save?.SetGameMode(isPaseli ? CreditSaveGameMode.GamePaseli : CreditSaveGameMode.GameCredit);
    }

    public void GamePlayEndEvent()
    {
        if(isPlaying)
        {
            // plpp
            AcPosev.Report(AcPosevType.PpPlay);
            isPlaying = false;
        }

        // クレジット表示の保存.
        var save = GameObject.FindObjectOfType<UJKCreditSave>();
        // The saved credit display is cleared even when no play was started.
        save?.Clear();
    }

    public void ClearConsume()
    {
        // continueCount is not reset here; only a new instance clears it.
        consumeCreditCount = 0;
        consumePaseliPrice = 0;
    }

    // チェックイン結果.
    public enum Result
    {
        /// <summary>
        /// CoPaseliCheckin only ever reports Success or Failed.
        /// </summary>
        Invalid,
        Success,
        Failed,
    }

}
