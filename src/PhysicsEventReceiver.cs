/*
 * Forwards Unity's physics callbacks for the object it is attached to as serializable UnityEvents,
 * so listeners can be wired in the Inspector or from code without subclassing. Each of the six
 * message methods passes its Collision or Collider argument straight to the matching event field.
 * The collision and trigger sets are separate, and Unity picks which set fires from whether the
 * collider is a trigger. Nothing is stored between calls, so listeners see the order and frequency
 * in which Unity delivers the messages, including every physics step for the Stay variants.
 */
using UnityEngine;
using UnityEngine.Events;

/* ------------------------------------------------------------------- */
/**
 * @brief	物理エンジンイベント通知用クラス
 * @remark	MonoBehaviourを継承しコライダがついているオブジェクトにアタッチする事で
 * @remark	イベント通知を受け取るサービスを公開する。
 */
public class PhysicsEventReceiver : MonoBehaviour
{
    /************************************************************//**
     * 当たり判定（非トリガ）系のUnityEvent
     ***************************************************************/
    [System.Serializable] public class CollisionEvent : UnityEvent<Collision>{}		//!< 当たり判定（非トリガ）系のUnityEvent

    /************************************************************//**
     * トリガ系のUnityEvent
     ***************************************************************/
    [System.Serializable] public class TriggerEvent : UnityEvent<Collider>{}	//!< トリガ系のUnityEvent

    /************************************************************//**
     * 当たった時の通知用イベント
     ***************************************************************/
    public CollisionEvent onCllisionEnter;			//!< 当たった時の通知用イベント

    /************************************************************//**
     * 離れた時の通知用イベント
     ***************************************************************/
    public CollisionEvent onCllisionExit;				//!< 離れた時の通知用イベント

    /************************************************************//**
     * 当たっている時の通知用イベント（毎フレーム通知にご注意）
     ***************************************************************/
    public CollisionEvent onCllisionStay;				//!< 当たっている時の通知用イベント（毎フレーム通知にご注意）

    /************************************************************//**
     * 当たった時の通知用イベント
     ***************************************************************/
    public TriggerEvent onTriggerEnter;				//!< 当たった時の通知用イベント

    /************************************************************//**
     * 離れた時の通知用イベント
     ***************************************************************/
    public TriggerEvent onTriggerExit;					//!< 離れた時の通知用イベント

    /************************************************************//**
     * 当たっている時の通知用イベント（毎フレーム通知にご注意）
     ***************************************************************/
    public TriggerEvent onTriggerStay;					//!< 当たっている時の通知用イベント（毎フレーム通知にご注意）

    /* ----------------------------------------------------------------*/
    /**
     * @brief	物理エンジンからの衝突イベント受け取り
     * @param[in]	collision	衝突情報
     * @remark	衝突時にMonoBehaviourから自動でコールされる
     */
    void OnCollisionEnter(Collision collision)
    {
        // The null-conditional call makes an unassigned event a no-op, so only events that exist
        // are raised.
        onCllisionEnter?.Invoke(collision);
    }

    /* ----------------------------------------------------------------*/
    /**
     * @brief	物理エンジンからの分離イベント受け取り
     * @param[in]	collision	分離情報
     * @remark	分離時にMonoBehaviourから自動でコールされる
     */
    void OnCollisionExit(Collision collision)
    {
        // Same null-safe forwarding as on enter, using the event for separation.
        onCllisionExit?.Invoke(collision);
    }

    /* ----------------------------------------------------------------*/
    /**
     * @brief	物理エンジンからの衝突継続イベント受け取り
     * @param[in]	collision	衝突情報
     * @remark	衝突後にMonoBehaviourから自動でコールされる
     */
    void OnCollisionStay(Collision collision)
    {
        // Runs once per physics step while contact lasts, so every listener on this event runs at
        // that rate too; keep them cheap.
        onCllisionStay?.Invoke(collision);
    }

    /* ----------------------------------------------------------------*/
    /**
     * @brief	物理エンジンからのトリガー接触イベント受け取り
     * @param[in]	other	衝突情報
     * @remark	GetComponent<Collider>().isTrigger()で接触を許可する設定にした時
     * @remark	設定したColliderに他のColliderが触れた瞬間に通知される
     * @remark	通知はMonoBehaviourから自動でコールされる
     */
    void OnTriggerEnter( Collider other )
    {
        // Passes the other Collider, the only data Unity supplies for trigger contacts; null-safe
        // like the collision handlers.
        onTriggerEnter?.Invoke( other );
    }

    /* ----------------------------------------------------------------*/
    /**
     * @brief	物理エンジンからのトリガー分離イベント受け取り
     * @param[in]	other	分離情報
     * @remark	GetComponent<Collider>().isTrigger()で接触を許可する設定にした時
     * @remark	設定したColliderから他のColliderが離れた瞬間に通知される
     * @remark	通知はMonoBehaviourから自動でコールされる
     */
    void OnTriggerExit( Collider other )
    {
        // Raised once when the other collider leaves the trigger volume; an unassigned event is
        // skipped.
        onTriggerExit?.Invoke( other );
    }

    /* ----------------------------------------------------------------*/
    /**
     * @brief	物理エンジンからのトリガー接触継続イベント受け取り
     * @param[in]	other	衝突情報
     * @remark	GetComponent<Collider>().isTrigger()で接触を許可する設定にした時
     * @remark	設定したColliderに他のColliderが触れ続けている時に通知される
     * @remark	通知はMonoBehaviourから自動でコールされる
     */
    void OnTriggerStay( Collider other )
    {
        // Like the collision stay handler, this repeats every physics step while the other
        // collider remains inside.
        onTriggerStay?.Invoke( other );
    }
}
