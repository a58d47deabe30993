/*
 * Awake registers the single instance that other code reaches through Instance. Each Show method
 * writes its text before showing its screen. The two button handlers hide their screen and then
 * hand over to Game: Continue hides only game over, while Restart also hides win and shows the
 * main menu before Game.Restart runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screens around the HUD: main menu, game over, win and rate us, with their buttons.
/// </summary>
public class UIProc : MonoBehaviour {
    private static UIProc _instance;
    public static UIProc Instance {
        get { return _instance; }
    }

    void Awake() {
        _instance = this;
    }

    public GameUI m_gameUI;
    public GameObject m_mainMenu;
    public GameObject m_gameOver;
    public GameObject m_btnContinue;
    public Text m_txtGameOverScores;
    public GameObject m_win;
    public Text m_txtWinStage;
    public GameObject m_rateUS;

    public void DebugOut(string text) {
        Debug.Log(text);
    }

    public void ShowGameOver(bool canContinue, int scores) {
        // The continue button shows only when the caller allows continuing.
        m_btnContinue.SetActive(canContinue);
        m_txtGameOverScores.text = scores.ToString();
        m_gameOver.SetActive(true);
    }

    public void ShowWin(int stage) {
        m_txtWinStage.text = "LEVEL " + stage;
        m_win.SetActive(true);
    }

    public void ShowRateUS(bool show) {
        m_rateUS.SetActive(show);
    }

    public void ShowMainMenu(bool show) {
        m_mainMenu.SetActive(show);
    }

    public void onContinueClick() {
        m_gameOver.SetActive(false);
        Game.Instance.Continue();
    }

    public void onRestartClick() {
        m_gameOver.SetActive(false);
        m_win.SetActive(false);
        ShowMainMenu(true);
        Game.Instance.Restart();
    }
}
