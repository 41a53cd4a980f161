/*
 * Defines the serializable per-character master row and a model over those rows. The model finds
 * rows by charaID and answers whether dress-up or emotes are enabled for the hito (Getter) or oni
 * (Chaser) side. Both checks go through GetCharaData and read one of two flags chosen by role, so
 * a missing row or an unhandled role always yields false.
 */
using System;
using System.Linq;

namespace ChaseGame
{
    /// <summary>
    /// CharacterDataMasterを制御するクラス
    /// </summary>

    [Serializable]
    public class CharaDataParam
    {
        /// <summary>
        /// Fields the constructor skips keep the language defaults of false, 0 or null. These
        /// include the dress-up and emote flags, isDefault, oniName, the image paths, the breast
        /// scales and visiblePriority.
        /// </summary>
        public CharaDataParam()
        {
            charaID = 0;
            name = "unknown";
            nameFurigana = "unknown";
            hitoCv = "unknown";
            oniCv = "unknown";
            // 99 is the starting number of fragments needed to unlock; GachaDataApplier compares
            // collected fragments against this field.
            needKakeraNum = 99;
            // Gives two skill slots and three ability slots, all starting at ID 0.
            // AbilityModel.WherePossession reads abilityIDs to find the character's Common
            // abilities.
            skillIDs = new int[2];
            abilityIDs = new int[3];
            hitoProfile = "unknown";
            oniProfile = "unknown";
            defaultHitoHeadAccID = "";
            defaultOniHeadAccID = "";
            defaultHitoBodyAccID = "";
            defaultOniBodyAccID = "";
            defaultHitoFootAccID = "";
            defaultOniFootAccID = "";
            defaultOniWeaponAccID = "";
            defaultHitoOthersAccID = "";
            defaultOniOthersAccID = "";
            isEnable = false;
        }
        public int charaID;
        public string name;                             //キャラ名
        public string nameFurigana;                     //キャラ名ふりがな
        public string oniName;                          //鬼の名前
        public string oniNameFurigana;                  //鬼の名前ふりがな
        public string hitoCv;                           //人側の声優
        public string oniCv;                            //鬼側の声優
        public string hitoCopyright;                    //人キャラ裏面(著作権など)
        public string oniCopyright;                     //鬼キャラ裏面(著作権など)
        public bool isDefault;                          //初期所持キャラ
        public bool isAvailableOniDressUp;              //鬼のキャラの着せ替え可能判定
        public bool isAvailableHitoDressUp;             //人のキャラの着せ替え可能判定
        public bool isAvailableOniEmote;                //鬼のキャラのエモート可能判定
        public bool isAvailableHitoEmote;               //人のキャラのエモート可能判定
        public int needKakeraNum;                        //解放に必要なかけらの数
        public string kakeraName;                        //かけらの名前
        public int[] skillIDs;                          //装備済みのスキルID配列
        public int[] abilityIDs;                        //装備済みのアビリティ配列
        public string defaultHitoHeadAccID;             //人側の初期装備ヘッドアクセID
        public string defaultOniHeadAccID;              //鬼側の初期装備ヘッドアクセID
        public string defaultHitoBodyAccID;             //人側の初期装備ボディID
        public string defaultOniBodyAccID;              //鬼側の初期装備ボディID
        public string defaultHitoFootAccID;             //人側の初期装備足装備ID
        public string defaultOniFootAccID;              //鬼側の初期装備足装備ID
        public string defaultOniWeaponAccID;            //鬼側の初期装備武器ID
        public string oniWeaponAttach1;                 //鬼側の武器アタッチポイント1
        public string oniWeaponAttach2;                 //鬼側の武器アタッチポイント2
        public string defaultHitoOthersAccID;           //人側のその他の初期状態のアクセ
        public string defaultOniOthersAccID;            //鬼側のその他の初期状態のアクセ
        public float breastScaleHito;                   //人側の胸装備アクセの外部指定拡大率
        public float breastScaleOni;                    //鬼側の胸装備アクセの外部指定拡大率
        public string hitoImagePath;                    //人側の獲得済みキャラ画像
        public string OniImagePath;                     //鬼側の獲得済みキャラ画像
        public string hitoSpriteName;                   //人側の顔スプライト
        public string OniSpriteName;                    //鬼側の顔スプライト
        public string hitoProfile;                      //人側のキャラプロフィール
        public string oniProfile;                       //鬼側のキャラプロフィール
        public bool isEnable;                           //表示するか否か
        public int visiblePriority;                     //表示優先度
    }

    /// <summary>
    /// キャラごとに必要なパラメータを持っています
    /// </summary>
    public class CharaDataModel : MasterModelBase<CharaDataParam>
    {
        /// <summary>
        /// Returns the first row with the given charaID, or null when none matches; both checks
        /// below treat null as unavailable.
        /// </summary>
        public CharaDataParam GetCharaData(int charaID)
        {
            return param.FirstOrDefault(x => x.charaID == charaID);
        }


        /// <summary>
        /// Chaser reads the oni flag and Getter reads the hito flag; any other role returns false.
        /// Example: role Getter with isAvailableHitoDressUp true gives true even if the oni flag is
        /// false.
        /// </summary>
        public bool CheckAvailableCustomizeDressUp(int charaID, GameConstants.Role role)
        {
            var charaData = GetCharaData(charaID);
            if (charaData == null) { return false; }
            if (role == GameConstants.Role.Chaser)
            {
                //鬼の着せ替え
                return charaData.isAvailableOniDressUp;
            }
            else if (role == GameConstants.Role.Getter)
            {
                //人の着せ替え
                return charaData.isAvailableHitoDressUp;
            }

            return false;
        }
        /// <summary>
        /// Uses the same role split as CheckAvailableCustomizeDressUp, but reads the emote flags
        /// instead.
        /// </summary>
        public bool CheckAvailableEmote(int charaID, GameConstants.Role role)
        {
            var charaData = GetCharaData(charaID);
            if (charaData == null) { return false; }
            if (role == GameConstants.Role.Chaser)
            {
                //鬼のエモート
                return charaData.isAvailableOniEmote;
            }
            else if (role == GameConstants.Role.Getter)
            {
                //人のエモート
                return charaData.isAvailableHitoEmote;
            }

            return false;
        }
    }
}
