/*
 * Keeps one process-wide holder of master data. The first LoadMasterData call creates a separate
 * runtime scene, puts a new GameObject there and adds this component, whose OnEnable loads the
 * MasterSet asset. Later calls to GetInstance return that same component, and each table property
 * forwards to the loaded MasterSet. GetItemName builds on those tables: it uses BaseID to split an
 * item identifier into a category and a number, then reads the display name from the matching
 * table.
 */
using ChaseGame;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// マスターデータ的なConstDataの管理管理
/// </summary>
public class MasterDataManager : MonoBehaviour
{
    // シングルトンインスタンス
    private static MasterDataManager _instance = null;
    /// <summary>
    /// OnEnable fills this and OnDisable clears it. Every table property below dereferences it, so
    /// while it is null they throw instead of returning null.
    /// </summary>
    private MasterSet m_MasterSet;//マスターデータセット
    /// <summary>
    /// Holds the scene created in LoadMasterData, which passes it in through SetScene right after
    /// the component is added.
    /// </summary>
    private Scene m_scene;

    /// <summary>
    /// Scriptをマスターデータシーンに配置 
    /// </summary>
    public static MasterDataManager LoadMasterData()
    {
        // Only the first call builds anything. Later calls return the existing instance and create
        // no further scene or object.
        if (_instance == null)
        {
            //MasterDataSceneを作成
            Scene scene = SceneManager.CreateScene("MasterDataLayer");
            // The object starts in the active scene and is then moved, so it ends up in the
            // dedicated master data scene.
            GameObject obj = new GameObject("MasterDataObject");
            SceneManager.MoveGameObjectToScene(obj, scene);
            // AddComponent on an active object runs OnEnable at once, so the master set load has
            // already been attempted when this call returns.
            _instance = obj.AddComponent<MasterDataManager>();

            if (_instance != null)
            {
                _instance.SetScene(scene);
            }
        }

        // Every call after the first returns this same instance.
        return _instance;
    }
   
    /// <summary>
    /// 静的メソッドによるInstance取得
    /// </summary>
    /// <remarks>ReadOnlyで使ってください</remarks>
    /// <returns>MasterDataManager</returns>
    public static MasterDataManager GetInstance()
    {
        // Returns null until LoadMasterData has run, because this method never creates the
        // instance itself.
        return _instance;
    }

    /// <summary>
    /// Returns null for a null or empty string, an identifier BaseID rejects, a category with no
    /// name, or a number missing from its table. For example, if BaseID reports category Skill and
    /// number 12, the first SkillData row with skillID 12 supplies the name.
    /// </summary>
    public string GetItemName(string itemIdentifier)
    {
        if (string.IsNullOrEmpty(itemIdentifier)) { return null; }
        if (!BaseID.IsItemIdentifier(itemIdentifier)) { return null; }

        // Most categories match rows by this extracted number. The customize categories below
        // compare the whole identifier string against row ids instead.
        ItemCategory Category = BaseID.GetCategory(itemIdentifier);
        int identifier = BaseID.GetItemIdNo(itemIdentifier);


        switch (Category)
        {
            case ItemCategory.Ability:
            {
                var data = AbilityData.param?.FirstOrDefault(e => e.abilityID == identifier);
                if (data != null)
                {
                    return data.name;
                }
                break;
            }

            case ItemCategory.Skill:
            {
                var data = SkillData.param?.FirstOrDefault(e => e.skillID == identifier);
                if (data != null)
                {
                    return data.name;
                }
                break;
            }

            case ItemCategory.Chat:
            {
                var data = ChatData.param?.FirstOrDefault(e => e.chatID == identifier);
                if (data != null)
                {
                    return data.name;
                }
                break;
            }

            case ItemCategory.Consumable:
            {
                // Only number 1 has a name, a fixed literal. Any other consumable number falls
                // through to null.
                if (identifier == 1) { return "ヨっちゃんキャンディ"; }

                break;
            }

            case ItemCategory.CustomizeBody:
            {
                // Customize rows are keyed by the full identifier string, not by the number from
                // GetItemIdNo.
                var data = CharaBody.param?.FirstOrDefault(e => e.id == itemIdentifier);
                if (data != null)
                {
                    return data.name;
                }
                break;
            }

            case ItemCategory.CustomizeHeadAcc:
            {
                var data = CharaHeadAcc.param?.FirstOrDefault(e => e.id == itemIdentifier);
                if (data != null)
                {
                    return data.name;
                }
                break;
            }

            case ItemCategory.CustomizeShoes:
            {
                var data = CharaFoot.param?.FirstOrDefault(e => e.id == itemIdentifier);
                if (data != null)
                {
                    return data.name;
                }
                break;
            }

            case ItemCategory.CustomizeOther:
            {
                var data = CharaOthers.param?.FirstOrDefault(e => e.id == itemIdentifier);
                if (data != null)
                {
                    return data.name;
                }
                break;
            }

            case ItemCategory.CustomizeWeapon:
            {
                var data = CharaWeapon.param?.FirstOrDefault(e => e.id == itemIdentifier);
                if (data != null)
                {
                    return data.name;
                }
                break;
            }

            case ItemCategory.Fragment:
            {
                // Fragments are looked up by character id, and their name comes from kakeraName
                // rather than from name.
                var data = CharaData.param?.FirstOrDefault(e => e.charaID == identifier);
                if(data == null) break;
                return data?.kakeraName;
            }

            case ItemCategory.Gear:
            {
                // Every gear number gets the same fixed name, without a table lookup.
                return "ギア";
            }

            case ItemCategory.Shogo:
            {
                var data = Shogo.param.FirstOrDefault(e => e.id == identifier);
                if (data != null)
                {
                    return data.name;
                }
                break;
            }

            case ItemCategory.Emote:
            {
                // For emotes, the description field serves as the display name.
                var data = Emote.param.FirstOrDefault(e => e.id == identifier);
                if (data != null)
                {
                    return data.description;
                }
                break;
            }

            case ItemCategory.BGM:
            {
                // BGM lookup goes through the model's own GetBGMItemData method instead of
                // searching param here.
                var data = Bgm.GetBGMItemData(identifier);
                if (data != null)
                {
                    return data.title;
                }
                break;
            }

            // This category is accepted and returns null without the error log.
            case ItemCategory.LoseOmake:
            {
                break;
            }

            // Any category not listed above is logged as an error and also yields null.
            default:
            {
                Debug.LogError($"対応していないカテゴリ {Category}");
                break;
            }
        }

        // Every case that breaks ends here, so each failed lookup returns null.
        return null;
    }

    /// <summary>
    /// Each property reads m_MasterSet on every access. It reflects whichever set is loaded now and
    /// fails while none is loaded.
    /// </summary>
    public BattleItemModel BattleItem => m_MasterSet.BattleItem;
    public CharaDataModel CharaData => m_MasterSet.CharaData;
    public SkillDataModel SkillData => m_MasterSet.SkillData;
    public AbilityModel AbilityData => m_MasterSet.AbilityData;
    public ExperiencePointModel EXPTable => m_MasterSet.EXPTable;
    public TipsModel Tips => m_MasterSet.Tips;
    public BalloonTipsModel BalloonTips => m_MasterSet.BalloonTips;
    public ShogoModel Shogo => m_MasterSet.Shogo;
    public EmoteModel Emote => m_MasterSet.Emote;
    public BGMItemModel Bgm => m_MasterSet.Bgm;
    public ConsumeItemModel ConsumeItem => m_MasterSet.ConsumeItem;
    public MedalDataModel Medal => m_MasterSet.Medal;

	public CharaBodyModel CharaBody => m_MasterSet.CharaBody;
	public CharaBodyEquipModel CharaBodyEquip => m_MasterSet.CharaBodyEquip;
	public CharaHeadModel CharaHead => m_MasterSet.CharaHead;
	public CharaHeadAccModel CharaHeadAcc => m_MasterSet.CharaHeadAcc;
	public CharaHeadAccEquipModel CharaHeadAccEquip => m_MasterSet.CharaHeadAccEquip;
	public CharaFootModel CharaFoot => m_MasterSet.CharaFoot;
	public CharaFootEquipModel CharaFootEquip => m_MasterSet.CharaFootEquip;
	public CharaOthersModel CharaOthers => m_MasterSet.CharaOthers;
	public CharaOthersEquipModel CharaOthersEquip => m_MasterSet.CharaOthersEquip;
	public CharaWeaponModel CharaWeapon => m_MasterSet.CharaWeapon;
	public CharaWeaponEquipModel CharaWeaponEquip => m_MasterSet.CharaWeaponEquip;

    public AdditionalGachaItemModel AdditionalGachaItem => m_MasterSet.additionalGachaItem;
    public LevelBonusModel LevelBonus => m_MasterSet.LevelBonus;
    public StageDataModel StageData => m_MasterSet.StageData;

    public BirthdayDataModel BirthdayData => m_MasterSet.BirthdayData;//誕生日マスタ

    public SakasamaTowerModel SakasamaTowerData => m_MasterSet.SakasamaTowerData;//逆様タワーのマスタ

    // トロフィーのマスタ
    public TrophyModel Trophy => m_MasterSet.Trophy;

    // ミッションのマスタ
    public MissionModel Mission => m_MasterSet.Mission;

    public MissionRewardModel MissionReward => m_MasterSet.MissionReward;

    // チャットのマスタ
    public ChatDataModel ChatData => m_MasterSet.Chat;

    public ChatDefaultPresetDataModel ChatDefaultPreset => m_MasterSet.ChatDefaultPreset;
    

    // 共通パラメータ
    public ComParameterModel ComParameter => m_MasterSet.ComParameter;

    
	/// <summary>
	/// Because this is private, only LoadMasterData assigns the scene, right after adding the
	/// component.
	/// </summary>
	private void SetScene(Scene scene)
    {
        m_scene = scene;
    }
	
	/// <summary>
	/// This runs on every enable, so re-enabling the component loads the asset named MasterSet
	/// again through ContentsAssetLoader and replaces the stored set.
	/// </summary>
	public void OnEnable()
	{
		//Addressableシステムからのロード
		m_MasterSet = ContentsAssetLoader.LoadMasterDataSync<MasterSet>("MasterSet");
	}
	
	/// <summary>
	/// Dropping the reference means table properties and any GetItemName lookup past the early null
	/// checks throw until the component is enabled again.
	/// </summary>
	private void OnDisable()
	{
		m_MasterSet = null;
	}
}
