/*
 * Maps a mode string and a character number to a role and a pose identifier, for example Chaser
 * with character 7 gives "oni_normal_007".
 */
using UnityEngine;

namespace JALTEDOR
{
    using ChaseGame;
    public class CharacterPose
    {
        public string Identifier => Role switch
        {
            GameConstants.Role.Chaser => string.Format("oni_normal_{0:D3}", Character),
            GameConstants.Role.Getter => string.Format("hito_normal_{0:D3}", Character),
            _ => null
        };

        public GameConstants.Role Role { get; }

        public int Character { get; }

        public CharacterPose(int character, string mode)
        {
            // Only "oni" selects Chaser, and "hito", null or any other string fall back to Getter,
            // so Identifier is never null for a constructed pose.
            Role = mode switch
            {
                "oni" => GameConstants.Role.Chaser,
                "hito" => GameConstants.Role.Getter,
                _ => GameConstants.Role.Getter
            };

            this.Character = character;
        }
    }
}
