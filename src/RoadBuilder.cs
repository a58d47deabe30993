/*
 * Builds one tower as a vertical stack of figure blocks under m_objCore from per-level
 * RoadSettings: empty blocks at the top, then alternating sparse and dense wall sectors, one empty
 * block at the bottom, a finish object and a core cylinder sized to the stack. Every block copies
 * the shared m_mask, refilled by FillArrayWall for each sector, and gets a depth colour gradient
 * and a horizontal scale wobble fixed by the level number. Only the first 28 blocks start active;
 * UpdateVisible reveals one more per call while StepDown shrinks the cylinder as blocks are
 * destroyed. StartFX plays the drop-in and cylinder growth, and IsCompleted reports when that
 * growth has finished.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shape parameters for one tower; all lengths count blocks and the fill values are percentages.
/// </summary>
[System.Serializable]
public class RoadSettings
{
    public int length = 40;         // Длина уровня
    public int startEmpty = 5;      // Счёт пустых блоков в начале
    public int fillMain = 10;       // Заполнение стены
    public int sectorFill = 50;     // Заполнение сектора, повреждения
    public int sectorLenMin = 6;    // Мин сектор повреждения
    public int sectorLenMax = 20;   // Макс сектор повреждения
    public int sectorLenRandom = 5; // Макс рандом чистых блоков
}

public class RoadBuilder : MonoBehaviour {
    public GameObject m_prefBrick;
    public float m_offset = 0.28f;
    public float m_rotateStep = 2f;
    public GameObject m_objCylinder;
    public GameObject m_objCore;
    public GameObject m_objFinish;
    /// <summary>
    /// When zero or above, every build uses this settings entry instead of the one for the level.
    /// </summary>
    public int m_selectLevel = -1;

    /// <summary>
    /// Awake makes ten slots, so a figure's m_numParts must not exceed 10.
    /// </summary>
    private List<int> m_mask = new List<int>();

    public List<RoadSettings> m_settings;
    /// <summary>
    /// Used once the levels covered by m_settings are exhausted.
    /// </summary>
    public List<RoadSettings> m_seetingsLoop;

    /// <summary>
    /// Links each new figure to the one above it through m_nextFigure.
    /// </summary>
    private Figure m_prevFigure;
    private GameObject m_currShape;
    private int         m_currLevel;

    private void Awake() {
        for(int i = 0; i < 10; i++)
            m_mask.Add(0);
    }

    public void Clear() {
        foreach (Transform child in m_objCore.transform) {
            Destroy(child.gameObject);
        }
        // Destroy waits for the frame end; detached, the old blocks no longer lead the new ones.
        m_objCore.transform.DetachChildren();
    }

    /// <summary>
    /// Returns the block count. The top startEmpty blocks have fill 0; then a clear stretch of 0 to
    /// sectorLenRandom-1 blocks at fillMain alternates with a damage sector of sectorLenMin to
    /// sectorLenMax-1 blocks at sectorFill, each clamped so the loop stops at length-1. The last
    /// block is again empty: with defaults, blocks 0–4 and 39 are empty.
    /// </summary>
    public int Build(int iLevel, Skin skin, GameObject shape, GameObject finishPref) {
        m_prevFigure = null;

        m_currLevel = iLevel;
        m_currShape = shape; 

        Clear();
        // The spinning core's state is reset before new blocks are added under it.
        m_objCore.GetComponent<MoveSpin>().Reset();
        
        RoadSettings set = GetSettings(iLevel);
        
        Vector3 pos = Vector3.zero; 
        int numBlocks = set.length - 1;

        // заполнение начала
        if(set.startEmpty > 0)
            BuildSector(0, set.startEmpty, set.length, iLevel, 0, skin.colObj1, skin.colObj2, skin.colWall);

        int pos_block = set.startEmpty;
        while(pos_block < numBlocks) {
            int sectLen = Random.Range(0, set.sectorLenRandom);
            sectLen = Mathf.Min(sectLen, numBlocks - pos_block);
            if(sectLen > 0)
                pos = BuildSector(pos_block, sectLen, set.length, iLevel, set.fillMain, skin.colObj1, skin.colObj2, skin.colWall);

            pos_block += sectLen;

            sectLen = Random.Range(set.sectorLenMin, set.sectorLenMax);
            sectLen = Mathf.Min(sectLen, numBlocks - pos_block);
            if(sectLen > 0)
                pos = BuildSector(pos_block, sectLen, set.length, iLevel, set.sectorFill, skin.colObj1, skin.colObj2, skin.colWall);

            pos_block += sectLen;
        }

        // заполняем конец
        pos = BuildSector(pos_block, 1, set.length, iLevel, 0, skin.colObj1, skin.colObj2, skin.colWall);

        if(finishPref != null)
            CreateFinish(pos + Vector3.down * m_offset * 0.8f, Color.Lerp(Color.white, skin.colBall, 0.4f), finishPref);

        // With length 40 and offset 0.28, height is 11.48, so the cylinder gets y scale 5.74 and y
        // position -5.6.
        float height = (set.length + 1) * m_offset;

        m_objCylinder.transform.localScale = Vector3.up * height / 2 + Vector3.right + Vector3.forward;
        m_objCylinder.transform.localPosition = Vector3.down * height / 2f + Vector3.up * m_offset * 0.5f;

        StartFX();

        m_prevFigure = null;
    
        return set.length;
    }

    private void CreateFinish(Vector3 pos, Color col, GameObject pref) {
        m_objFinish = GameObject.Instantiate(pref, m_objCore.transform);
        m_objFinish.transform.localPosition = pos;
    }

    public GameObject GetFinishObj() {
        return m_objFinish;
    }

    /// <summary>
    /// Places len figures starting at row i, each one offset lower and turned m_rotateStep further;
    /// Quaternion.EulerAngles takes radians. Pattern type 0 gives each figure the wall mask with
    /// 60% chance, type 1 gives it to all and type 2 to every even one. Returns the last figure's
    /// position.
    /// </summary>
    private Vector3 BuildSector(int i, int len, int fullLen, int levelNum, int fill, Color c1, Color c2, Color cW) {
        Vector3 pos = Vector3.zero;

        int numParts = m_currShape.GetComponent<Figure>().m_numParts;

        // The mask is made once per sector, so every masked figure in the sector has the same wall
        // layout.
        FillArrayWall(ref m_mask, numParts, fill, (float)i / fullLen);

        int type = Random.Range(0, 3);
        for(int j = 0; j < len; j++) {
            // The colour runs from colObj1 at the top row to colObj2 at the bottom row.
            Color color = Color.Lerp(c1, c2, (float)i / (fullLen - 1));
            Figure fig = CreateFigure(Vector3.down * (i * m_offset), i * m_rotateStep);
            if(m_prevFigure != null)
                m_prevFigure.m_nextFigure = fig;
            m_prevFigure = fig;

            if(type == 0) {
                if(Random.Range(0, 100) < 60)
                    fig.SetMask(m_mask, color, cW);
                else
                    fig.SetColors(color);
            } else if (j % type == 0) {
                fig.SetMask(m_mask, color, cW);
            } else {
                fig.SetColors(color);
            }

            pos = fig.transform.localPosition;
            // Rows from 28 down start hidden.
            fig.gameObject.SetActive(i < 28);

            var scl = Vector3.one * GetScale(i, fullLen, levelNum);
            // Only the width wobbles; block height stays 1.
            scl.y = 1;

            fig.transform.localScale = scl;

            // i is the row index and moves down one row per figure.
            i++;
        }

        return pos;
    }

    private Figure CreateFigure(Vector3 pos, float rotate) {
        var figure = GameObject.Instantiate(m_currShape, m_objCore.transform);
        figure.transform.localPosition = pos;
        figure.transform.localRotation = Quaternion.EulerAngles(0, rotate, 0);
        return figure.GetComponent<Figure>();
    }

    /// <summary>
    /// Each m_settings entry serves three levels in a row: with 4 entries, levels 0–2 use entry 0
    /// and level 12 starts the loop list. Loop entries get length 80 plus the loop index, capped at
    /// 150, written into the shared entry itself; StepDown calls this again, so its length matches
    /// the build.
    /// </summary>
    private RoadSettings GetSettings(int i) {
        if(m_selectLevel >= 0) {
            if(m_selectLevel < m_settings.Count)
                return m_settings[m_selectLevel];
            return m_seetingsLoop[m_selectLevel - m_settings.Count];
        }
        
        if(i < m_settings.Count * 3)
            return m_settings[(i / 3) % m_settings.Count];

        i -= m_settings.Count * 3;

        var settings = m_seetingsLoop[i % m_seetingsLoop.Count];
        settings.length = Mathf.Clamp(80 + i, 80, 150);

        return settings;
    }

    /// <summary>
    /// Sets each of the first count slots to 1 with percFill% chance. A fully walled ring has one
    /// random slot reopened. If exactly one gap remains, count is at least 4 and depth is in the
    /// top half, a second gap is opened.
    /// </summary>
    private void FillArrayWall(ref List<int> list, int count, int percFill, float depth ) {
        int numFill = 0;

        for(int i = 0; i < count; i++) {
            list[i] = Random.Range(0, 100) < percFill ? 1 : 0;
            numFill += list[i];
        }

        if(numFill == count) {
            numFill--;
            list[Random.Range(0, count)] = 0;  
        }

        if(count - numFill == 1 && count >= 4 && depth < 0.5f) {
            int nStart = 0;
            for(; nStart < count; nStart++) {
                if(list[nStart] == 0)
                    break;
            }

            int nIgnore = nStart;
            // Draws up to ten random slots, stopping at the first that is neither the gap nor next
            // to it; after ten tries the last draw is used as it is.
            for(int i = 0; i < 10 && (nStart == nIgnore || ((nIgnore == nStart + 1 || nIgnore == nStart - 1))); nIgnore = Random.Range(0, count), i++);

            list[nIgnore] = 0;
        }
    }

    /// <summary>
    /// Seeding with the level makes the phase and frequency the same for every block of a level, so
    /// scales follow one sine curve down the tower, between 0.9 and 1.1. The previous seed is
    /// restored so the other random choices still vary.
    /// </summary>
    private float GetScale(int i, int count, int level) {
        int prev = Random.seed;
        Random.seed = level;

        float progress = (float)i / count;
        float r = Random.Range(0.0f, 10);
        float f = Mathf.Sin(Random.Range(0f, Mathf.PI) + progress * Mathf.PI * r);

        Random.seed = prev;

        return 1.0f - f * 0.1f;
    }

    /// <summary>
    /// Activates only the first inactive child, in child order, then stops.
    /// </summary>
    public void UpdateVisible() {
        foreach (Transform child in m_objCore.transform) {
            if(!child.gameObject.activeSelf) {
                child.gameObject.SetActive(true);
                return;
            }
        }
    }

    private void HideUnvisible() {
        int numChilds = m_objCore.transform.childCount;
        for(int i = 30; i < numChilds; i++)
            m_objCore.transform.GetChild(i).gameObject.SetActive(false);
    }
#region Visible

    /// <summary>
    /// Returns the first active child that has children of its own, or the origin if none does.
    /// </summary>
    public Vector3 TopFigurePos() {
        foreach (Transform child in m_objCore.transform) {
            if(child.gameObject.activeSelf && child.childCount > 0)
                return child.position;
        }

        return Vector3.zero;
    }
#endregion
    /// <summary>
    /// Shifts the core by one block and retargets the cylinder to the blocks left: length 40 with
    /// 10 destroyed leaves 30, for a height of 31 × 0.28 = 8.68. With none left the height is 0.
    /// </summary>
    public void StepDown(int numKilled) {
        m_objCore.GetComponent<MoveSpin>().Move(m_offset);

        var set = GetSettings(m_currLevel);

        int num = set.length - numKilled;

        float height = (num + 1) * m_offset * ((num > 0) ? 1 : 0);

        var scl = Vector3.up * height / 2 + Vector3.right + Vector3.forward;
        var pos = Vector3.down * height / 2f + Vector3.up * m_offset;

        EffectProc effect = m_objCylinder.GetComponent<EffectProc>();

        effect.AddEffect(new FxScaleTo(scl, 0.1f, true)); 
        effect.AddEffect(new FxMoveTo(pos, true, 0.1f));
    }

    /// <summary>
    /// Checks the cylinder's parent, whose queue holds StartFX's growth; StepDown queues its
    /// effects on the cylinder itself, so they do not count.
    /// </summary>
    public bool IsCompleted() {
        var fxProc = m_objCylinder.transform.parent.GetComponent<EffectProc>();

        return !(fxProc && fxProc.HasEffects());
    }

    /// <summary>
    /// Each active block starts 20 units up, waits 0.8 s plus 0.02 s per index (capped at 1.0 s),
    /// drops 0.2 below its place, bounces 0.1 above and settles. The loop stops at the first hidden
    /// block.
    /// </summary>
    public void StartFX() {
#region Shake
        int numBlocks = m_objCore.transform.childCount;
        for(int i = 0; i < numBlocks; i++) {
            var block = m_objCore.transform.GetChild(i);
            var obj = block.gameObject;

            if(!obj.activeSelf)
                break;

            var fxProc = obj.GetComponent<EffectProc>();
            if(fxProc) {
                var pos1 = block.localPosition;
                var pos2 = block.localPosition + Vector3.down * 0.2f;
                var pos3 = block.localPosition + Vector3.up * 0.1f;
                
                block.localPosition = pos1 + Vector3.up * 20;

                float delay = 0.8f + Mathf.Clamp(i * 0.02f, 0, 0.2f);

                fxProc.AddEffect(new Effect(delay));

                fxProc.AddEffect(new FxMoveTo(pos2, true, 0.2f));
                fxProc.AddEffect(new FxMoveTo(pos3, true, 0.1f));
                fxProc.AddEffect(new FxMoveTo(pos1, true, 0.1f));              
            }
        }
#endregion
#region Anim 
        var cylinder = m_objCylinder.transform.parent.GetComponent<EffectProc>();
        if(cylinder) {
            // The cylinder starts at zero scale, waits 0.2 s, then grows from flat to full over
            // 1.3 s.
            cylinder.transform.localScale = Vector3.zero;
            cylinder.AddEffect(new Effect(0.2f));
            cylinder.AddEffect(new FxScale(new Vector3(1, 0, 1), new Vector3(1, 1, 1), 1.3f));
        }
#endregion
    }
}
