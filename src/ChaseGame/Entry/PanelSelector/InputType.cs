/*
 * Ways a panel selector takes input; TRACKBALL_VERTICAL is zero and the rest follow in order.
 */
namespace ChaseGame.Entry.PanelSelector
{
    public enum InputType
    {
        TRACKBALL_VERTICAL = 0,     // 縦
        TRACKBALL_HORIZONTAL,       // 横
        TOUCH_PANEL,                // タッチパネル
        SCRIPT_ONLY,                // 選択UIからの指示のみ受け付ける場合
        DICIDE_ONLY,                // トラックボールで選択に入った場合、この状態になる
    }
}
