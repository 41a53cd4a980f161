/*
 * Turns ids, names and enum values into Addressables addresses and queues load requests for them.
 * Most methods format an address, build a request whose completion goes to a callback or a
 * ContentsAssetLoadOperator, queue it on the AssetLoader singleton and return it at once, so the
 * asset arrives later. IsExists scans the registered locator keys, which lets some loaders skip or
 * swap an address before anything is queued. The two Sync loaders call Addressables directly and
 * block until the asset is ready. They keep one handle per address in a static dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// Addressable を使ったアセットローダー
/// </summary>
public static class ContentsAssetLoader
{
    // One handle per address of synchronous loads; kept so the returned assets stay loaded.
    private static readonly Dictionary<string, AsyncOperationHandle> s_syncLoadHandles = new Dictionary<string, AsyncOperationHandle>();
    /// <summary>
    /// Addressabels Key にアドレスが登録されているか判定
    /// Contents として扱っているアドレスの判定が目的であるため、Unity標準で存在しているアドレスの判定には使えない。
    /// </summary>
    public static bool IsExists(string address)
    {
        // Compares the string form of every key in every registered resource locator, so the cost
        // grows with the total key count. It returns true on the first key equal to the address,
        // and false when nothing matches or no locators exist.
        foreach (var loc in Addressables.ResourceLocators)
        {
            foreach (var k in loc.Keys)
            {
                if (k.ToString() == address)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private static string GetModelTypeCodeString(ModelType type)
    {
        // Maps the model type to the code used in animator controller addresses. Any value other
        // than Hito or Oni throws ArgumentException, so a new ModelType member needs a case here.
        switch (type)
        {
            case ModelType.Hito:
                return "hito";
            case ModelType.Oni:
                return "oni";
            default:
                throw new System.ArgumentException();
        }
    }

    /// <summary>
    /// The operator is created first so the request can be built with the operator's callback as
    /// its completion target. The request is then queued and the operator is returned for the
    /// caller to watch. exclusionMode is forwarded to the request unchanged.
    /// </summary>
    public static ContentsAssetLoadOperator<T> LoadAssetsByKey<T>(object key, bool exclusionMode = false) where T : Object
    {
        var ret = new ContentsAssetLoadOperator<T>();
        ret.request = new SimpleLoadRequest<T>(key, exclusionMode, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    // キャラかぶり物モデル読み込み
    public static SimpleLoadRequest<GameObject> LoadCharaBodyModel(string prefabName, System.Action<object, GameObject> callback)
    {
        // The load is only queued here; callback runs when AssetLoader processes the request, and
        // the returned request is the caller's handle on that pending load.
        var request = new SimpleLoadRequest<GameObject>($"model/chara/body/{prefabName}", callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }
    /// <summary>
    /// Uses the same model/chara/body/ prefix as LoadCharaBodyModel, so checking first tells
    /// whether that load's address is registered.
    /// </summary>
    public static bool IsExistsBodyModel(string prefabName)
    {
        return ContentsAssetLoader.IsExists($"model/chara/body/{prefabName}");
    }

    // キャラ頭モデル読み込み
    public static SimpleLoadRequest<GameObject> LoadCharaHeadModel(string prefabName, System.Action<object, GameObject> callback)
    {
        var request = new SimpleLoadRequest<GameObject>($"model/chara/head/{prefabName}", callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }
    public static bool IsExistsHeadModel(string prefabName)
    {
        return ContentsAssetLoader.IsExists($"model/chara/head/{prefabName}");
    }
    // デフォルトの頭廃名程を取得
    public static string GetDefaultHeadPrefabName(ModelType type, int idChara)
    {
        // Pads the id to three digits and adds a type suffix: Oni with idChara 12 gives
        // head_default_012_o. The name has no folder part; LoadCharaHeadModel adds
        // model/chara/head/. Other types throw ArgumentException.
        switch (type)
        {
            case ModelType.Hito:
                return $"head_default_{idChara:D3}_h";
            case ModelType.Oni:
                return $"head_default_{idChara:D3}_o";
            default:
                throw new System.ArgumentException();
        }
    }

    public static SimpleLoadRequest<GameObject> LoadCharaHeadAccModel(string prefabName, System.Action<object, GameObject> callback)
    {
        var request = new SimpleLoadRequest<GameObject>($"model/chara/headacc/{prefabName}", callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }
    public static bool IsExistsHeadAccModel(string prefabName)
    {
        return ContentsAssetLoader.IsExists($"model/chara/headacc/{prefabName}");
    }

    public static SimpleLoadRequest<GameObject> LoadCharaShoesModel(string prefabName, System.Action<object, GameObject> callback)
    {
        var request = new SimpleLoadRequest<GameObject>($"model/chara/shoes/{prefabName}", callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }
    public static bool IsExistsShoesModel(string prefabName)
    {
        return ContentsAssetLoader.IsExists($"model/chara/shoes/{prefabName}");
    }

    public static SimpleLoadRequest<GameObject> LoadCharaWeaponModel(string prefabName, System.Action<object, GameObject> callback)
    {
        var request = new SimpleLoadRequest<GameObject>($"model/chara/weapon/{prefabName}", callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }
    public static bool IsExistsWeaponModel(string prefabName)
    {
        return ContentsAssetLoader.IsExists($"model/chara/weapon/{prefabName}");
    }

    // キャラアニメーターコントローラー読み込み
    public static SimpleLoadRequest<RuntimeAnimatorController> LoadCharaAnimatorController(ModelType type, int idChara, System.Action<object, RuntimeAnimatorController> callback)
    {
        // GetModelTypeCodeString runs before the request exists, so an unsupported type throws
        // without queueing anything. For example, idChara 7 with Oni gives
        // model/chara/anim/ctrl_007_oni.
        var request = new SimpleLoadRequest<RuntimeAnimatorController>($"model/chara/anim/ctrl_{idChara:D3}_{GetModelTypeCodeString(type)}", callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }

    // その他
    public static SimpleLoadRequest<GameObject> LoadCharaOthersModel(string prefabName, System.Action<object, GameObject> callback)
    {
        var request = new SimpleLoadRequest<GameObject>($"model/chara/others/{prefabName}", callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }
    public static bool IsExistsOthersModel(string prefabName)
    {
        return ContentsAssetLoader.IsExists($"model/chara/others/{prefabName}");
    }

#region character body anim serifu
    // キャラアニメーションクリップ読み込み
    public static SimpleLoadRequest<AnimationClip> LoadCharaBodyAnimation(string clipName, System.Action<object, AnimationClip> callback)
    {
        var ret = new ContentsAssetLoadOperator<AnimationClip>();
        var request = new SimpleLoadRequest<AnimationClip>($"model/chara/anim/{clipName}", callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }

    // キャラのエモートボディアニメーションClip読み込み
    public static SimpleLoadRequest<AnimationClip> LoadCharaBodyEmoteAnimation(int id, System.Action<object, AnimationClip> callback)
    {
        var ret = new ContentsAssetLoadOperator<AnimationClip>();
        // The emote id is padded to three digits: id 5 loads model/chara/anim/anim_emote_005.
        var request = new SimpleLoadRequest<AnimationClip>($"model/chara/anim/anim_emote_{id:D3}", callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }

    // キャラのエモート表情アニメーションClip読み込み
    public static SimpleLoadRequest<AnimationClip> LoadCharaFaceEmoteAnimation(int id, System.Action<object, AnimationClip> callback)
    {
        var ret = new ContentsAssetLoadOperator<AnimationClip>();
        var address = $"model/chara/anim/anim_emote_face_{id:D3}";
        // Unlike the body emote loader, this one checks the address first. When the face clip is
        // missing it returns null, nothing is queued and the callback never runs, so callers must
        // handle a null request.
        if (!ContentsAssetLoader.IsExists(address))
        {
            return null;
        }
        var request = new SimpleLoadRequest<AnimationClip>(address, callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }
#endregion

    public static SimpleLoadRequest<GameObject> LoadCharaAttackEffect(int idChara, System.Action<object, GameObject> callback)
    {
        var key = $"model/chara/effect/eff_{idChara:D3}_attack";
        // When the character's effect is not registered, an error is logged and the address
        // switches to the id 000 effect. The fallback is queued without its own existence check,
        // so a request is always queued.
        if (!ContentsAssetLoader.IsExists(key))
        {
            Debug.LogError("攻撃エフェクト(" + key + ")が見つからないのでダミーを読みこみます");
            key = $"model/chara/effect/eff_000_attack";
        }
        var request = new SimpleLoadRequest<GameObject>(key, callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }

    /// <summary>
    /// ItemModelのアセット読み込み
    /// prefabはParticleSystemがAsyncOperationHandle.Resultが呼ばれた段階で非同期処理を開始してしまうため扱えない。呼び出しスレッドを止める形でロードすること。
    /// </summary>
    public static ContentsAssetLoadOperator<T> LoadItemModelAsset<T>(string path) where T : class
    {
        var ret = new ContentsAssetLoadOperator<T>();
        // The address is the item model folder plus path as given: path a.prefab gives
        // Assets/ChaseGame/model/Item/a.prefab.
        var address = "Assets/ChaseGame/model/Item/" + path;
        ret.request = new SimpleLoadRequest<T>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

#region audio
    // オーディオ設定情報を読み込み
    public static MultiLoadRequest<UnityEngine.Object> LoadAudioSettings(System.Action<string, IList<UnityEngine.Object>> callback)
    {
        // Every asset under the audio/settings key is loaded as UnityEngine.Object in one request,
        // with the exclusion flag set, and the whole list goes to callback.
        var request = new MultiLoadRequest<UnityEngine.Object>("audio/settings", true, callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }

    // オーディオ BGM を読み込み
    public static SimpleLoadRequest<AudioClip> LoadAudioBgm(string label, System.Action<object, AudioClip> callback)
    {
        // BGM is loaded as a single clip with the exclusion flag true, the same flag every audio
        // loader here passes.
        var request = new SimpleLoadRequest<AudioClip>($"audio/bgm/{label}", true, callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }

    // オーディオ ボイスを読み込み
    public static MultiLoadRequest<AudioClip> LoadAudioVox(int idChara, System.Action<string, IList<AudioClip>> callback)
    {
        // A character's voice clips come as one list under a single key, with the id padded to
        // three digits: 3 gives audio/vox/003.
        var request = new MultiLoadRequest<AudioClip>($"audio/vox/{idChara:D3}", true, callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }

    // オーディオ ボイスを読み込み
    public static MultiLabelLoadRequest<AudioClip> LoadAudioVoxLabel(string tag, System.Action<string, IList<AudioClip>> callback)
    {
        // Here tag is a label, not an address. MultiLabelLoadRequest first resolves every
        // AudioClip location carrying it, then loads them all.
        var request = new MultiLabelLoadRequest<AudioClip>(tag, true, callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }

    // SE を読み込み
    public static MultiLoadRequest<AudioClip> LoadAudioSfx(string category, System.Action<string, IList<AudioClip>> callback)
    {
        var request = new MultiLoadRequest<AudioClip>($"audio/sfx/{category}", true, callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);
        return request;
    }

    // UI_Root配下のアドレス取得
    public static string GetUIAssetAddress(string category, string path)
    {
        // Shared by LoadUIAsset and LoadUIAssetExclusion so both use one address form: category
        // Title and path bg.png give Assets/ChaseGame/UI/Title/bg.png.
        return $"Assets/ChaseGame/UI/{category}/{path}";
    }

    // UI のアセット読み込みを個別で行う場合
    public static ContentsAssetLoadOperator<T> LoadUIAsset<T>(string category, string path) where T : class
    {
        var ret = new ContentsAssetLoadOperator<T>();
        var address = GetUIAssetAddress(category, path);
        ret.request = new SimpleLoadRequest<T>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }
    public static ContentsAssetLoadOperator<T> LoadUIAssetExclusion<T>(string category, string path) where T : class
    {
        var ret = new ContentsAssetLoadOperator<T>();
        var address = GetUIAssetAddress(category, path);
        // Differs from LoadUIAsset only in passing true as the request's exclusion flag.
        ret.request = new SimpleLoadRequest<T>(address, true, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }
#endregion

    public static ContentsAssetLoadOperator<Sprite> LoadGenericIcon(ItemCategory category)
    {
        var name = "";
        // Each listed category maps to a fixed file name. Any other category leaves the name
        // empty, and the request is still queued for the bare GenericIcon folder address.
        switch (category)
        {
            case ItemCategory.Ability: name = "ui_generic_icon_ability.png"; break;
            case ItemCategory.Chat: name = "ui_generic_icon_chat.png"; break;
            case ItemCategory.Emote: name = "ui_generic_icon_emote.png"; break;
            case ItemCategory.Gear: name = "ui_generic_icon_gear.png"; break;
            case ItemCategory.Shogo: name = "ui_generic_icon_shogo.png"; break;
            case ItemCategory.Skill: name = "ui_generic_icon_skill.png"; break;
            default: name = ""; break;
        }

        var ret = new ContentsAssetLoadOperator<Sprite>();
        var address = $"Assets/ChaseGame/UI/GenericIcon/{name}";
        ret.request = new SimpleLoadRequest<Sprite>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    /// <summary>
    /// 順番入れ替わる塔アイコン読み込み
    /// </summary>
    public static ContentsAssetLoadOperator<Sprite> LoadTowerImage(int towerID)
    {
        var ret = new ContentsAssetLoadOperator<Sprite>();
        // The tower id is padded to two digits with "00": 3 gives ui_tower_03.png, while ids of
        // 100 or more keep all their digits.
        var address = "Assets/ChaseGame/UI/SakasamaTower/Textures/Main/Tower/ui_tower_" + towerID.ToString("00") + ".png";
        ret.request = new SimpleLoadRequest<Sprite>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    /// <summary>
    /// 図を囲う枠読み込み
    /// </summary>
    public static ContentsAssetLoadOperator<Sprite> LoadTowerWakuImage(int towerWakuID)
    {
        var ret = new ContentsAssetLoadOperator<Sprite>();
        // Unlike LoadTowerImage, this id is not padded, so 1 gives ui_tower_base1.png.
        var address = "Assets/ChaseGame/UI/SakasamaTower/Textures/Main/ui_tower_base" + towerWakuID.ToString() + ".png";
        ret.request = new SimpleLoadRequest<Sprite>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    // スキルアイコンを読み込み
    public static ContentsAssetLoadOperator<Sprite> LoadSkillIcon(int idSkill)
    {
        var ret = new ContentsAssetLoadOperator<Sprite>();
        // The skill id is used unpadded: 12 gives ui_skill_icon_12.png.
        var address = $"Assets/ChaseGame/UI/SkillIcon/ui_skill_icon_{idSkill}.png";
        ret.request = new SimpleLoadRequest<Sprite>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    // チャットアイコンを読み込み
    public static ContentsAssetLoadOperator<Sprite> LoadChatIcon(ChaseGame.GameConstants.Role role, ChaseGame.GameConstants.ChatCategory category)
    {
        var ret = new ContentsAssetLoadOperator<Sprite>();
        // Only Getter maps to hito; every other role, Chaser included, selects the oni icon set.
        var suffix = (role == ChaseGame.GameConstants.Role.Getter) ? "hito" : "oni";
        // The category's integer value is padded to three digits. A category with value 5 and a
        // non-Getter role gives ui_chat_button_icon_oni_005.png.
        var address = "Assets/ChaseGame/UI/ChatItem/Textures/ChatButtonIcon/ui_chat_button_icon_" + suffix + "_" + ((int)category).ToString("D3") + ".png";
        ret.request = new SimpleLoadRequest<Sprite>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    // ボイスのアイコンを読み込み
    public static ContentsAssetLoadOperator<Sprite> LoadChatText(ChaseGame.GameConstants.ChatCategory category)
    {
        var ret = new ContentsAssetLoadOperator<Sprite>();
        // Uses the same three-digit category numbering as LoadChatIcon, but one image for all
        // roles.
        var address = "Assets/ChaseGame/UI/ChatItem/Textures/ChatButtonText/ui_chat_button_text_" + ((int)category).ToString("D3") + ".png";
        ret.request = new SimpleLoadRequest<Sprite>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }
    // バトルアイテム画像
    public static ContentsAssetLoadOperator<Sprite> LoadBattleItemIcon(int id)
    {
        var ret = new ContentsAssetLoadOperator<Sprite>();
        // The item id is padded to two digits: 7 gives ui_item_image_07.png.
        var address = $"Assets/ChaseGame/UI/GameUI/Textures/Item/ui_item_image_{id:D2}.png";
        ret.request = new SimpleLoadRequest<Sprite>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }


    public static ContentsAssetLoadOperator<Sprite> LoadKakeraIcon(string itemIdentifier)
    {
        // NOTE: 仮
        var path = "Assets/ChaseGame/UI/Textures/Kekera/";
        var ret = new ContentsAssetLoadOperator<Sprite>();
        ret.request = new SimpleLoadRequest<Sprite>(path, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    /// <summary>
    /// マッチング待機シーンに表示するランク読み込み
    /// </summary>
    public static ContentsAssetLoadOperator<Sprite> LoadMatchingRankIcon(int matchingRank)
    {
        // The rank is padded to two digits with "00": rank 2 loads matching_rank_02.png.
        var path = "Assets/ChaseGame/UI/MatchingRank/matching_rank_" + matchingRank.ToString("00") + ".png";
        var ret = new ContentsAssetLoadOperator<Sprite>();
        ret.request = new SimpleLoadRequest<Sprite>(path, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    public static ContentsAssetLoadOperator<T> LoadSystemAsset<T>(string path) where T : class
    {
        // Uses the same Prefabs prefix as LoadSystemAssetSync, so both resolve a given path to one
        // address.
        var address = "Assets/ChaseGame/Prefabs/" + path;
        var ret = new ContentsAssetLoadOperator<T>();
        ret.request = new SimpleLoadRequest<T>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    public static T LoadSystemAssetSync<T>(string path) where T : class
    {
        var address = "Assets/ChaseGame/Prefabs/" + path;

        // WaitForCompletion blocks the calling thread until the Addressables load ends, so the
        // asset is returned directly instead of through AssetLoader's queue.
        var op = Addressables.LoadAssetAsync<T>(address);
        var ret = op.WaitForCompletion();
        // The first handle of each address is kept for the lifetime of the application so the
        // returned object stays loaded; later ones are released.
        if (!s_syncLoadHandles.TryAdd(address, op))
        {
            Addressables.Release<T>(op);
        }

        return ret;
    }

    public static ContentsAssetLoadOperator<T> LoadMasterData<T>(string path) where T : class
    {
        // Master data lives under data/master/, so path is the rest of that address, as in
        // LoadMasterDataSync.
        var address = "data/master/" + path;
        var ret = new ContentsAssetLoadOperator<T>();
        ret.request = new SimpleLoadRequest<T>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    public static T LoadMasterDataSync<T>(string path) where T : class
    {
        var address = "data/master/" + path;

        var op = Addressables.LoadAssetAsync<T>(address);
        var ret = op.WaitForCompletion();
        // Same retention rule and dictionary as LoadSystemAssetSync. The data/master/ and
        // Assets/ChaseGame/Prefabs/ prefixes keep the two methods' keys apart.
        if (!s_syncLoadHandles.TryAdd(address, op))
        {
            Addressables.Release<T>(op);
        }

        return ret;
    }

    public enum CharaSpriteType
    {
        /// <summary>立ち絵/カットイン/アイコン全部 (使われていない)</summary>
        All = 0,
        /// <summary>立ち絵/カットイン</summary>
        Cutin = 1,
        /// <summary>アイコン</summary>
        Icon = 2,
    }

    /// <summary>
    /// LoadCharacterIcon and both LoadCharaImageDataset overloads taking a variation switch on
    /// these members. The latter throw on any value not listed, so a new member needs a case there.
    /// </summary>
    public enum CharaSpriteVariation
    {
        HitoNormal = 0,
        OniNormal = 2,
        HitoWin = 4,
    }

    public static ContentsAssetLoadOperator<Sprite> LoadCharacterIcon(int character, CharaSpriteVariation variation)
    {
        string prefix = null;
        // OniNormal selects oni. HitoNormal, HitoWin and any value outside the enum fall through
        // to hito, so this method never throws on the variation.
        switch (variation)
        {
            case CharaSpriteVariation.OniNormal:
                prefix = "oni"; break;
            case CharaSpriteVariation.HitoNormal:
            case CharaSpriteVariation.HitoWin:
            default:
                prefix = "hito"; break;
        }

        var ret = new ContentsAssetLoadOperator<Sprite>();
        // For example, character 4 with OniNormal gives
        // Assets/ChaseGame/UI/CharacterIcon/ui_oni_icon_004.png.
        var address = $"Assets/ChaseGame/UI/CharacterIcon/ui_{prefix}_icon_{character:D3}.png";
        ret.request = new SimpleLoadRequest<Sprite>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    public static Sprite SearchSprite(IList<Sprite> list, string name)
    {
        // Returns the first sprite whose name compares equal under String.CompareTo, which is
        // culture-sensitive, or null when none does.
        foreach (var e in list)
        {
            if (e.name.CompareTo(name) == 0)
            {
                return e;
            }
        }
        return null;
    }

    public static ContentsAssetLoadOperator<CharacterImageDataset> LoadCharaImageDataset(int idChara, CharaSpriteVariation variation)
    {
        ChaseGame.GameConstants.Role role = ChaseGame.GameConstants.Role.NONE;
        // Both Hito variations map to Getter and OniNormal maps to Chaser. Any other value throws,
        // so a role is always set after this switch.
        switch (variation)
        {
            case CharaSpriteVariation.HitoNormal: role = ChaseGame.GameConstants.Role.Getter; break;
            case CharaSpriteVariation.OniNormal: role = ChaseGame.GameConstants.Role.Chaser; break;
            case CharaSpriteVariation.HitoWin: role = ChaseGame.GameConstants.Role.Getter; break;
            default: throw new System.ArgumentException();
        }

        var effectParam = "";
        // The CharaCustomize data from XrpcDataManager supplies the effect. If that data is null
        // or the effect type is not IMAGE_CHANGE_STAND, effectParam stays empty and the default
        // dataset is used.
        var userData = ChaseGame.UserData.XrpcDataManager.Instance.CharaCustomize;
        if (userData != null && role != ChaseGame.GameConstants.Role.NONE)
        {
            var (effectType, effectParam2) = userData.GetCharaEffect(idChara, role);
            effectParam = (effectType == ChaseGame.SpecialEffect.IMAGE_CHANGE_STAND) ? effectParam2 : "";
        }
        return LoadCharaImageDataset(idChara, variation, effectParam);
    }

    public static ContentsAssetLoadOperator<CharacterImageDataset> LoadCharaImageDataset(int idChara, CharaSpriteVariation variation, string effectParam)
    {
        string character = null;
        // The variation picks the base name, with the id padded to three digits: HitoWin and 4
        // give hito_win_004.
        switch (variation)
        {
            case CharaSpriteVariation.HitoNormal: character = $"hito_normal_{idChara:D3}"; break;
            case CharaSpriteVariation.OniNormal: character = $"oni_normal_{idChara:D3}"; break;
            case CharaSpriteVariation.HitoWin: character = $"hito_win_{idChara:D3}"; break;
            default: throw new System.ArgumentException();
        }

        // 効果用がなければデフォルトを使う
        var effAddress = character + effectParam;
        // effectParam is appended to make the folder name, passed below as dir, while the file
        // stays ui_{character}.asset. With hito_win_004 and _e004 the address is
        // Assets/ChaseGame/UI/Character/hito_win_004_e004/ui_hito_win_004.asset. An empty
        // effectParam makes effAddress equal to character, the default folder.
        if (string.IsNullOrEmpty(effectParam) || IsExistsCharaImageDataset(character, effAddress))
        {
            return LoadCharaImageDataset(character, effAddress);
        }

        // When the effect folder is not registered, the call repeats with an empty effectParam.
        // The check above always accepts that, so the recursion ends after one step.
        return LoadCharaImageDataset(idChara, variation, "");
    }

    public static string MakeAddresddCharaImageDataset(string character, string dir = "")
    {
        // An empty or null dir names the folder after character: hito_normal_001 with no dir gives
        // Assets/ChaseGame/UI/Character/hito_normal_001/ui_hito_normal_001.asset.
        var folder = string.IsNullOrEmpty(dir) ? character : dir;
        return $"Assets/ChaseGame/UI/Character/{folder}/ui_{character}.asset";
    }

    /// <summary>
    /// キャラのリソースセット(Sprite+Sticker+Position)の読み込みを開始
    /// 
    /// character: アドレスに含まれている名称 例: hito_win_004_e004, ui_hito_win_004_e004
    /// dir: アドレスに含まれているフォルダ名 例: hito_win_004_e004, normal, 省略した場合、chareacterと同じフォルダと指定したとみなされる
    /// 
    /// </summary>
    public static ContentsAssetLoadOperator<CharacterImageDataset> LoadCharaImageDataset(string character, string dir = "")
    {
        var address = MakeAddresddCharaImageDataset(character, dir);
        var ret = new ContentsAssetLoadOperator<CharacterImageDataset>();
        ret.request = new SimpleLoadRequest<CharacterImageDataset>(address, ret.callback.Callback);
        SingletonBehaviour<AssetLoader>.Instance.AddRequest(ret.request);
        return ret;
    }

    public static bool IsExistsCharaImageDataset(string character, string dir = "")
    {
        // Builds the address exactly as LoadCharaImageDataset(string, string) does, so true means
        // that overload's address is registered.
        var address = MakeAddresddCharaImageDataset(character, dir);
        return IsExists(address);
    }
}
