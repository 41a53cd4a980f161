/// <summary>
/// キャラクターのスロット
/// </summary>
public enum CharacterSlot
{
	/// <summary>
	/// Slot1 has value 0, so a slot's number is one more than its enum value.
	/// </summary>
	Slot1,
	Slot2,
	Slot3,
	Slot4,
	Slot5,
	Slot6,
	Slot7,
	Slot8,
	Slot9,
}
