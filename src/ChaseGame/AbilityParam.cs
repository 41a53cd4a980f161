/*
 * Serializable master row for one ability. It holds the ability's cost and when that cost is paid,
 * whom and which parameter it affects, the conditions that gate it, and its level cap and level-up
 * texts. Two helpers build the name shown with a coloured level tag.
 */
namespace ChaseGame
{
    [global::System.Serializable]
    public class AbilityParam
    {
        public AbilityParam()
        {

        }

        public string name;
        public int abilityID;
        public string infoText;
        public GameConstants.AbilityCategory category;
        public GameConstants.AbilityEffectTargetPlayer targetPlayer;
        public GameConstants.AbilityCostType costType;
        public float cost;
        public bool isCostMultiplyTime;
        public GameConstants.AbilityCostTiming costTiming;
        public GameConstants.AbilityEffectTargetParam targetParam;
        public float[] effectVal;
        public bool isMultiplyAp;
        public GameConstants.Role requirementRole;
        public GameConstants.AbilityEffectRequirementInput requirementInput;
        public GameConstants.AbilityCharaMotionRequirement motionRequirement;
        public GameConstants.AbilityRequirement requirement;
        public bool isReverseRequirement;
        public float[] effectRequirementVal;
        public float[] effectiveTimes;
        public float abilityPointMax;
        public float defaultAbilityPoint;
        public int[] relativeAbilityId;
        public int maxLv;
        public string[] lvupTitle;
        public string[] lvupInfo;
        public bool isSameParentLevel;
        public bool isTreatAsParentEffect;

        /// <summary>
        /// For name "Dash" and level 3 this yields "Dash " followed by the colour-tagged "Ｌｖ.3"
        /// string from GetAbilityLevelStringWithColor.
        /// </summary>
        public string GetAbilityNameWithLevel(int level)
        {
            return this.name + " " +this.GetAbilityLevelStringWithColor(level);
        }

        public string GetAbilityLevelStringWithColor(int level)
        {
            // The level digits are placed inside the TextMeshPro color tag first, and the whole
            // tag string then goes through ConvertFullWidthChar.
            return TextMeshProUtility.ConvertFullWidthChar("<color=#18bcf2>Ｌｖ."+level.ToString()+"</color>");
        }
    }
}
