/*
 * Describes one character a user owns: unlock state, fragments, level and experience, gear for the
 * Hito and Oni forms, chat lists, weapon, skill and three ability slots. Four layouts sit side by
 * side: three carry a version in their name, and UserCustomizeCharaData is the one whose Version
 * constant is 230905. The 220719 layout adds pet ids. The current layout adds levelBonus and
 * shogoID and spells the other-gear fields with "Others". All four share the same rule for reading
 * and writing ability slots by number.
 */
using System;
using UnityEngine;

namespace ChaseGame.UserData
{
    /// <summary>
    /// ユーザーが所持するキャラクターデータ
    /// </summary>
    [Serializable]
    public class UserCustomizeCharaData210810
    {
        /// <summary>
        /// A new character starts locked at level 1 with no fragments, experience, skill or
        /// abilities. Gear ids start as empty strings, not null.
        /// </summary>
        public UserCustomizeCharaData210810()
        {
            unlock = false;

            level = 1;
            possessFragment = 0;
            deltaFragment = 0;
            skillID = 0;

            experiencePoint = 0;

            HitoHeadAccessaryId = "";
            HitoBodyAccessaryId = "";
            HitoFootAccessaryId = "";
            weaponAccessaryId = "";
            HitoOtherAccessaryId = "";

            OniHeadAccessaryId = "";
            OniBodyAccessaryId = "";
            OniFootAccessaryId = "";
            OniOtherAccessaryId = "";

            // Each form gets exactly eight chat slots, all zero until set.
            HitoChatList = new int[8];
            OniChatList = new int[8];

            abilityID_1 = 0;
            abilityID_2 = 0;
            abilityID_3 = 0;
        }

        //解除状況.
        public bool unlock;

        //所有かけら.
        public int possessFragment;

        // かけら増減
        public int deltaFragment;

        // レベル.
        public int level;

        //経験値.
        public int experiencePoint;

        //ヒト時用ギア
        public string HitoHeadAccessaryId;
        public string HitoBodyAccessaryId;
        public string HitoFootAccessaryId;
        public string HitoOtherAccessaryId;

        //オニ時用ギア
        public string OniHeadAccessaryId;
        public string OniBodyAccessaryId;
        public string OniFootAccessaryId;
        public string OniOtherAccessaryId;

        //HitoChat
        public int[] HitoChatList;

        //OniChat
        public int[] OniChatList;

        // 武器
        public string weaponAccessaryId;

        public int skillID;
        public int abilityID_1;
        public int abilityID_2;
        public int abilityID_3;

        /// <summary>
        /// アビリティIDを取得
        /// </summary>
        /// <param name="num">スロットNo</param>
        /// <returns></returns>
        public int GetAbilityID(int num)
        {
            // Slots are numbered 1 to 3, and any other number returns 1 rather than a stored
            // ability. GetAbilityID(0) and GetAbilityID(4) both give 1, while an unset slot gives
            // 0.
            switch (num)
            {
                case 1:
                    return abilityID_1;
                case 2:
                    return abilityID_2;
                case 3:
                    return abilityID_3;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// アビリティIDをセット
        /// </summary>
        /// <param name="num">スロットNo</param>
        /// <param name="abilityID"></param>
        /// <returns></returns>
        public void SetAbilityID(int num, int abilityID)
        {
            // A slot number outside 1 to 3 matches no case, so the call returns without storing
            // anything.
            switch (num)
            {
                case 1:
                    abilityID_1 = abilityID;
                    break;
                case 2:
                    abilityID_2 = abilityID;
                    break;
                case 3:
                    abilityID_3 = abilityID;
                    break;
            }
        }
    }
    /// <summary>
    /// ユーザーが所持するキャラクターデータ
    /// </summary>
    [Serializable]
    public class UserCustomizeCharaData220622
    {
        /// <summary>
        /// Field for field the same defaults as the 210810 layout.
        /// </summary>
        public UserCustomizeCharaData220622()
        {
            unlock = false;

            level = 1;
            possessFragment = 0;
            deltaFragment = 0;
            skillID = 0;

            experiencePoint = 0;

            HitoHeadAccessaryId = "";
            HitoBodyAccessaryId = "";
            HitoFootAccessaryId = "";
            weaponAccessaryId = "";
            HitoOtherAccessaryId = "";

            OniHeadAccessaryId = "";
            OniBodyAccessaryId = "";
            OniFootAccessaryId = "";
            OniOtherAccessaryId = "";

            HitoChatList = new int[8];
            OniChatList = new int[8];

            abilityID_1 = 0;
            abilityID_2 = 0;
            abilityID_3 = 0;
        }

        //解除状況.
        public bool unlock;

        //所有かけら.
        public int possessFragment;

        // かけら増減
        public int deltaFragment;

        // レベル.
        public int level;

        //経験値.
        public int experiencePoint;

        //ヒト時用ギア
        public string HitoHeadAccessaryId;
        public string HitoBodyAccessaryId;
        public string HitoFootAccessaryId;
        public string HitoOtherAccessaryId;

        //オニ時用ギア
        public string OniHeadAccessaryId;
        public string OniBodyAccessaryId;
        public string OniFootAccessaryId;
        public string OniOtherAccessaryId;

        //HitoChat
        public int[] HitoChatList;

        //OniChat
        public int[] OniChatList;

        // 武器
        public string weaponAccessaryId;

        public int skillID;
        public int abilityID_1;
        public int abilityID_2;
        public int abilityID_3;

        /// <summary>
        /// アビリティIDを取得
        /// </summary>
        /// <param name="num">スロットNo</param>
        /// <returns></returns>
        public int GetAbilityID(int num)
        {
            // Same rule as the 210810 layout: 1 to 3 read the fields, and anything else returns 1.
            switch (num)
            {
                case 1:
                    return abilityID_1;
                case 2:
                    return abilityID_2;
                case 3:
                    return abilityID_3;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// アビリティIDをセット
        /// </summary>
        /// <param name="num">スロットNo</param>
        /// <param name="abilityID"></param>
        /// <returns></returns>
        public void SetAbilityID(int num, int abilityID)
        {
            // Out-of-range slot numbers are ignored here too.
            switch (num)
            {
                case 1:
                    abilityID_1 = abilityID;
                    break;
                case 2:
                    abilityID_2 = abilityID;
                    break;
                case 3:
                    abilityID_3 = abilityID;
                    break;
            }
        }
    }

    //ペットモック
    [Serializable]
    public class UserCustomizeCharaData220719
    {
        /// <summary>
        /// HitoPetId and OniPetId are not set here, so they stay null until assigned, unlike the
        /// gear ids.
        /// </summary>
        public UserCustomizeCharaData220719()
        {
            unlock = false;

            level = 1;
            possessFragment = 0;
            deltaFragment = 0;
            skillID = 0;

            experiencePoint = 0;

            HitoHeadAccessaryId = "";
            HitoBodyAccessaryId = "";
            HitoFootAccessaryId = "";
            weaponAccessaryId = "";
            HitoOtherAccessaryId = "";

            OniHeadAccessaryId = "";
            OniBodyAccessaryId = "";
            OniFootAccessaryId = "";
            OniOtherAccessaryId = "";

            HitoChatList = new int[8];
            OniChatList = new int[8];

            abilityID_1 = 0;
            abilityID_2 = 0;
            abilityID_3 = 0;
        }

        //解除状況.
        public bool unlock;

        //所有かけら.
        public int possessFragment;

        // かけら増減
        public int deltaFragment;

        // レベル.
        public int level;

        //経験値.
        public int experiencePoint;

        //ヒト時用ギア
        public string HitoHeadAccessaryId;
        public string HitoBodyAccessaryId;
        public string HitoFootAccessaryId;
        public string HitoOtherAccessaryId;
        /// <summary>
        /// Pet ids exist only in this layout. The current UserCustomizeCharaData has no pet fields.
        /// </summary>
        public string HitoPetId;

        //オニ時用ギア
        public string OniHeadAccessaryId;
        public string OniBodyAccessaryId;
        public string OniFootAccessaryId;
        public string OniOtherAccessaryId;
        /// <summary>
        /// The Oni form's pet id is kept separately from the Hito form's, like the gear fields.
        /// </summary>
        public string OniPetId;

        //HitoChat
        public int[] HitoChatList;

        //OniChat
        public int[] OniChatList;

        // 武器
        public string weaponAccessaryId;

        public int skillID;
        public int abilityID_1;
        public int abilityID_2;
        public int abilityID_3;

        /// <summary>
        /// アビリティIDを取得
        /// </summary>
        /// <param name="num">スロットNo</param>
        /// <returns></returns>
        public int GetAbilityID(int num)
        {
            // Same slot rule as the other layouts: only 1, 2 and 3 map to fields.
            switch (num)
            {
                case 1:
                    return abilityID_1;
                case 2:
                    return abilityID_2;
                case 3:
                    return abilityID_3;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// アビリティIDをセット
        /// </summary>
        /// <param name="num">スロットNo</param>
        /// <param name="abilityID"></param>
        /// <returns></returns>
        public void SetAbilityID(int num, int abilityID)
        {
            // Writes outside slots 1 to 3 are dropped.
            switch (num)
            {
                case 1:
                    abilityID_1 = abilityID;
                    break;
                case 2:
                    abilityID_2 = abilityID;
                    break;
                case 3:
                    abilityID_3 = abilityID;
                    break;
            }
        }
    }

    /// <summary>
    /// ユーザーが所持するキャラクターデータ
    /// </summary>
    [Serializable]
    public class UserCustomizeCharaData
    {
        /// <summary>
		/// ユーザーが所持するキャラクターデータ
		/// </summary>
		/// <remarks>
		/// 統計データバージョン
		/// 更新したら更新日時を設定する。 e.g. 230905
		/// </remarks>
		public const int Version = 230905;
        
        /// <summary>
        /// Besides the usual defaults, this sets levelBonus to 0 and reads shogoID from master
        /// data. MasterDataManager must therefore be able to answer whenever an instance is
        /// constructed.
        /// </summary>
        public UserCustomizeCharaData()
        {
            unlock = false;

            level = 1;
            possessFragment = 0;
            deltaFragment = 0;
            skillID = 0;

            experiencePoint = 0;
            // levelBonus exists only in this layout and starts at zero.
            levelBonus = 0;

            HitoHeadAccessaryId = "";
            HitoBodyAccessaryId = "";
            HitoFootAccessaryId = "";
            weaponAccessaryId = "";
            HitoOthersAccessaryId = "";

            OniHeadAccessaryId = "";
            OniBodyAccessaryId = "";
            OniFootAccessaryId = "";
            OniOthersAccessaryId = "";

            HitoChatList = new int[8];
            OniChatList = new int[8];

            abilityID_1 = 0;
            abilityID_2 = 0;
            abilityID_3 = 0;

            // マスター同士になりますが初期は入ってないといけないので入ってるショーゴを初期IDに置いておく
            MasterDataManager mdm = MasterDataManager.GetInstance();
            shogoID = mdm.Shogo.GetInitialId();
        }
        //解除状況.
        public bool unlock;

        //所有かけら.
        public int possessFragment;

        // かけら増減
        public int deltaFragment;

        // レベル.
        public int level;

        //経験値.
        public int experiencePoint;

        //加算値
        public int levelBonus;
		
        //ヒト時用ギア
        public string HitoHeadAccessaryId;
        public string HitoBodyAccessaryId;
        public string HitoFootAccessaryId;
        /// <summary>
        /// Spelled "Others" here but "Other" in the older layouts. JsonUtility matches fields by
        /// name, so a value stored under HitoOtherAccessaryId does not fill this field.
        /// </summary>
        public string HitoOthersAccessaryId;

		//オニ時用ギア
		public string OniHeadAccessaryId;
        public string OniBodyAccessaryId;
        public string OniFootAccessaryId;
        /// <summary>
        /// Same spelling difference for the Oni form.
        /// </summary>
        public string OniOthersAccessaryId;

		//HitoChat
		public int[] HitoChatList;

		//OniChat
		public int[] OniChatList;

		// 武器
		public string weaponAccessaryId;

        public int skillID;
        public int abilityID_1;
        public int abilityID_2;
        public int abilityID_3;
        /// <summary>
        /// Starts at the master's initial shogo id rather than 0, so a new character always refers
        /// to an entry that exists in master data.
        /// </summary>
        public int shogoID;

        /// <summary>
        /// アビリティIDを取得
        /// </summary>
        /// <param name="num">スロットNo</param>
        /// <returns></returns>
        public int GetAbilityID(int num)
        {
            // Unset slots hold 0 from the constructor, and slot numbers outside 1 to 3 return 1.
            switch (num)
            {
                case 1:
                    return abilityID_1;
                case 2:
                    return abilityID_2;
                case 3:
                    return abilityID_3;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// アビリティIDをセット
        /// </summary>
        /// <param name="num">スロットNo</param>
        /// <param name="abilityID"></param>
        /// <returns></returns>
        public void SetAbilityID(int num, int abilityID)
        {
            // Only slots 1 to 3 can be written, and any other number leaves every field unchanged.
            switch (num)
            {
                case 1:
                    abilityID_1 = abilityID;
                    break;
                case 2:
                    abilityID_2 = abilityID;
                    break;
                case 3:
                    abilityID_3 = abilityID;
                    break;
            }
        }
    }
}
