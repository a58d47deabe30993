/*
 * Singleton skin list; GetSkin wraps the index, so with 5 skins stage 7 uses skin 2.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinMan : MonoBehaviour {
	private static SkinMan _instance;
    public static SkinMan Instance {
        get { return _instance; }
    }

    void Awake() {
        _instance = this;
    }

    public List<Skin> m_list;

    public Skin GetSkin(int i) {
        return m_list[i % m_list.Count];
    }
}
