/*
 * Lazily created singleton that lives in its own "SpriteLayer" scene. It loads the Hito and Oni
 * icons for every character in the master data, plus a lock icon, and serves them by character ID.
 * Start begins CoLoadAll, and IsLoadComplete becomes true only after every load operator has been
 * yielded. DestroyAsync clears the static instance and unloads the scene, which destroys the
 * object and lets OnDestroy release every operator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ChaseGame.System
{
    public class CharaSpriteDataManager : MonoBehaviour
    {
        static CharaSpriteDataManager m_instance;

        static Scene m_LayerScene;

        /// <summary>
        /// Sized [character count, 2]. Rows follow the master-data order, and columns are
        /// (int)CharaDispState for Hito and Oni.
        /// </summary>
        ContentsAssetLoadOperator<Sprite>[,] m_IconOperator;


        ContentsAssetLoadOperator<Sprite> m_LockImageOperators;

        /// <summary>
        /// Keyed by charaID. Each array is indexed by (int)CharaDispState.
        /// </summary>
        private Dictionary<int, Sprite[]> m_characterIconSprites;
        private Dictionary<int, Sprite[]> m_characterSprites;
        //---------------------------------------------------------
        private Sprite m_lockSprite;

        private bool isComplete;

        public static CharaSpriteDataManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    Create();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// Creates the scene and the object together. Unloading that scene in DestroyAsync is what
        /// destroys the manager.
        /// </summary>
        public static void Create()
        {
            if (m_instance == null)
            {
                m_LayerScene = SceneManager.CreateScene("SpriteLayer");
                var go = new GameObject("SpriteManager");
                SceneManager.MoveGameObjectToScene(go, m_LayerScene);
                m_instance = go.AddComponent<CharaSpriteDataManager>();
                m_instance.isComplete = false;
            }
        }

        /// <summary>
        /// The instance is cleared first, so the next Instance access builds a fresh manager and
        /// scene. Nothing is unloaded if the scene is not valid.
        /// </summary>
        public static IEnumerator DestroyAsync()
        {
            m_instance = null;

            if (m_LayerScene.IsValid())
            {
                Debug.Log("DestroyAsync");
                yield return SceneLoader.UnloadSceneAsync(m_LayerScene);
            }
        }

        public bool IsLoadComplete
        {
            get { return isComplete; }
        }

        /// <summary>
        /// The dictionary is created in CoLoadAll, so this must not be called before loading has
        /// started. Unknown IDs, or states other than Hito and Oni, return null.
        /// </summary>
        public Sprite GetCharacterIconSprite(int characterID, CharaDispState state)
        {
            if (m_characterIconSprites.ContainsKey(characterID))
            {
                if (state == CharaDispState.Hito || state == CharaDispState.Oni)
                {
                    return m_characterIconSprites[characterID][(int) state];
                }
            }
            return null;
        }

        public Sprite GetCharacterSprite(int characterID, CharaDispState state)
        {
            if (m_characterSprites.ContainsKey(characterID))
            {
                if (state == CharaDispState.Hito || state == CharaDispState.Oni)
                {
                    return m_characterSprites[characterID][(int) state];
                }
            }
            return null;
        }

        public Sprite GetLockCharacterIcon()
        {
            return m_lockSprite;
        }
        private CharaSpriteDataManager()
        {
            m_characterIconSprites = null;
            m_characterSprites = null;
            m_lockSprite = null;
            isComplete = false;
        }

        void Start()
        {
            StartCoroutine(CoLoadAll());
        }

        /// <summary>
        /// Every load is started before any is awaited, so they run concurrently. The second loop
        /// then collects them in order.
        /// </summary>
        private IEnumerator CoLoadAll()
        {
            var masterData = MasterDataManager.LoadMasterData();
            var chara = masterData.CharaData;

            m_characterIconSprites = new Dictionary<int, Sprite[]>();
            m_characterSprites = new Dictionary<int, Sprite[]>();

            m_IconOperator = new ContentsAssetLoadOperator<Sprite>[chara.param.Count, 2];

            for (int i = 0; i < chara.param.Count; i++)
            {

                var filename = string.Empty;
                var path = string.Empty;

                // The ID is padded to three digits. For example, charaID 7 gives
                // "ui_hito_icon_007.png", and the Oni name becomes "ui_oni_icon_007.png".
                filename = "ui_hito_icon_" + chara.param[i].charaID.ToString("D3") + ".png";
                path = filename;
                m_IconOperator[i, (int)CharaDispState.Hito] = ContentsAssetLoader.LoadUIAsset<UnityEngine.Sprite>("CharacterIcon", path);

                filename = filename.Replace("hito", "oni");
                path = filename;
                m_IconOperator[i, (int)CharaDispState.Oni] = ContentsAssetLoader.LoadUIAsset<UnityEngine.Sprite>("CharacterIcon", path);
            }

            m_LockImageOperators = ContentsAssetLoader.LoadUIAsset<UnityEngine.Sprite>("CharacterSetting", "Textures/Main/ui_unbanned_icon.png");

            for (int i = 0; i < chara.param.Count; i++)
            {
                var tmpIconSprite = new Sprite[2];

                for (CharaDispState charaState = CharaDispState.Hito; (int) charaState < 2; charaState++)
                {
                    yield return m_IconOperator[i, (int) charaState];

                    tmpIconSprite[(int) charaState] = m_IconOperator[i, (int) charaState].resource;

                }
                // Add throws if the master data lists the same charaID twice.
                m_characterIconSprites.Add(chara.param[i].charaID, tmpIconSprite);
            }
            yield return m_LockImageOperators;
            m_lockSprite = m_LockImageOperators.resource;

            isComplete = true;
        }

        /// <summary>
        /// The release loop expects every slot to be filled, which holds once the first loop of
        /// CoLoadAll has run.
        /// </summary>
        void OnDestroy()
        {
            //----------------------------------------------
            // 解放
            if (m_IconOperator != null)
            {
                var arr = m_IconOperator;
                var end0 = arr.GetUpperBound(0);
                var end1 = arr.GetUpperBound(1);

                for (int i = arr.GetLowerBound(0); i <= end0; ++i)
                {
                    for (int j = arr.GetLowerBound(1); j <= end1; ++j)
                    {
                        arr[i, j].Release();
                    }
                }
                m_IconOperator = null;
            }

            if (m_LockImageOperators != null)
            {
                m_LockImageOperators.Release();
                m_LockImageOperators = null;
            }
            //------------------------------------------------

            m_characterIconSprites = null;
            m_characterSprites = null;
            m_lockSprite = null;
            isComplete = false;
        }
    }
}
