/*
 * Keeps one debug object in its own runtime scene and draws colored line segments with pooled
 * primitives. Create makes the scene and the singleton component once. On Start the component
 * fills two pools: 50 spheres and 50 cubes, each with no collider and its own unlit material. Line
 * takes two spheres as end markers and one cube as the segment, picking each by a round-robin
 * index. Used objects stay where they were placed until the index wraps around and they are moved
 * again. Destroy hands the scene to SceneLoader for unloading.
 */
using UnityEngine;

/*
 * プリミティブ ゲームオブジェクトを簡単に生成する Util です。
*/

namespace ChaseGame
{
    /// <summary>
    /// プリミティブ ゲームオブジェクトを簡単に生成する Util です。
    /// </summary>
    public class DebugPrimitiveObject : MonoBehaviour
    {
        #region Member

        /// <summary>
        /// Set only by Create. Create returns early while this is non-null, so repeated calls make
        /// no second object.
        /// </summary>
        public static DebugPrimitiveObject Instance { get; protected set; }

        /// <summary>
        /// Holds the scene made by Create. Destroy checks IsValid first, so calling it before
        /// Create skips the unload.
        /// </summary>
        private static UnityEngine.SceneManagement.Scene s_Scene;

        /// <summary>
        /// These pools are filled in Start. Until then they are null, and the getters return null.
        /// </summary>
        private global::System.Collections.Generic.List<GameObject> m_PointList;
        private global::System.Collections.Generic.List<GameObject> m_LineList;
        /// <summary>
        /// These cursors are static, so every instance shares them and they outlive the component.
        /// They advance before each read, so the first item handed out is index 1, and index 0 is
        /// used only after a wrap.
        /// </summary>
        private static int m_PointIndex = 0;
        private static int m_LineIndex = 0;

        #endregion //Member

        public static void Create()
        {
            if (Instance != null)
            {
                return;
            }
            // The debug object is placed in a separate scene so it can be unloaded apart from the
            // game scenes.
            s_Scene = UnityEngine.SceneManagement.SceneManager.CreateScene("DebugPrimitive");

            GameObject obj = new GameObject("DebugPrimitiveObject", typeof(DebugPrimitiveObject));
            Instance = obj.GetComponent<DebugPrimitiveObject>();
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(obj, s_Scene);
        }

        public static void Destroy()
        {
            if (s_Scene.IsValid())
            {
                SceneLoader.UnloadSceneAsync(s_Scene);
            }
        }

        #region Unity Lifecycle

        private void Start()
        {
            // The shader is found once by name and shared by every material. Each object still
            // gets its own Material instance, so setting one color does not tint the others.
            var shader = Shader.Find("Universal Render Pipeline/Unlit");

            m_PointList = new global::System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < 50; ++i)
            {
                GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                obj.transform.SetParent(this.transform);
                m_PointList.Add(obj);

                // Spheres are 0.2 units across and start inactive. Line activates them when it
                // uses them.
                obj.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                obj.SetActive(false);

                // Collider 削除
                Destroy(obj.GetComponent<SphereCollider>());

                obj.GetComponent<MeshRenderer>().material = new Material(shader);
            }

            m_LineList = new global::System.Collections.Generic.List<GameObject>();
            // Cubes keep unit scale here. Line sets their scale each time it uses one.
            for (int i = 0; i < 50; ++i)
            {
                GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Cube);
                obj.transform.SetParent(this.transform);
                m_LineList.Add(obj);
                obj.SetActive(false);

                // Collider 削除
                Destroy(obj.GetComponent<BoxCollider>());

                obj.GetComponent<MeshRenderer>().material = new Material(shader);
            }
        }

        /// <summary>
        /// Only the point pool is cleared and released here.
        /// </summary>
        private void OnDestroy()
        {
            m_PointList.Clear();
            m_PointList = null;
        }

        #endregion


        /// <summary>
        /// ポイント取得
        /// </summary>
        /// <returns></returns>
        private GameObject GetDebugPoint()
        {
            if (m_PointList == null)
            {
                return null;
            }

            // The cursor is incremented, then wrapped. With 50 items, index 49 becomes 50, fails
            // the bound check and resets to 0.
            m_PointIndex++;

            if (m_PointIndex >= m_PointList.Count)
            {
                m_PointIndex = 0;
            }

            return m_PointList[m_PointIndex];
        }

        /// <summary>
        /// ライン取得
        /// </summary>
        /// <returns></returns>
        private GameObject GetLine()
        {
            if (m_LineList == null)
            {
                return null;
            }

            m_LineIndex++;

            if (m_LineIndex >= m_LineList.Count)
            {
                m_LineIndex = 0;
            }

            return m_LineList[m_LineIndex];
        }

        /// <summary>
        /// ラインの描画
        /// </summary>
        public void Line(Vector3 p1, Vector3 p2, Color col)
        {
            // 頂点計算
            var p1Obj = GetDebugPoint();
            // Each call uses two points and one line. The point pool therefore wraps after 25
            // calls and the line pool after 50, and then the oldest markers are reused. Start must
            // have run first so the pools exist.
            var p2Obj = GetDebugPoint();
            p1Obj.SetActive(true);
            p2Obj.SetActive(true);

            p1Obj.transform.position = p1;
            p2Obj.transform.position = p2;
            p1Obj.GetComponent<MeshRenderer>().material.color = col;
            p2Obj.GetComponent<MeshRenderer>().material.color = col;

            // ライン計算
            var lineObj = GetLine();
            lineObj.SetActive(true);

            // The cube is centered between the two points. For example, p1=(0,0,2) and p2=(0,0,0)
            // give a center of (0,0,1).
            lineObj.transform.position = (p1 + p2) * 0.5f;

            Vector3 forward = p1 - p2;
            // The cube is 0.05 thick, and its z length is the distance between the points. In the
            // example above, forward is (0,0,2) with magnitude 2, so the cube spans both points.
            lineObj.transform.localScale = new Vector3(0.05f, 0.05f, forward.magnitude);
            // LookRotation turns the cube's stretched z axis along p1-p2. A cube is symmetric, so
            // the direction's sign does not matter.
            lineObj.transform.rotation = Quaternion.LookRotation(forward.normalized);
            lineObj.GetComponent<MeshRenderer>().material.color = col;
        }

        /// <summary>
        /// LateUpdate
        /// </summary>
        private void LateUpdate()
        {
        }
    }
}
