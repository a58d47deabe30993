using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of dots, one a platform of the stage; the passed and current ones are filled.
/// </summary>
public class UIDotsBar : MonoBehaviour {
    public Color m_fillColor = Color.white;
    public Color m_emptyColor = new Color(1, 1, 1, 0.3f);

    public void RefreshBar(int count, int fill) {
        for(int i = 0; i < transform.childCount; i++) {
            Transform dot = transform.GetChild(i);
            dot.gameObject.SetActive(i < count);
            dot.GetComponent<Image>().color = i < fill ? m_fillColor : m_emptyColor;
        }
    }
}
