/*
 * Sets the top and bottom colours of the gradient shader on this object's mesh material.
 */
using UnityEngine;

/// <summary>
/// The background's vertical gradient.
/// </summary>
public class BGColor : MonoBehaviour {
    public void SetColor(Color top, Color bottom) {
        Material mat = GetComponent<MeshRenderer>().material;
        mat.SetColor("_ColorTop", top);
        mat.SetColor("_ColorBottom", bottom);
    }
}
