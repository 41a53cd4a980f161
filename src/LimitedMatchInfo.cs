using UnityEngine;
using TMPro;

using TestModeSkeleton;

public class LimitedMatchInfo : MonoBehaviour
{
	[SerializeField]
	private TMP_Text m_TxtMessage = null;

	/// <summary>
	/// Shown only when the instance is active and private match is on. It then names this cabinet's
	/// team, and any value other than A reads as team B.
	/// </summary>
	private void Start()
	{
		if (!CYNEBEX.CynebexInstance.isActive) {
			this.gameObject.SetActive(false);
			return;
		}

		var matchCode = CabinetManager.Game.unSaveData.PrivateMatch;
		if (matchCode == TestModeSkeleton.CabinetDef.GameOptionsDef.PrivateMatch.On) {
			if (CabinetManager.Game.unSaveData.Team == TestModeSkeleton.CabinetDef.GameOptionsDef.Team.A)
				m_TxtMessage.text = "このゲーム機は チームＡ です";
			else
				m_TxtMessage.text = "このゲーム機は チームＢ です";
		} else {
			this.gameObject.SetActive(false);
		}
	}
}
