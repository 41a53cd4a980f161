/*
 * Shows m_SprHito when the team role is Getter and m_SprOni for every other role.
 */
using ChaseGame;
using UnityEngine;
using UnityEngine.UI;

/// <summary>チーム役割表示管理</summary>
public class UIRole : MonoBehaviour
{
    [SerializeField]
    private Sprite m_SprHito;

    [SerializeField]
    private Sprite m_SprOni;

    [SerializeField]
    private Image m_Target;

    /// <summary>役目変更通知</summary>
    public void SetRole(GameConstants.Role myTeamRole)
    {
        m_Target.sprite = myTeamRole == GameConstants.Role.Getter
            ? m_SprHito
            : m_SprOni;
    }
}
