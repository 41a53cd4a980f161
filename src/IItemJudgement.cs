/// <summary>
/// Item rules per entry number: possession and usability checks, use, and activation by id.
/// </summary>
public interface IItemJudgement
{
    bool CheckIsPossessItem(int entryNumber);
    bool CanUseItem(int entryNumber);
    void UseItem(int entryNumber);
    void Activate(int entryNumber, int activatedId);
    
}
