/*
 * SkillDataParam holds one skill's master record, with per-level arrays read through a 1-based
 * level, and SkillDataModel looks records up by id or by skill type. Both lookups fall back to the
 * NONE_SKILL_ID record when nothing matches. Possession filters read skill levels and new flags
 * from UserPossessionData lazily, leaving out records whose exclusive value is not 0.
 */
using ChaseGame.UserData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame {
    
    [Serializable]
    public class SkillDataParam
    {
        public int    skillID            ;
        public string name               ;
        public string infoText           ;
        public int    exclusive          ;
        public GameConstants.SkillType SkillType
        {
            // The enum is a direct cast of skillID, so the type-based lookup only finds records
            // whose ids equal the enum values.
            get { return (GameConstants.SkillType)skillID; }
        }
        /// <summary>
        /// Indexed by level minus one, like the effect arrays below.
        /// </summary>
        public float[] skillEnergy      ;
        public float[] effectLevel1     ;
        public float[] effectLevel2     ;
        public int    maxLv              ;
        public string[] lvupTitle        ;
        public string[] lvupInfo         ;
        public bool   activateImmediate  ;
        public bool   effectImmediate    ;
        public bool   isDefault;

        //レベルに応じたスキルエネルギーコストを返す
        public float GetCost(int level) 
        {
            // Level is 1-based and clamped into the array, so level 0 or below gives the first
            // cost and a level past the end gives the last; e.g. with 3 costs, level 5 reads index
            // 2; skillEnergy needs at least one entry.
            var temp = level - 1;
            if(temp < 0)
            {
                temp = 0;
            }
            else if(temp >= skillEnergy.Length)
            {
                temp = skillEnergy.Length - 1;
            }
            return skillEnergy[temp];
        }

        //レベルに応じた技が起動されたときの効果1を返す
        public float GetEffect1(int level) 
        {
            // Clamped only at the low end; a level above effectLevel1's length throws
            // IndexOutOfRangeException.
            var temp = level - 1;
            if(temp < 0)
            {
                temp = 0;
            }
            return effectLevel1[temp];
        }

        //レベルに応じた技が起動されたときの効果2を返す
        public float GetEffect2(int level) 
        {
            // Same indexing as GetEffect1, on effectLevel2, with the same upper-end behaviour.
            var temp = level - 1;
            if(temp < 0)
            {
                temp = 0;
            }
            return effectLevel2[temp];
        }

        //レベルに応じた技の効果時間を返す
        public float GetDuration(int level)
        {
            // Reads the same effectLevel1 value as GetEffect1 for the given level.
            return GetEffect1(level);
        }
        public bool IsActivateImmediate()
        {
            return activateImmediate;
        }

        public bool IsEffectImmediate()
        {
            return effectImmediate;
        }

        public string GetSkillNameWithLevel(int level)
        {
            return name + " " + GetSkillLevelStringWithColor(level);
        }

        public string GetSkillLevelStringWithColor(int level)
        {
            // The ASCII letters and digits outside the color tag become full width while the tag,
            // including its hex color, stays as is; e.g. level 12 shows Ｌｖ.１２ inside the tag, the
            // dot staying ASCII.
            return ("<color=#dc3096>Ｌｖ." + level.ToString() + "</color>").ConvertFullWidthChar(); 
        }

    }

    public class SkillDataModel : MasterModelBase<SkillDataParam>
    {
        public const int NONE_SKILL_ID = 1;

        public SkillDataParam GetSkillData(int skillID)
        {
            // An unknown id returns the NONE_SKILL_ID record, or null if that is missing too.
            SkillDataParam skillData = param.FirstOrDefault(x => x.skillID == skillID);
            if (skillData == null)
            {
                skillData = param.FirstOrDefault(x => x.skillID == NONE_SKILL_ID);
            }
            return skillData;
        }

        public SkillDataParam GetSkillData(GameConstants.SkillType type)
        {
            // Matches through the cast SkillType property, so this is the same id match in enum
            // form.
            SkillDataParam skillData = param.FirstOrDefault(x => x.SkillType == type);
            if (skillData == null)
            {
                skillData = param.FirstOrDefault(x => x.skillID == NONE_SKILL_ID);
            }
            return skillData;
        }

        public IEnumerable<SkillDataParam> WherePossession(UserPossessionData data)
        {
            // Records with exclusive other than 0 are left out whatever the player holds; a skill
            // counts as possessed when its level in data is above zero.
            return param.Where(x => x.exclusive == 0).Where(x => data.GetSkillLevel(x.skillID) > 0);
        }

        public IEnumerable<SkillDataParam> WhereNewPossession(UserPossessionData data)
        {
            return WherePossession(data).Where(x => data.IsSkillNew(x.skillID));
        }
    }
}
