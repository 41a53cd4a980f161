using UnityEngine;

namespace TestModeSkeleton
{
    /// <summary>
    /// Scene-wide singleton: finds an existing component of type T or creates a GameObject holding
    /// one, and initializes it once.
    /// </summary>
    public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
    {
        //生成したインスタンスを保持するstatic変数
        static T instance;
        bool bInitialized;

        //staticなインスタンス取得
        public static T Instance
        {
            get
            {
                return init();
            }
        }

        static T init()
        {
            if (instance == null)
            {
                //インスタンスを探して
                var found = FindObjectOfType(typeof(T)) as T;

                //見つからなかった場合は生成
                if (found == null)
                {
                    // The created object is named after the type; it is not marked to survive
                    // scene loads here.
                    found = new GameObject(typeof(T).Name).AddComponent<T>();
                }

                if (found != null)
                {
                    //初期化
                    if (!found.bInitialized)
                    {
                        // bInitialized guards initialize against running twice when Awake and
                        // Instance both reach init; overrides must call the base to set it.
                        found.initialize();
                    }
                }

                instance = found;
            }

            return instance;
        }

        protected virtual void initialize()
        {
            this.bInitialized = true;
        }

        protected virtual void Awake()
        {
            //既に存在していたら自分を消す
            if (instance != null && instance != this)
            {
                // Only the duplicate component is destroyed, not its GameObject.
                Destroy(this);

                return;
            }

            //初期化する
            init();
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                // Cleared so the next Instance access finds or creates a fresh one instead of
                // returning a destroyed object.
                instance = null;
            }
        }
    }
}
