/*
 * Shows the remaining count either as a row of animated icons or as three digit images. The infoID
 * 0 initialisation hides the digits, and role changes, downs and rule events route the count
 * through UpdateRemain. Rule type 50 switches permanently to digit mode: it fades out the icons
 * still looping and shows the digit images. Rule type 6 only passes its rate on as the new count.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
	public class UITamashiiCount : MonoBehaviour
	{
        [SerializeField] private Animator[] animTamashii = null;
        [SerializeField] private Image[] countImage = null;
        [SerializeField] private Sprite[] tamashiiCountSprite = null;
        /// <summary>
        /// This is the expected number of digit images, hundreds, tens and ones.
        /// OverCountUpdateRemain refuses to run on any other length.
        /// </summary>
        private int countImageLength = 3;
        
        /// <summary>
        /// Only rule type 50 sets this, and nothing sets it back to false.
        /// </summary>
        private bool isOverDefaultCount = false;

        public void InitializeCharacters(
			int PlayerInfoID, int PlayerID, int CharaID, string Name, ShogoParam Title, GameConstants.Role role,
			int downRemain)
		{
			if (PlayerInfoID == 0)
			{
                for (int i = 0; i < countImage.Length; i++)
                {
                    countImage[i].enabled = false;
                }
                UpdateRemain(downRemain);
			}
		}

		public void OnChangeRole(GameConstants.Role role, int downRemain)
		{
			UpdateRemain(downRemain);
		}

		public void OnDownPlayer(int downPlayerId, int killerPlayerId, int downRemain)
		{
			UpdateRemain(downRemain);
		}

        public void SakasamaRuleLimitTamashii(int type, float rate, ISakasamaDataStore.RULE_STATUS status)
        {
            if (6 == type)
            {
                UpdateRemain((int)rate);
            }
            else if(50 == type)
            {
                isOverDefaultCount = true;
                for (int i = 0; i < animTamashii.Length; i++)
                {
                    if (animTamashii[i].GetCurrentAnimatorStateInfo(0).IsName("Base Layer.tamashii_loop"))
                    {
                        animTamashii[i].SetTrigger("out");
                    }
                }
                for (int i =0; i < countImage.Length; i++)
                {
                    countImage[i].enabled = true;
                }
                UpdateRemain((int)rate);
            }
        }
        
        private void UpdateRemain(int remainCount)
        {
            if (isOverDefaultCount)
            {
                OverCountUpdateRemain(remainCount);
            }
            else
            {
                DefaultUpdateRemain(remainCount);
            }
        }
        
        private void DefaultUpdateRemain(int remainCount)
        {
            // Example: with three icons, a count of 5 clamps to 3 and a count of -1 clamps to 0.
            // Icons below that index fade in and the rest fade out. Icons caught between the loop
            // and out states get no trigger.
            var rate = Math.Max(0, Math.Min(animTamashii.Length, remainCount));
            for (int i =0; i < animTamashii.Length; i++)
            {
                if ((rate <= i) && animTamashii[i].GetCurrentAnimatorStateInfo(0).IsName("Base Layer.tamashii_loop"))
                {
                    animTamashii[i].SetTrigger("out");
                }
                else if((rate > i) && animTamashii[i].GetCurrentAnimatorStateInfo(0).IsName("Base Layer.tamashii_out"))
                {
                    animTamashii[i].SetTrigger("in");
                }
            }
        }

        private void OverCountUpdateRemain(int remainCount)
        {
            if (countImage.Length != countImageLength)
            {
                // A mismatch only logs an error, and the digits stay as they were.
                Debug.LogError("countImage is miss");
                return;
            }
            
            remainCount = Math.Max(0, remainCount);
            // Example: a count of 127 gives k=1, j=2 and i=7. A count of 7 gives k=0 and j=0,
            // which hides the hundreds and tens objects. tamashiiCountSprite is indexed by each
            // digit.
            int k = remainCount / 100;
            int j = remainCount / 10 % 10;
            int i = remainCount % 10;
            
            if (k == 0)
            {
                // Nothing in this method turns a hidden digit object back on.
                countImage[0].gameObject.SetActive(false);
            }
            if (j == 0 && k == 0 )
            {
                countImage[1].gameObject.SetActive(false);
            }
            
            countImage[0].sprite = tamashiiCountSprite[k];
            countImage[1].sprite = tamashiiCountSprite[j];
            countImage[2].sprite = tamashiiCountSprite[i];
        }
    }
}
