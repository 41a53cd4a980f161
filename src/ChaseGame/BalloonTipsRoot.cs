/*
 * Creates one balloon per registered shutter, warp point, jump point or item box, and on each
 * UpdateTarget call decides which of them are open. Start builds the lists and reads the main
 * camera, and OnDestroy finalizes every balloon; registration and updates are ignored outside that
 * window. A balloon near the player opens only if no open balloon of the same kind lies within
 * TipsPriorityRange of it. It is sent out while it is nearer the camera than the player is.
 */
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// ふきだしチップスアイテム管理
    /// </summary>
    public class BalloonTipsRoot : MonoBehaviour
    {
        [SerializeField]
        private GameObject BalloonTipsPrefab;
        [SerializeField]
        private float TipsVisibleRange;
        [SerializeField]
        private bool DebugRangeInfinity;
        [SerializeField]
        private float TipsPriorityRange;
        [SerializeField]
        private float ShutterOffset;
        [SerializeField]
        private float WarpOffset;
        [SerializeField]
        private float JumpOffset;
        [SerializeField]
        private float ItemBoxOffset;
        [SerializeField]
        private float Scale;
        [SerializeField]
        private float changeTimer;

        private bool m_Initialized = false;

        /// <summary>
        /// カメラ情報
        /// </summary>
        private Transform m_camera;

        /// <summary>
        /// 管理オブジェクトリスト
        /// </summary>
        private List<BalloonTips> TipsList;

        /// <summary>
        /// 表示するふきだしリスト
        /// </summary>
        private List<BalloonTips> ActiveList;

        public Transform CameraTransform
        {
            get
            {
                return m_camera;
            }
            set
            {
                m_camera = value;
            }
        }

        public void BalloonTipsInitialize()
        {
            if (Camera.main != null)
            {
                m_camera = Camera.main.transform;
            }

            TipsList = new List<BalloonTips>();
            ActiveList = new List<BalloonTips>();
            m_Initialized = true;
        }

        public void BalloonTipsFinalize()
        {
            m_camera = null;

            foreach (BalloonTips b in TipsList)
            {
                b.TipsFinalize();
            }
            TipsList = null;
            ActiveList = null;
            m_Initialized = false;
        }

        void Start()
        {
            BalloonTipsInitialize();
        }

        void OnDestroy()
        {
            BalloonTipsFinalize();
        }

        /// <summary>
        /// 座標更新
        /// </summary>
        public void UpdateTarget(Transform player)
        {
            if (m_Initialized == false) return;

            UpdateTargetTips(player);
        }

        /// <summary>
        /// アイテム登録
        /// </summary>
        public void RegisterTipsTarget(IShutterStore shutterStore)
        {
            if (m_Initialized == false) return;

            foreach (ISwitchedShutter shutter in shutterStore.SwitchedShutters)
            {
                AddTips(shutter.Transform, BalloonTips.InfoType.Shutter, ShutterOffset);
            }
        }

        public void RegisterTipsTarget(IWarpPointMlapiStore warpPointMlapiStore)
        {
            if (m_Initialized == false) return;

            foreach (IWarpPointMlapi cur in warpPointMlapiStore.WarpPoints)
            {
                AddTips(cur.WarpTransform, BalloonTips.InfoType.WarpPoint, WarpOffset);
            }
        }

        public void RegisterTipsTarget(IBigJumpPointStore bigJumpPointStore)
        {
            if (m_Initialized == false) return;

            foreach (IBigJumpPoint cur in bigJumpPointStore.BigJumpPoints)
            {
                AddTips(cur.Transform, BalloonTips.InfoType.JumpPoint, JumpOffset);
            }
        }

        public void RegisterTipsTarget(IItemDataStore itemBoxStore)
        {
            if (m_Initialized == false) return;

            foreach (IItemBox cur in itemBoxStore.itemBoxes)
            {
                AddTips(cur.Transform, BalloonTips.InfoType.ItemBox, ItemBoxOffset);
            }
        }

        private void UpdateTargetTips(Transform player)
        {
            // currentInfo collects the kinds of every balloon in range this pass, and removeList
            // holds listed balloons that have left the range; both are rebuilt on each call.
            var currentInfo = new List<BalloonTips.InfoType>();
            var removeList = new List<BalloonTips>();

            foreach (BalloonTips tips in TipsList)
            {
                // 表示対象か
                if (CheckRange(player, tips.transform, TipsVisibleRange) == true)
                {
                    bool activeState = true;

                    // 表示優先度チェック
                    if (tips.Open == false)
                    {
                        // A balloon that is already open keeps its place without a priority check;
                        // only a closed one must pass CheckPriority, and one that passes joins
                        // ActiveList.
                        activeState = CheckPriority(ActiveList, tips, TipsPriorityRange);
                        if (activeState)
                                ActiveList.Add(tips);
                    }

                    currentInfo.Add(tips.Info);
                    // If activeState is false, the balloon closes; if it is true, CheckNG decides
                    // whether it is shown or sent out.
                    tips.SetVisible(activeState, CheckNG(player, tips.transform));

                }
                else
                {
                    // 非表示対象だが、表示リストに入っていたら、表示状態をOFFに変更
                    if (ActiveList.Contains(tips))
                    {
                        removeList.Add(tips);
                    }
                }
            }

            foreach (BalloonTips remove in removeList)
            {
                // An out-of-range balloon stays open while any balloon of the same kind is in
                // range, and is closed and dropped from ActiveList only when none is.
                if(currentInfo.Contains(remove.Info) == false)
                {
                    remove.SetVisible(false);
                    ActiveList.Remove(remove);
                }
            }
        }

        /// <summary>
        /// プレイヤーから一定距離に入っているか
        /// </summary>
        bool CheckRange(Transform player, Transform target, float range)
        {
            // With DebugRangeInfinity every distance test passes, which also makes CheckPriority
            // reject any balloon whose kind already has an open one.
            if (DebugRangeInfinity)
                return true;

            // y軸は無視して2点間を評価する
            Vector3 dis = player.position - target.position;
            dis.y = 0.0f;

            // The squared horizontal distance is compared with range as is, so range is in squared
            // units: dx 3 and dz 4 give 25, which fails for a range of 20 and passes for 30.
            if (dis.sqrMagnitude > range)
                return false;

            return true;
        }

        /// <summary>
        /// 自機視線で死角に入っているか
        /// </summary>
        bool CheckNG(Transform player, Transform target)
        {
            // y軸方向は無視しないで、視点より下に潜っていないか
            var val1 = CameraTransform.position - target.position;
            var val2 = CameraTransform.position - player.position;
            // Compares squared distances from the camera with a margin of 10. A player at 5 units
            // (25) and a target at 3 (9) give 9 < 15, so the target is NG; a target at 4 (16) is
            // not.
            if ((val1.sqrMagnitude) < (val2.sqrMagnitude - 10.0f))
                return true;

            return false;
        }

        /// <summary>
        /// 表示優先度チェック
        /// </summary>
        bool CheckPriority(List<BalloonTips> activeList, BalloonTips tips, float range)
        {
            // Only open balloons of the same kind are compared, with the candidate as the centre,
            // so different kinds never block each other.
            foreach (BalloonTips cur in activeList)
            {
                if (cur.Info == tips.Info)
                {
                    if (CheckRange(tips.transform, cur.transform, range) == true)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        void AddTips(Transform target, BalloonTips.InfoType info, float offset)
        {
            // The balloon is parented here and placed once at the target's position, so it does
            // not follow the target afterwards. No camera is passed, so each balloon takes the
            // main camera itself.
            var m_tips = Object.Instantiate(BalloonTipsPrefab, transform);
            m_tips.transform.position = target.position;
            BalloonTips tips = m_tips.GetComponent<BalloonTips>();
            tips.TipsInitialize(info, offset, Scale, changeTimer);
            TipsList.Add(tips);
        }

    };
}
