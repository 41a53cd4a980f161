/*
 * QC mode version of the game controller. It turns on UJKIO's QC mode, loads the game scene, then
 * adds the QC scene on top of it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// QCモード
/// </summary>
public class AcFrameQc : AcFrameGame
{
    protected override void StartScene()
    {
        UJKIO.SetQcMode(true);
        SceneLoader.LoadSceneAsync("UJKGameRoot", LoadSceneMode.Single);
        SceneLoader.LoadSceneAsync("QC", LoadSceneMode.Additive);
    }
}
