/*
 * Spins the object about y by m_spinSpeed degrees a second, and eases its height toward a target.
 * Each frame closes m_moveSpeed times deltaTime of the gap; at 60 frames a second that is a
 * quarter. Move adds up its offsets into the target, and Reset returns to the position Awake
 * captured.
 */
using UnityEngine;

/// <summary>
/// Spins the road's core about y and raises it, eased, one ring at a time.
/// </summary>
public class MoveSpin : MonoBehaviour {
    public float m_spinSpeed = 90f;
    public float m_moveSpeed = 15f;

    Vector3 m_startPos;
    float m_targetY;
    float m_angle;

    void Awake() {
        m_startPos = transform.localPosition;
        m_targetY = m_startPos.y;
    }

    public void Move(float offset) {
        m_targetY += offset;
    }

    public void Reset() {
        m_angle = 0;
        m_targetY = m_startPos.y;
        transform.localPosition = m_startPos;
        transform.localRotation = Quaternion.identity;
    }

    void Update() {
        m_angle += m_spinSpeed * Time.deltaTime;
        transform.localRotation = Quaternion.Euler(0, m_angle, 0);

        Vector3 pos = transform.localPosition;
        pos.y = Mathf.Lerp(pos.y, m_targetY, m_moveSpeed * Time.deltaTime);
        transform.localPosition = pos;
    }
}
