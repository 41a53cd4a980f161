/*
 * Pairs a card type with its UID string, as returned by GetCardUid.
 */
using static CYNEBEX.AvsTypes;

public class CardUid
{
    public CardType type;
    public string uid;

    public CardUid()
    {
    }

    public CardUid(CardType type, string uid)
    {
        this.type = type;
        this.uid = uid;
    }
}
