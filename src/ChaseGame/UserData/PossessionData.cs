/*
 * Stores owned accessories, gear, items, skills, abilities, chats, titles and emotes in
 * dictionaries and sets for use at run time. It mirrors them in parallel lists that Unity's
 * serializer can write, because the serializer skips the NonSerialized collections. Through
 * ISerializationCallbackReceiver, OnBeforeSerialize rebuilds the lists from the collections before
 * a write, and OnAfterDeserialize rebuilds the collections from the lists after a read, pairing
 * entries by position. Two versioned whole-record classes sit beside smaller per-category classes
 * that share an empty base. The accessory collections also remember each entry's list position, so
 * a read followed by a write keeps the accessory order.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;
using ChaseGame.UserData;

namespace ChaseGame.UserData
{
    /// <summary>
    /// Record with const Version 211101. Accessories carry an owned flag, abilities keep level and
    /// master flag in two dictionaries under the same ID, and chats and titles map IDs to bool.
    /// </summary>
    [Serializable]
    public class PossessionData211101 : ISerializationCallbackReceiver
    {
        public const int Version = 211101;

        /// <summary>
        /// 装飾品の所持管理データ
        /// </summary>
        public class AccessaryPossessionStatus
        {
            public string id;
            /// <summary>
            /// Slot of this accessory in accessaryKey and accessaryValue; OnBeforeSerialize writes
            /// it back to the same position.
            /// </summary>
            public int index;
            public bool have;
        }

        /// <summary>
        /// Excluded from serialization by the attribute; its contents are stored only through
        /// accessaryKey and accessaryValue.
        /// </summary>
        [global::System.NonSerialized]
        public Dictionary<string, AccessaryPossessionStatus> AccessaryPossesionDic;

        /// <summary>
        /// Parallel with accessaryValue: position i in both lists describes one accessory.
        /// </summary>
        [SerializeField]
        List<string> accessaryKey;
        [SerializeField]
        List<bool> accessaryValue;

        /// <summary>
        /// <para>itemId： アイテムID</para>
        /// <para>Int：所持数</para>
        /// </summary>
        [global::System.NonSerialized]
        public Dictionary<string, int> ItemPossetionDic;

        /// <summary>
        /// Parallel with itemValue, which holds the count for the item ID at the same position.
        /// </summary>
        [SerializeField]
        List<string> itemKey;
        [SerializeField]
        List<int> itemValue;

        /// <summary>
        /// <para>int: SkillID </para>
        /// <para>int: 所有レベル</para>
        /// </summary>
        [global::System.NonSerialized]
        public Dictionary<int, int> SkillLevelDic;

        /// <summary>
        /// Parallel with skillLevelValue; together they rebuild SkillLevelDic.
        /// </summary>
        [SerializeField]
        List<int> skillLevelKey;
        [SerializeField]
        List<int> skillLevelValue;

        /// <summary>
        /// <para>int：アビリティ ID</para>
        /// <para>int：レベル</para>
        /// </summary>
        [global::System.NonSerialized]
        public Dictionary<int, int> AbilityLevelDic;

        /// <summary>
        /// <para>int：アビリティ ID</para>
        /// <para>bool：マスター可否</para>
        /// </summary>
        [global::System.NonSerialized]
        public Dictionary<int, bool> AbilityIsMasterDic;

        /// <summary>
        /// Three parallel lists: the level and master flag at position i belong to the ability ID
        /// at position i.
        /// </summary>
        [SerializeField]
        List<int> AbilityLevelKey;
        [SerializeField]
        List<int> AbilityLevelValue;
        [SerializeField]
        List<bool> AbilityIsMasterValue;

        /// <summary>
        /// <para>int：チャット ID</para>
        /// <para>bool：取得可否</para>
        /// </summary>
        [global::System.NonSerialized]
        public Dictionary<int, bool> ChatPossessionDic;

        /// <summary>
        /// Parallel with ChatPossessionValue; the chat ID at position i has the bool at position i.
        /// </summary>
        [SerializeField]
        List<int> ChatPossessionKey;
        [SerializeField]
        List<bool> ChatPossessionValue;

        /// <summary>
        /// <para>int：称号 ID</para>
        /// <para>bool：所持可否</para>
        /// </summary>
        [global::System.NonSerialized]
        public Dictionary<int, bool> ShogoPossessionDic;

        /// <summary>
        /// Parallel with ShogoPossessionValue, using the same position-by-position pairing.
        /// </summary>
        [SerializeField]
        List<int> ShogoPossessionKey;
        [SerializeField]
        List<bool> ShogoPossessionValue;

        /// <summary>
        /// Every dictionary starts empty so a new record can be filled in code; OnAfterDeserialize
        /// replaces each of them with a fresh instance.
        /// </summary>
        public PossessionData211101()
        {
            AccessaryPossesionDic = new Dictionary<string, AccessaryPossessionStatus>();
            ItemPossetionDic = new Dictionary<string, int>();
            SkillLevelDic = new Dictionary<int, int>();
            AbilityLevelDic = new Dictionary<int, int>();
            AbilityIsMasterDic = new Dictionary<int, bool>();
            ChatPossessionDic = new Dictionary<int, bool>();
            ShogoPossessionDic = new Dictionary<int, bool>();
        }

        /// <summary>
        /// Rebuilds each dictionary from its lists, pairing by position and using the shorter
        /// list's count, so 3 accessory keys with 2 values load only the first 2. Dictionary.Add
        /// throws on a repeated key, so a duplicate ID in any key list stops the rebuild.
        /// </summary>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            int length = Mathf.Min(accessaryKey.Count, accessaryValue.Count);
            AccessaryPossesionDic = new Dictionary<string, AccessaryPossessionStatus>(length);
            for (int i = 0; i < length; ++i)
            {
                // The accessory's list position becomes its index, which keeps its slot stable
                // across a read and a write.
                AccessaryPossesionDic.Add(accessaryKey[i], new AccessaryPossessionStatus()
                {
                    id = accessaryKey[i],
                    index = i,
                    have = accessaryValue[i],
                });
            }

            length = Mathf.Min(itemKey.Count, itemValue.Count);
            ItemPossetionDic = new Dictionary<string, int>(length);
            for (int i = 0; i < length; ++i)
            {
                ItemPossetionDic.Add(itemKey[i], itemValue[i]);
            }

            length = Mathf.Min(skillLevelKey.Count, skillLevelValue.Count);
            SkillLevelDic = new Dictionary<int, int>(length);
            for (int i = 0; i < length; ++i)
            {
                SkillLevelDic.Add(skillLevelKey[i], skillLevelValue[i]);
            }

            // Abilities need all three lists; 4 keys, 4 levels and 3 flags load 3 abilities.
            length = Mathf.Min(Mathf.Min(AbilityLevelKey.Count, AbilityLevelValue.Count), AbilityIsMasterValue.Count);
            AbilityLevelDic = new Dictionary<int, int>(length);
            AbilityIsMasterDic = new Dictionary<int, bool>(length);
            for (int i = 0; i < length; ++i)
            {
                // Both dictionaries receive the same key, so each loaded ability has both a level
                // and a master flag.
                AbilityLevelDic.Add(AbilityLevelKey[i], AbilityLevelValue[i]);
                AbilityIsMasterDic.Add(AbilityLevelKey[i], AbilityIsMasterValue[i]);
            }

            length = Mathf.Min(ChatPossessionKey.Count, ChatPossessionValue.Count);
            ChatPossessionDic = new Dictionary<int, bool>(length);
            for (int i = 0; i < length; ++i)
            {
                ChatPossessionDic.Add(ChatPossessionKey[i], ChatPossessionValue[i]);
            }

            length = Mathf.Min(ShogoPossessionKey.Count, ShogoPossessionValue.Count);
            ShogoPossessionDic = new Dictionary<int, bool>(length);
            for (int i = 0; i < length; ++i)
            {
                ShogoPossessionDic.Add(ShogoPossessionKey[i], ShogoPossessionValue[i]);
            }
        }

        /// <summary>
        /// Replaces every list with new ones built from the current dictionaries. Apart from
        /// accessories, list order follows dictionary enumeration order.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // The lists are prefilled to the dictionary size so entries can be placed by their
            // stored index instead of appended. Indexes must cover 0 to Count-1 once each, because
            // an index of Count or more throws ArgumentOutOfRangeException.
            int length = AccessaryPossesionDic.Count;
            accessaryKey = new List<string>(length);
            accessaryValue = new List<bool>(length);
            for (int i = 0; i < length; ++i)
            {
                accessaryKey.Add(null);
                accessaryValue.Add(false);
            }
            foreach (var pair in AccessaryPossesionDic)
            {
                int index = pair.Value.index;
                accessaryKey[index] = pair.Key;
                accessaryValue[index] = pair.Value.have;
            }

            itemKey = new List<string>();
            itemValue = new List<int>();
            foreach (var pair in ItemPossetionDic)
            {
                itemKey.Add(pair.Key);
                itemValue.Add(pair.Value);
            }

            skillLevelKey = new List<int>();
            skillLevelValue = new List<int>();
            foreach (var pair in SkillLevelDic)
            {
                skillLevelKey.Add(pair.Key);
                skillLevelValue.Add(pair.Value);
            }

            AbilityLevelKey = new List<int>();
            AbilityLevelValue = new List<int>();
            AbilityIsMasterValue = new List<bool>();
            // Levels are written first. The flag pass below walks AbilityLevelKey, so flags for
            // IDs that have no level entry are not written.
            foreach (var pair in AbilityLevelDic)
            {
                AbilityLevelKey.Add(pair.Key);
                AbilityLevelValue.Add(pair.Value);
            }
            foreach (int abilityKey in AbilityLevelKey)
            {
                // One master flag is written per level entry, in key order; a missing flag is false.
                bool isMaster;
                AbilityIsMasterDic.TryGetValue(abilityKey, out isMaster);
                AbilityIsMasterValue.Add(isMaster);
            }

            ChatPossessionKey = new List<int>();
            ChatPossessionValue = new List<bool>();
            foreach (var pair in ChatPossessionDic)
            {
                ChatPossessionKey.Add(pair.Key);
                ChatPossessionValue.Add(pair.Value);
            }

            ShogoPossessionKey = new List<int>();
            ShogoPossessionValue = new List<bool>();
            foreach (var pair in ShogoPossessionDic)
            {
                ShogoPossessionKey.Add(pair.Key);
                ShogoPossessionValue.Add(pair.Value);
            }
        }
    }


    /// <summary>
    /// ドロップ抽選対応用
    /// </summary>
    [Serializable]
    public class PossessionData220825 : ISerializationCallbackReceiver
    {

        /// <summary>
        /// Version of this layout. Compared with PossessionData211101, accessories store a state
        /// number instead of a flag, gear gets its own dictionary, abilities merge level and master
        /// into AbilityStatus, and chats, titles and emotes become ID sets.
        /// </summary>
        public const int Version = 220825;


        /// <summary>
        /// 装飾品の所持管理データ
        /// </summary>
        public class AccessaryPossessionStatus
        {
            public string id;
            public int index;
            /// <summary>
            /// Filled by casting the stored int. C# accepts any int in that cast, so a stored value
            /// other than 1 or 2 loads without error as an unnamed state.
            /// </summary>
            public AccessartState state;
        }

        public enum AccessartState
        {
            Have = 1,//1：時計に登録はされてないが、所有している装飾品
            New = 2,//2：時計に登録はされてないが、所有している装飾品（新規入手時、着せかえガチャ時の演出で使う）
        }

        [NonSerialized]
        public Dictionary<string, AccessaryPossessionStatus> AccessaryPossesionDic;

        /// <summary>
        /// Parallel with accessaryValue, which holds each accessory's state as its enum number.
        /// </summary>
        [SerializeField]
        public List<String> accessaryKey;
        [SerializeField]
        public List<int> accessaryValue;

        /// <summary>
        /// Parallel with gearValue; together they back GearPossetionDic.
        /// </summary>
        [SerializeField]
        List<String> gearKey;
        [SerializeField]
        List<int> gearValue;

        /// <summary>
        /// <para>itemId： アイテムID</para>
        /// <para>Int：所持数</para>
        /// </summary>
        [NonSerialized]
        public Dictionary<string, int> ItemPossetionDic;

        [SerializeField]
        List<string> itemKey;
        [SerializeField]
        List<int> itemValue;

        /// <summary>
        /// Created once by its initializer and never replaced, because it is readonly;
        /// OnAfterDeserialize adds to this instance instead of allocating a new one.
        /// </summary>
        [NonSerialized]
        public readonly Dictionary<string, int> GearPossetionDic = new Dictionary<string, int>();

        /// <summary>
        /// <para>int: SkillID </para>
        /// <para>int: 所有レベル</para>
        /// </summary>
        [NonSerialized]
        public Dictionary<int, int> SkillLevelDic;

        [SerializeField]
        List<int> skillLevelKey;
        [SerializeField]
        List<int> skillLevelValue;

        /// <summary>
        /// <para>int：アビリティ ID</para>
        /// <para>AbilityStatus：アビリティ状態</para>
        /// </summary>
        [NonSerialized]
        public Dictionary<int, AbilityStatus> AbilityDic;

        /// <summary>
        /// Three parallel lists that are merged into one AbilityStatus per ability ID on read.
        /// </summary>
        [SerializeField]
        List<int> AbilityLevelKey;
        [SerializeField]
        List<int> AbilityLevelValue;
        [SerializeField]
        List<bool> AbilityIsMasterValue;

        /// <summary>
        /// <para>int：チャット ID</para>
        /// </summary>
        [NonSerialized]
        public HashSet<int> ChatPossessionDic;

        /// <summary>
        /// Owned chat IDs stored as a plain list; ownership is membership in ChatPossessionDic,
        /// with no per-ID flag.
        /// </summary>
        [SerializeField]
        List<int> ChatPossessionList;

        /// <summary>
        /// <para>int：称号 ID</para>
        /// </summary>
        [NonSerialized]
        public HashSet<int> ShogoPossessionDic;

        [SerializeField]
        List<int> ShogoPossessionList;

        /// <summary>
        /// <para>int：エモート ID</para>
        /// </summary>
        [NonSerialized]
        public HashSet<int> EmotePossessionDic;

        [SerializeField]
        List<int> EmotePossessionList;

        /// <summary>
        /// Every collection starts empty here except GearPossetionDic, which its field initializer
        /// has already created.
        /// </summary>
        public PossessionData220825()
        {
            AccessaryPossesionDic = new Dictionary<string, AccessaryPossessionStatus>();
            ItemPossetionDic = new Dictionary<string, int>();
            SkillLevelDic = new Dictionary<int, int>();
            AbilityDic = new Dictionary<int, AbilityStatus>();
            ChatPossessionDic = new HashSet<int>();
            ShogoPossessionDic = new HashSet<int>();
            EmotePossessionDic = new HashSet<int>();
        }

        /// <summary>
        /// Uses the same position pairing and shorter-list truncation as PossessionData211101, with
        /// the same throw on a repeated dictionary key.
        /// </summary>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            int length = Mathf.Min(accessaryKey.Count, accessaryValue.Count);
            AccessaryPossesionDic = new Dictionary<string, AccessaryPossessionStatus>(length);
            for (int i = 0; i < length; ++i)
            {
                AccessaryPossesionDic.Add(accessaryKey[i], new AccessaryPossessionStatus()
                {
                    index = i,
                    id = accessaryKey[i],
                    state = (AccessartState)accessaryValue[i]
                });
            }

            // Gear entries are added to the existing dictionary, so they come on top of whatever
            // it already holds.
            length = Mathf.Min(gearKey.Count, gearValue.Count);
            for (int i = 0; i < length; ++i)
            {
                GearPossetionDic.Add(gearKey[i], gearValue[i]);
            }

            length = Mathf.Min(itemKey.Count, itemValue.Count);
            ItemPossetionDic = new Dictionary<string, int>(length);
            for (int i = 0; i < length; ++i)
            {
                ItemPossetionDic.Add(itemKey[i], itemValue[i]);
            }

            length = Mathf.Min(skillLevelKey.Count, skillLevelValue.Count);
            SkillLevelDic = new Dictionary<int, int>(length);
            for (int i = 0; i < length; ++i)
            {
                SkillLevelDic.Add(skillLevelKey[i], skillLevelValue[i]);
            }

            // e.g. 5 keys, 5 levels and 4 flags give 4 AbilityStatus entries.
            length = Mathf.Min(Mathf.Min(AbilityLevelKey.Count, AbilityLevelValue.Count), AbilityIsMasterValue.Count);
            AbilityDic = new Dictionary<int, AbilityStatus>(length);
            for (int i = 0; i < length; ++i)
            {
                var abilityStatus = new AbilityStatus()
                {
                    level = AbilityLevelValue[i],
                    master = AbilityIsMasterValue[i]
                };
                AbilityDic.Add(AbilityLevelKey[i], abilityStatus);
            }

            // Sets skip repeated IDs, so a duplicate in ChatPossessionList, ShogoPossessionList or
            // EmotePossessionList is stored once rather than throwing.
            length = ChatPossessionList.Count;
            ChatPossessionDic = new HashSet<int>();
            for (int i = 0; i < length; ++i)
            {
                ChatPossessionDic.Add(ChatPossessionList[i]);
            }
            length = ShogoPossessionList.Count;
            ShogoPossessionDic = new HashSet<int>();
            for (int i = 0; i < length; ++i)
            {
                ShogoPossessionDic.Add(ShogoPossessionList[i]);
            }

            length = EmotePossessionList.Count;
            EmotePossessionDic = new HashSet<int>();
            for (int i = 0; i < length; ++i)
            {
                EmotePossessionDic.Add(EmotePossessionList[i]);
            }
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // Prefilled by count and placed by stored index, with the same 0 to Count-1 rule as
            // the accessory lists of PossessionData211101.
            int length = AccessaryPossesionDic.Count;
            accessaryKey = new List<string>(length);
            accessaryValue = new List<int>(length);
            for (int i = 0; i < length; ++i)
            {
                accessaryKey.Add(null);
                accessaryValue.Add(0);
            }
            foreach (var pair in AccessaryPossesionDic)
            {
                int index = pair.Value.index;
                accessaryKey[index] = pair.Key;
                // The state goes back to its number, e.g. New is written as 2, matching the cast
                // in OnAfterDeserialize.
                accessaryValue[index] = (int)pair.Value.state;
            }

            gearKey = new List<string>();
            gearValue = new List<int>();
            foreach (var pair in GearPossetionDic)
            {
                gearKey.Add(pair.Key);
                gearValue.Add(pair.Value);
            }

            itemKey = new List<string>();
            itemValue = new List<int>();
            foreach (var pair in ItemPossetionDic)
            {
                itemKey.Add(pair.Key);
                itemValue.Add(pair.Value);
            }

            skillLevelKey = new List<int>();
            skillLevelValue = new List<int>();
            foreach (var pair in SkillLevelDic)
            {
                skillLevelKey.Add(pair.Key);
                skillLevelValue.Add(pair.Value);
            }

            AbilityLevelKey = new List<int>();
            AbilityLevelValue = new List<int>();
            AbilityIsMasterValue = new List<bool>();
            // Level and master come from one AbilityStatus, so the three lists always end with
            // equal length.
            foreach (var pair in AbilityDic)
            {
                AbilityLevelKey.Add(pair.Key);
                AbilityLevelValue.Add(pair.Value.level);
                AbilityIsMasterValue.Add(pair.Value.master);
            }

            // HashSet enumeration order is not defined, so the written ID order may differ between
            // saves of the same set.
            ChatPossessionList = new List<int>();
            foreach (int chatData in ChatPossessionDic)
            {
                ChatPossessionList.Add(chatData);
            }

            ShogoPossessionList = new List<int>(ShogoPossessionDic.Count);
            foreach (int shogoData in ShogoPossessionDic)
            {
                ShogoPossessionList.Add(shogoData);
            }

            EmotePossessionList = new List<int>(EmotePossessionDic.Count);
            foreach (int emoteData in EmotePossessionDic)
            {
                EmotePossessionList.Add(emoteData);
            }

        }

    }

    /// <summary>
    /// Level and master flag of one ability, used as the value of AbilityDic and StatusDic.
    /// </summary>
    [Serializable]
    public class AbilityStatus
    {
        public int level;
        public bool master;
    }

    /// <summary>
    /// Entry of AccessaryPossessionData.PossesionDic: the accessory ID, its getTime value and its
    /// position in the key and getTime lists.
    /// </summary>
    public class AccessaryPossessionStatus
    {
        public string id;
        public ulong getTime;
        public int index;
    }

    /// <summary>
    /// Empty base for the per-category possession classes below; it declares no members.
    /// </summary>
    public class PossessionDataBase
    {

    }

    /// <summary>
    /// 装飾品所持データ
    /// </summary>
    [Serializable]
    public class AccessaryPossessionData : PossessionDataBase, ISerializationCallbackReceiver
    {

        /// <summary>
        /// Built from key and getTime after a read, or grown one entry at a time by Add.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, AccessaryPossessionStatus> PossesionDic;

        /// <summary>
        /// Parallel with getTime; position i in both lists is one accessory.
        /// </summary>
        [SerializeField]
        public List<String> key;
        [SerializeField]
        public List<ulong> getTime;

        /// <summary>
        /// Unlike the other per-category classes, this constructor also creates the lists, so Add
        /// can append to them on a brand-new object.
        /// </summary>
        public AccessaryPossessionData()
        {
            key = new List<string>();
            getTime = new List<ulong>();
            PossesionDic = new Dictionary<string, AccessaryPossessionStatus>();
        }

        /// <summary>
        /// Appends to both lists and the dictionary together, giving the new entry the old list
        /// length as its index; with 2 accessories stored, the next one gets index 2. A key already
        /// in PossesionDic makes the final Dictionary.Add throw.
        /// </summary>
        public void Add(string key, ulong getTime)
        {
            int index = this.key.Count;
            this.key.Add(key);
            this.getTime.Add(getTime);

            PossesionDic.Add(key, new AccessaryPossessionStatus() { index = index, id=key, getTime=getTime });
        }

        /// <summary>
        /// Pairs key and getTime by position up to the shorter list and uses that position as
        /// index, so a following OnBeforeSerialize puts each accessory back in place.
        /// </summary>
        public void OnAfterDeserialize()
        {
            int length = Mathf.Min(key.Count, getTime.Count);
            PossesionDic = new Dictionary<string, AccessaryPossessionStatus>();
            for (int i = 0; i < length; ++i)
            {
                PossesionDic.Add(key[i], new AccessaryPossessionStatus() { id = key[i], getTime = getTime[i] ,index =i});
            }
        }

        /// <summary>
        /// Writes each entry at its stored index and takes the key from the status's id rather than
        /// the dictionary key; Add and OnAfterDeserialize keep the two equal. Indexes must cover 0
        /// to Count-1 once each.
        /// </summary>
        public void OnBeforeSerialize()
        {
            int length = PossesionDic.Count;
            key = new List<string>(length);
            getTime = new List<ulong>(length);
            for (int i = 0; i < length; ++i)
            {
                key.Add(null);
                getTime.Add(0);
            }
            foreach (var pair in PossesionDic)
            {
                int index = pair.Value.index;
                key[index] = pair.Value.id;
                getTime[index] = pair.Value.getTime;
            }
        }
    }

    /// <summary>
    /// スキル所持データ
    /// </summary>
    [Serializable]
    public class SkillPossessionData : PossessionDataBase, ISerializationCallbackReceiver
    {

        /// <summary>
        /// <para>int: SkillID </para>
        /// <para>int: 所有レベル</para>
        /// </summary>
        [NonSerialized]
        public Dictionary<int, int> LevelDic;

        /// <summary>
        /// Parallel with level; position i gives the level of the skill ID at position i.
        /// </summary>
        [SerializeField]
        List<int> key;
        [SerializeField]
        List<int> level;

        public SkillPossessionData()
        {
            LevelDic = new Dictionary<int, int>();
        }

        /// <summary>
        /// Truncates to the shorter of key and level; a repeated skill ID makes Dictionary.Add
        /// throw.
        /// </summary>
        public void OnAfterDeserialize()
        {
            int length = Mathf.Min(key.Count, level.Count);
            LevelDic = new Dictionary<int, int>(length);
            for (int i = 0; i < length; ++i)
            {
                LevelDic.Add(key[i], level[i]);
            }
        }

        /// <summary>
        /// Rewrites both lists from LevelDic; their order follows dictionary enumeration.
        /// </summary>
        public void OnBeforeSerialize()
        {
            key = new List<int>();
            level = new List<int>();
            foreach (var pair in LevelDic)
            {
                key.Add(pair.Key);
                level.Add(pair.Value);
            }
        }
    }

    /// <summary>
    /// アビリティ所持データ
    /// </summary>
    [Serializable]
    public class AbilityPossessionData : PossessionDataBase, ISerializationCallbackReceiver
    {

        /// <summary>
        /// <para>int：アビリティ ID</para>
        /// <para>AbilityStatus：アビリティ状態</para>
        /// </summary>
        [NonSerialized]
        public Dictionary<int, AbilityStatus> StatusDic;

        /// <summary>
        /// Three parallel lists that rebuild StatusDic, with one AbilityStatus per position.
        /// </summary>
        [SerializeField]
        List<int> key;
        [SerializeField]
        List<int> level;
        [SerializeField]
        List<bool> isMaster;

        public AbilityPossessionData()
        {
            StatusDic = new Dictionary<int, AbilityStatus>();
        }

        public void OnAfterDeserialize()
        {
            // Uses the shortest of the three lists, as the ability loading in the versioned
            // records does.
            int length = Mathf.Min(Mathf.Min(key.Count, level.Count), isMaster.Count);
            StatusDic = new Dictionary<int, AbilityStatus>(length);
            for (int i = 0; i < length; ++i)
            {
                var data = new AbilityStatus()
                {
                    level = level[i],
                    master = isMaster[i]
                };
                StatusDic.Add(key[i], data);
            }
        }

        /// <summary>
        /// Each entry adds one element to each of the three lists, so they stay equal in length.
        /// </summary>
        public void OnBeforeSerialize()
        {
            key = new List<int>();
            level = new List<int>();
            isMaster = new List<bool>();
            foreach (var pair in StatusDic)
            {
                key.Add(pair.Key);
                level.Add(pair.Value.level);
                isMaster.Add(pair.Value.master);
            }

        }
    }
    /// <summary>
    /// チャット所持データ
    /// </summary>
    [Serializable]
    public class ChatPossessionData : PossessionDataBase, ISerializationCallbackReceiver
    {

        /// <summary>
        /// <para>int：チャット ID</para>
        /// <para>ulong：取得時刻</para>
        /// </summary>
        [NonSerialized]
        public Dictionary<int, ulong> PossessionDic;

        /// <summary>
        /// Parallel with getTime; position i is one chat ID and its acquisition time value.
        /// </summary>
        [SerializeField]
        List<int> key;
        [SerializeField]
        List<ulong> getTime;

        public ChatPossessionData()
        {
            PossessionDic = new Dictionary<int, ulong>();
        }

        /// <summary>
        /// Pairs by position up to the shorter list; a repeated chat ID makes Dictionary.Add throw.
        /// </summary>
        public void OnAfterDeserialize()
        {
            int length = Mathf.Min(key.Count, getTime.Count);
            PossessionDic = new Dictionary<int, ulong>();
            for (int i = 0; i < length; ++i)
            {
                PossessionDic.Add(key[i], getTime[i]);
            }
        }

        /// <summary>
        /// Rewrites both lists from PossessionDic in dictionary enumeration order.
        /// </summary>
        public void OnBeforeSerialize()
        {
            key = new List<int>();
            getTime = new List<ulong>();
            foreach (var pair in PossessionDic)
            {
                key.Add(pair.Key);
                getTime.Add(pair.Value);
            }
        }
    }
}
