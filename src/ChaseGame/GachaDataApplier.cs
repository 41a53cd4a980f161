/*
 * Applies one gacha or exchange result to the local user data held by XrpcDataManager and reports
 * a before/after count for display. ApplyGachaToUserData filters by gacha type and hands accepted
 * results to ApplyGetItemToUserData. That method branches on the item category parsed from the
 * base ID and updates possession, levels, fragments or counts accordingly.
 */
using ChaseGame.UserData;

namespace ChaseGame
{
    public class GachaDataApplier
    {
        public static void ApplyGachaToUserData(string gachaType, string baseID, out int before, out int after)
        {
            // The six listed type codes all apply the item the same way; any other type changes
            // nothing and reports 0 for both before and after.
            switch (gachaType)
            {
                case "1":
                case "2":
                case "OMAKE":
                case "OMAKE5":
                case "EXCHANGE":
                case "OMAKEFULL":
                    ApplyGetItemToUserData(baseID, out before, out after);
                    break;
                default:
                    before = after = 0;
                    break;
            }
        }

        public static void ApplyGetItemToUserData(string baseID, out int before, out int after)
        {
            XrpcDataManager xrpcDataManager = XrpcDataManager.Instance;
            CharaCustomizeData charaCustomizeData = xrpcDataManager.CharaCustomize;
            UserPossessionData possessionData = xrpcDataManager.PossessionData;
            MasterDataManager masterData = MasterDataManager.GetInstance();
            // Zeroed first so that the customize and BGM branches, which only set possession, and
            // unknown categories report 0 and 0.
            before = after = 0;
            switch (BaseID.GetCategory(baseID))
            {
                case ItemCategory.CustomizeBody:
                case ItemCategory.CustomizeHeadAcc:
                case ItemCategory.CustomizeShoes:
                case ItemCategory.CustomizeOther:
                case ItemCategory.CustomizeWeapon:
                    possessionData.SetAccessaryPossession(baseID, 0ul);
                    break;
                case ItemCategory.BGM:
                    possessionData.SetBGMPossession(BaseID.GetItemIdNo(baseID), 0ul);
                    break;
                case ItemCategory.Fragment:
                    // Example with needKakeraNum 5: holding 4 gives before 4, one fragment is
                    // added, after is 5 and the character is unlocked. Holding 5 adds nothing,
                    // reports 5 and 5, and still calls UnlockChara.
                    int charaId = BaseID.GetItemIdNo(baseID);
                    CharaDataParam param = masterData.CharaData.GetCharaData(charaId);
                    int frag = charaCustomizeData.GetCharaFragment(charaId);
                    before = charaCustomizeData.GetCharaFragment(charaId);
                    if (frag < param.needKakeraNum)
                    {
                        charaCustomizeData.IncreaseCharaFragment(charaId, 1);
                        frag = charaCustomizeData.GetCharaFragment(charaId);
                    }
                    after = charaCustomizeData.GetCharaFragment(charaId);
                    if (param.needKakeraNum <= frag)
                    {
                        charaCustomizeData.UnlockChara(charaId, true);
                    }
                    break;
                case ItemCategory.Skill:
                    int skillId = BaseID.GetItemIdNo(baseID);
                    before = possessionData.GetSkillLevel(skillId);
                    // The level rises by one only below the cap, so a maxed skill reports the same
                    // before and after value.
                    if (!xrpcDataManager.PossessionData.IsSkillLevelMax(skillId))
                    {
                        possessionData.IncreaseSkillLevel(skillId, 1);
                    }
                    after = possessionData.GetSkillLevel(skillId);
                    break;
                case ItemCategory.Ability:
                    int abilityId = BaseID.GetItemIdNo(baseID);
                    before = xrpcDataManager.PossessionData.GetAbilityLevel(abilityId);
                    if (!xrpcDataManager.PossessionData.IsAbilityLevelMax(abilityId))
                    {
                        possessionData.IncreaseAbilityLevel(abilityId, 1); ;
                    }
                    after = xrpcDataManager.PossessionData.GetAbilityLevel(abilityId);
                    // The ability is marked as mastered even when its level was already at the
                    // cap.
                    possessionData.SetAbilityMaster(abilityId);
                    break;
                case ItemCategory.Chat:
                    int chatId = BaseID.GetItemIdNo(baseID);
                    bool flag = xrpcDataManager.PossessionData.GetChatPossession(chatId);
                    before = flag ? 1 : 0;
                    // Chat items are ownership only: before and after are 1 for owned and 0 for
                    // not, and an item already owned changes nothing.
                    if (!flag)
                    {
                        possessionData.SetChatPossession(chatId, 0ul);
                    }
                    after = xrpcDataManager.PossessionData.GetChatPossession(chatId) ? 1 : 0;
                    break;
                case ItemCategory.Consumable:
                    before = possessionData.GetItemNum(baseID);
                    // Consumables have no cap here; each call adds one.
                    possessionData.IncreaseItemNum(baseID, 1);
                    after = possessionData.GetItemNum(baseID);
                    break;
                case ItemCategory.Gear:
                    // Gear results always add one to the Normal gear count, whatever the base ID.
                    before = possessionData.GetGear(GameConstants.Gear.Normal);
                    possessionData.AddGear(GameConstants.Gear.Normal, 1);
                    after = possessionData.GetGear(GameConstants.Gear.Normal);
                    break;
                default:
                    break;
            }
        }
    }
}
