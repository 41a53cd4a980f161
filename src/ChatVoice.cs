/*
 * Plays a chat's voice line: it looks up the chat's call label in master data and plays it on the
 * audio slot for the player.
 */
using ChaseGame;

public static class ChatVoice
{
	public static void Play(int playerId, int chatId) {
		// A zero or negative chat ID means no chat, so nothing is played.
		if (chatId <= 0) {
			return;
		}

		MasterDataManager masterData = MasterDataManager.LoadMasterData();
		ChatDataParam param = masterData.ChatData.Find(chatId);
		// The slot is the player ID plus one, e.g. player 0 uses slot 1.
		UJKAudio.PlayCharaVox((UJKAudio.SLOT)(playerId + 1), param.callLabel);
	}

	static public int ClientEntryNumber { get; set; }
	public static void Play(int chatID)
	{
		ChatVoice.Play(ClientEntryNumber, chatID);
	}
}
