/*
 * Extends the player panel for the local player with a key power display and a held-item name
 * label; Init only forwards to the base setup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    public class MyPlayerInfo : PlayerInfo
    {
        [SerializeField]
        private KeyPowerModel keyPowerModel;
        [SerializeField]
        private TMPro.TMP_Text itemNameText;
        [SerializeField]
        private Image itemNameBackground;

        public override void Init(int playerID, string playerName, ShogoParam playerTitle, int charaID, bool isYourTeam,
            GameConstants.Role startRole, global::System.Action callback)
        {
            base.Init(playerID, playerName, playerTitle, charaID, isYourTeam, startRole,callback);
        }

        public void SetKeyPower(int power)
        {
            // If no model is assigned, the call is ignored.
            if (keyPowerModel == null)
            {
                return;
            }

            keyPowerModel.power = power;
        }

        public void SetItemName(int ItemId)
        {
            // If no label is assigned, the call is ignored.
            if (itemNameText == null)
            {
                return;
            }

            // Ids 1 to 4 map to fixed item names; any other id, including 0, shows なし.
            switch (ItemId)
            {
                // スピードアリューズ
                case 0x00000002:
                    {
                        itemNameText.text = "スピードアップシューズ";
                        break;
                    }
                // スポーツドリンク
                case 0x00000001:
                    {
                        itemNameText.text = "スポーツドリンク";
                        break;
                    }
                // キーパワーボックス
                case 0x00000003:
                    {
                        itemNameText.text = "キーパワーボックス";
                        break;
                    }
                // ハイジャンプシューズ
                case 0x00000004:
                    {
                        itemNameText.text = "ハイジャンプシューズ";
                        break;
                    }
                default:
                    {
                        itemNameText.text = "なし";
                        break;
                    }
            }
        }
    }
}
