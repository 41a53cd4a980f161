/*
 * Extension that turns an equip role into a game role. Hito gives Getter, while Oni and every
 * other value, Common and Invalid included, give Chaser.
 */
namespace ChaseGame
{
    public static class CharaEquipRoleUtil
    {
        public static GameConstants.Role ConvertGameRole(this CharaEquipRole role)
        {
            switch (role)
            {
                case CharaEquipRole.Hito:
                    return GameConstants.Role.Getter;
                case CharaEquipRole.Oni:
                    return GameConstants.Role.Chaser;
                default:
                    return GameConstants.Role.Chaser;
            }
        }
    }
}
