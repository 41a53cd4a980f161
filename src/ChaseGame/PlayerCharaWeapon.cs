/*
 * Turns trigger contacts of a character's weapon collider into hit events for players, shutters
 * and breakable objects. An attack window opens when SetColliderEnable switches the collider from
 * off to on; this raises NewAttackID and clears the list of colliders already hit. OnTriggerEnter
 * dispatches by tag and drops repeat contacts. It also rejects player and shutter hits that a
 * raycast from the owner finds blocked, then raises the matching event. The SetHitEnd methods stop
 * further hits of one kind until the next window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// プレイヤーキャラクタの武器の制御クラス
    /// </summary>
    public class PlayerCharaWeapon : MonoBehaviour
    {
        /// <summary>
        /// Shared debug switch for all weapons. While it is on, SetColliderEnable also shows or
        /// hides each weapon's mesh renderer so the hit volume is visible.
        /// </summary>
        public static bool attackView { get; protected set; }

        public static void ToggleAttackView()
        {
            // The debug cube is created on demand and destroys itself after six seconds. Instance
            // is cleared on destroy, so a later toggle creates a fresh cube.
            if (DebugPrimitiveObject.Instance == null)
            {
                DebugPrimitiveObject.Create();
            }

            PlayerCharaWeapon.attackView = !PlayerCharaWeapon.attackView;
        }

        public event Action <object> HitPlayerDelegate;
        public void HitPlayer(object obj)
        {
            if (this.HitPlayerDelegate != null)
                this.HitPlayerDelegate(obj);
        }

        public event Action<ISwitchedShutter> HitShutterDelegate;

        public event Action<IBreakableObject> HitBreakableObjectDelegate;

        public int NewAttackID
        {
            // Every assignment clears m_HitList, so colliders hit in the previous window can be
            // hit again under the new ID.
            get { return m_NewAttackId; }
            protected set
            {
                UnityEngine.Debug.Log($"PCW:update attack id {m_NewAttackId} => {value}");
                m_NewAttackId = value;
                m_HitList.Clear();
            }
        }
        /// <summary>
        /// Each category keeps the attack ID at which its hit was reported ended. They start at -1,
        /// equal to the starting NewAttackID, so no hit is accepted until the first off-to-on
        /// switch raises the ID to 0.
        /// </summary>
        int LastAttackIDPlayer { get; set; } = -1;
        int LastAttackIDShutter { get; set; } = -1;
        int LastAttackIDBreakableObject { get; set; } = -1;

        bool m_Initialized = false;
        GameObject m_Owner = null;
        Collider m_collider = null;
        MeshRenderer m_renderer = null;
        int m_NewAttackId = -1;
        HashSet<Collider> m_HitList = null;

        private void Awake()
        {
            m_collider = transform.GetComponent<Collider>();
            m_renderer = transform.GetComponent<MeshRenderer>();
            m_HitList = new HashSet<Collider>();
        }

        /// <summary>
        /// OnTriggerEnter ignores contacts until this runs, and the raycast checks use m_Owner as
        /// their start point.
        /// </summary>
        public void Init(GameObject owner)
        {
            m_Owner = owner;
            m_Initialized = true;
        }

        /// <summary>
        /// Drops the owner, every event subscriber and the hit list, and returns the weapon to the
        /// uninitialized state. OnDestroy calls it, so subscribers are released with the weapon.
        /// </summary>
        public void Term()
        {
            m_Owner = null;
            HitPlayerDelegate = null;
            HitShutterDelegate = null;
            HitBreakableObjectDelegate = null;
            m_HitList = null;
            m_Initialized = false;
        }

        void OnDestroy()
        {
            this.Term();
        }


        public void SetColliderEnable(bool enable)
        {
            UnityEngine.Debug.Log($"PCW:SetColliderEnable {enable}");
            // False=>Trueの時はID更新しちゃう
            if(!m_collider.enabled && enable == true)
            {
                // Only the off-to-on edge starts a new attack. Example: with the collider off and
                // ID 3, enabling sets ID 4 and empties the hit list; enabling again leaves 4.
                NewAttackID += 1;
            }
            m_collider.enabled = enable;

            if(PlayerCharaWeapon.attackView)
            {
                // 当たり判定の見る用
                if(m_renderer != null)
                    m_renderer.enabled = enable;
            }
        }

        public void SetHitEndPlayer()
        {
            UnityEngine.Debug.Log($"PCW:SetHitEndPlayer {NewAttackID}");
            // After this, player contacts are refused until a new attack window opens. The hit
            // list alone would still let a different player be hit.
            LastAttackIDPlayer = NewAttackID;
        }

        public void SetHitEndShutter()
        {
            UnityEngine.Debug.Log($"PCW:SetHitEndShutter {NewAttackID}");
            LastAttackIDShutter = NewAttackID;
        }


        public void SetHitEndBreakableObject()
        {
            UnityEngine.Debug.Log($"PCW:SetHitEndBreakableObject {NewAttackID}");
            LastAttackIDBreakableObject = NewAttackID;
        }




        /// <summary>
        /// Checks run in this order: initialization, already-hit collider, then per-tag handling.
        /// Each rejection returns without adding to the hit list.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if(!m_Initialized)
            {
                return;
            }
            UnityEngine.Debug.Log($"PCW:OnTriggerEnter {NewAttackID} {other.gameObject.name}", other.gameObject);

            if (m_HitList.Contains(other))
            {
                UnityEngine.Debug.Log($"PCW:処理済み " + other.gameObject.name, other.gameObject);
                return;
            }

            if (other.tag == "DamagePoint")
            {
                if (LastAttackIDPlayer == NewAttackID)
                {
                    UnityEngine.Debug.Log($"PCW:same attack id(player) {NewAttackID}");
                    return;
                }
                UnityEngine.Debug.Log($"PCW:DamagePoint", other.gameObject);
                

                // The DamagePoint-tagged collider must carry PlayerCharaDamagePoint. Its Owner's
                // rigidbody transform is the line-of-sight target.
                var pcDamagePoint = other.GetComponent<PlayerCharaDamagePoint>();

                if (pcDamagePoint.Owner == null)
                {
                    UnityEngine.Debug.Log($"PCW:pcDamagePoint.Owner == null", other.gameObject);
                    return;
                }

                var targetPos = pcDamagePoint.Owner.Rigidbody.transform;
                // Damage points flagged ObstacleDisable skip the line-of-sight test, so they are
                // hit even when a solid collider lies between.
                if (targetPos != null && !pcDamagePoint.ObstacleDisable && CheckObstacle(targetPos, out var obstacle))
                {
                    UnityEngine.Debug.Log($"PCW:障害物に当たっているので無効 {obstacle.name} {obstacle.layer} {obstacle.tag}", obstacle);
                    UnityEngine.Debug.Log($"障害物に当たっているので無効 {obstacle.name} {obstacle.layer} {obstacle.tag}", obstacle);
                    return;
                }
                
                UnityEngine.Debug.Log($"PCW:Hit " + name + " -> " + other.name, other.gameObject);
                UnityEngine.Debug.Log($"----- Hit ----- " + name + "-> " + other.name, other.gameObject);
                // The collider is recorded only after every check passes. A contact rejected by
                // the obstacle test can therefore still hit if it re-enters with a clear line.
                m_HitList.Add(other);

                CallbackUtil.InvokeSafety(HitPlayerDelegate, pcDamagePoint.Owner);
            }
            else if (other.tag == "Shutter")
            {
                if (LastAttackIDShutter == NewAttackID)
                {
                    UnityEngine.Debug.Log($"PCW:same attack id(shutter) {NewAttackID}");
                    return;
                }
                UnityEngine.Debug.Log($"PCW:Shutter", other.gameObject);
                // The shutter component is looked up under the collider's parent, which searches
                // the parent and all its children.
                var obj = other.transform.parent.GetComponentInChildren<SwitchedShutter>();

                // Shutters use a single ray at 0.75 that ignores Shutter-tagged colliders, so the
                // shutter's own collider does not block the hit on itself.
                if (this.CheckObstacleForShutter(other.transform, out var obstacle))
                {
                    UnityEngine.Debug.Log($"PCW:障害物に当たっているので無効 {obstacle.name} {obstacle.layer} {obstacle.tag}", obstacle);
                    UnityEngine.Debug.Log($"障害物に当たっているので無効 {obstacle.name} {obstacle.layer} {obstacle.tag}", obstacle);
                    return;
                }
                UnityEngine.Debug.Log("シャッターに攻撃 " + obj.Id, other.gameObject);
                m_HitList.Add(other);

                CallbackUtil.InvokeSafety<ISwitchedShutter>(HitShutterDelegate, obj);
            }
            else if (other.tag == "BreakableObject")
            {
                if (LastAttackIDBreakableObject == NewAttackID)
                {
                    UnityEngine.Debug.Log($"PCW:same attack id(BreakableObject) {NewAttackID}");
                    return;
                }
                UnityEngine.Debug.Log($"PCW:BreakableObject", other.gameObject);
                // Breakable objects have no obstacle test; the first IBreakableObject under the
                // collider's parent receives the hit.
                var obj = other.transform.parent.GetComponentInChildren<IBreakableObject>();
                UnityEngine.Debug.Log("壊せるオブジェクトに攻撃 " + other.gameObject);

                m_HitList.Add(other);

                CallbackUtil.InvokeSafety<IBreakableObject>(HitBreakableObjectDelegate, obj);
            }
            else
            {
                UnityEngine.Debug.Log($"PCW:不明な対象", other.gameObject);
            }
        }   //OnTriggerEnter()

        /// <summary>
        /// Shutter-tagged colliders block like any other solid collider.
        /// Two rays are cast, at 1.0 and 0.15 above both positions. Either one hitting a
        /// solid collider cancels the hit.
        /// </summary>
        bool CheckObstacle(Transform target, out GameObject hitObstacle)
        {
            if (CheckObstacle(target, out hitObstacle, 1.0f))
            {
                UnityEngine.Debug.Log("CheckObstacle phase1 ng");
                return true;
            }
            if (CheckObstacle(target, out hitObstacle, 0.15f))
            {
                UnityEngine.Debug.Log("CheckObstacle phase2 ng");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Casts from the owner's position to the target, both raised by offsetY, over exactly
        /// their distance. Example: owner at (0,0,0), target at (3,0,4) and offset 1 give a ray
        /// from (0,1,0) along (0.6,0,0.8) of length 5. Only layers set in mask 512 are tested.
        /// </summary>
        bool CheckObstacle(Transform target, out GameObject hitObstacle, float offsetY)
        {
            var offsetVect = new Vector3(0, offsetY, 0);
            var myPos = m_Owner.transform.position + offsetVect;
            hitObstacle = null;

            var dir = target.transform.position + offsetVect - myPos;
            var maxDistance = dir.magnitude;
            dir.Normalize();

            var hits = Physics.RaycastAll(myPos, dir, maxDistance, 512);

            var isIgnore = false;

            // RaycastAll returns hits unsorted, so the reported obstacle is the first non-trigger
            // in array order, not necessarily the nearest. Trigger colliders never block.
            foreach(var hit in hits)
            {
                if(!hit.collider.isTrigger)
                {
                    hitObstacle = hit.collider.gameObject;
                    isIgnore = true;
                    break;
                }
            }
            return isIgnore;
        }

        bool CheckObstacleForShutter(Transform target, out GameObject hitObstacle)
        {
            if (CheckObstacleForShutter(target, out hitObstacle, 0.75f))
            {
                UnityEngine.Debug.Log("CheckObstacleForShutter phase1 ng");
                return true;
            }
            return false;
        }

        bool CheckObstacleForShutter(Transform target, out GameObject hitObstacle, float offsetY)
        {
            var offsetVect = new Vector3(0, offsetY, 0);
            var myPos = m_Owner.transform.position + offsetVect;
            hitObstacle = null;

            var dir = target.transform.position + offsetVect - myPos;
            var maxDistance = dir.magnitude;
            dir.Normalize();

            var hits = Physics.RaycastAll(myPos, dir, maxDistance, 512);

            var isIgnore = false;

            foreach (var hit in hits)
            {
                if (!hit.collider.isTrigger && hit.collider.tag != "Shutter")
                {
                    hitObstacle = hit.collider.gameObject;
                    isIgnore = true;
                    break;
                }
            }
            return isIgnore;
        }



        /*
         * 衝突判定を行うデバッグ用にすぐ破棄できるオブジェクト
         */
        private class DebugPrimitiveObject : MonoBehaviour
        {
            /// <summary>
            /// Awake sets Instance during AddComponent, before Create starts the timer, and
            /// OnDestroy clears it.
            /// </summary>
            public static DebugPrimitiveObject Instance { get; protected set; } = null;
            public static void Create()
            {
                GameObject obj = new GameObject($"{typeof(DebugPrimitiveObject).Name}");
                var script = obj.AddComponent<DebugPrimitiveObject>();

                // The cube hangs under a new root at the world origin and is scaled to 1.48 by 1
                // by 1.48 units.
                var childObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
                childObj.transform.parent = obj.transform;
                childObj.transform.localPosition = new Vector3(0, 0.0f, 0);
                childObj.transform.localRotation = Quaternion.identity;
                childObj.transform.localScale = new Vector3(1.48f, 1.0f, 1.48f);

                script.StartCoutine();
            }

            private void Awake()
            {
                Instance = this;
            }

            void OnDestroy()
            {
                Instance = null;
            }

            public void StartCoutine()
            {
                this.StartCoroutine(Wait());
            }
            global::System.Collections.IEnumerator Wait()
            {
                yield return new WaitForSeconds(6.0f);

                Destroy(this.gameObject);
            }
        }   //class DebugPrimitiveObject
    }
}
