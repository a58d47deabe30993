/*
 * Drives the in-game HUD: level numbers and progress bar, score, the stage dot bar, the fire ring
 * with its low-fuel warning, and a pop-up text. Game pushes values every frame, so the setters
 * skip writes that would not change anything. The fire ring is smoothed: UpdateFireBar only sets a
 * target, and FixedUpdate moves the fill toward it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour {
    public GameObject m_core;

    public Text m_txtNumL;
    public Text m_txtNumR;
    public Image m_imgBar;
    public Text m_txtScore;
    public Text m_txtStage;
    public Text m_txtFly;
    public UIDotsBar m_dotsBar;

    public GameObject m_objWarning;
    public GameObject m_circleBar;
    public Image m_imgCircleBar;

    void Start () {
        UpdateUI(0.0f, Stats.Instance.scores);
        ShowFireBar(false, Color.white);
    }

    /// <summary>
    /// Tints each Image directly under m_core while keeping that image's own alpha.
    /// </summary>
    public void SetColor(Color c) {
        foreach(Transform child in m_core.transform) {
            var img = child.GetComponent<Image>();
            if(img != null) {
                c.a = img.color.a;
                img.color = c;
            }
        }
    }

    /// <summary>
    /// Uses the saved level when no tower level is given.
    /// </summary>
    public void UpdateUI(float progress, int scores) {
        UpdateUI(Stats.Instance.level, progress, scores);
    }

    public void UpdateUI(int currLevel, float progress, int scores) {
        m_txtNumL.text = currLevel.ToString();
        // The right-hand number is always the level after the shown one.
        m_txtNumR.text = (currLevel + 1).ToString();
        m_imgBar.fillAmount = progress;
        m_txtScore.text = scores.ToString();
    }

    public void UpdateBar(int stage, int count, int fill) {
        m_txtStage.text = "LEVEL " + stage;
        m_dotsBar.RefreshBar(count, fill);
    }

    public void SetScoreColor(Color color, bool bold) {
        FontStyle style = bold ? FontStyle.Bold : FontStyle.Normal;
        // Only assigns when the value differs, since Game calls this every frame.
        if(m_txtScore.color != color)
            m_txtScore.color = color;
        if(m_txtScore.fontStyle != style)
            m_txtScore.fontStyle = style;
    }

    public void ShowWarningFire(bool show) {
        if(m_objWarning.activeSelf != show)
            m_objWarning.SetActive(show);
    }

    public void ShowFireBar(bool show, Color color) {
        // When toggled, the fill and its target restart at 0 so the ring grows from empty; the
        // colour always gets alpha 0.85.
        if(m_circleBar.activeSelf != show) {
            m_circleBar.SetActive(show);
            m_imgCircleBar.fillAmount = 0f;
            m_targetCircleAmount = 0f;
        }

        color.a = 0.85f;
        m_imgCircleBar.color = color;
    }

    private float m_targetCircleAmount;

    public void UpdateFireBar(float progress) {
        m_targetCircleAmount = progress;
    }

    public void ShowFlyText(string text) {
        m_txtFly.text = text;
        var fx = m_txtFly.GetComponent<EffectProc>();
        if (fx) {
            // Clearing the queue first lets a new message restart the animation: fade in and pop
            // to 1.1 scale, settle to 1.0, hold 0.4 s, then fade out over 0.3 s.
            fx.ClearEffects ();		
			fx.AddEffect(new FxOpacity(0, 1, 0.1f, true));
			fx.AddEffect(new FxScale(0f, 1.1f, 0.1f));
			fx.AddEffect(new FxScale(1.1f, 1.0f, 0.06f));
            fx.AddEffect(new Effect(0.4f));
			fx.AddEffect(new FxOpacity(1, 0, 0.3f));
		}
    }  

    private void FixedUpdate() {
        // Each fixed step covers half the remaining gap: toward a target of 1 from 0 the fill goes
        // 0.5, 0.75, 0.875.
        m_imgCircleBar.fillAmount = ( m_imgCircleBar.fillAmount + m_targetCircleAmount ) / 2f;      
    }
}
