/*
 * Places an instantiated slot object on a ring at an angle in degrees and attaches a child from
 * CircleManager while that angle lies strictly between 30 and 330. Rotation shifts the angle left
 * or right, wraps it back into 0–360, detaches the child near 0/360 and fetches one again once
 * back inside that range.
 */
using UnityEngine;

public class CircleSlot
{
    const int ANGLE_GAP = 30;
    public GameObject m_Obj;
    public GameObject m_Child;
    public float m_Angle;
    public int m_Idx;

    public float m_TotalAngle;

    private GameMode m_Mode = GameMode.NONE;

    public CircleSlot(int idx, float angle, GameObject prefab, Vector3 pos, GameMode mode)
    {
        m_Mode = mode;

        m_Idx = idx;
        m_Angle =angle;

        m_Obj = GameObject.Instantiate(prefab);
        m_Obj.name = "CircelSlot_" + idx;

        SetPos(pos);

        // A slot created at 0 or 360 starts without a child; any other angle requests one.
        if (m_Angle == 0 || m_Angle == 360)
            return;

        AddChild(m_Angle);
    }

    void AddChild(float angle)
    {
        // Keeps at most one child, so rotating within range never replaces it.
        if (m_Child != null)
            return;

        m_Child = CircleManager.Instance.GetObject(angle, m_Mode);
        if (m_Child != null)
        {
            m_Child.transform.parent = m_Obj.transform;
            m_Child.transform.localPosition = new Vector3(0, 20, 0);
            m_Child.transform.localScale = new Vector3(1,1,1);
        }
    }

    void RemoveChild()
    {
        if (m_Child != null)
        {
            // Reparents the child under CircleManager's m_Point and clears the reference so a
            // later AddChild can fetch one.
            m_Child.transform.parent = CircleManager.Instance.m_Point.transform;
            m_Child.transform.localPosition = new Vector3(0, 0, 0);
            m_Child.transform.localScale = new Vector3(1, 1, 1);

            m_Child = null;
        }
    }

    public void SetPos(Vector3 pos)
    {
        m_Obj.transform.position = pos;
    }

    public void SetScale(Vector3 scale)
    {
        // A slot without a child is scaled to zero, hiding it.
        if (m_Child)
        {
            m_Obj.transform.localScale = scale;
        }
        else
        {
            m_Obj.transform.localScale = Vector3.zero;
        }
    }

    public void Rotation(float angle, bool left)
    {
        if (left)
        {
            m_Angle -= angle;
            // Example: 40 rotated left by 20 gives 20, below the gap, so the child is dropped.
            if (m_Angle < ANGLE_GAP)
            {
                RemoveChild();
            }
            if (m_Angle < 0)
                m_Angle += 360;

            if (m_Angle < 360 - ANGLE_GAP && m_Angle > ANGLE_GAP)
            {
                AddChild(m_Angle);
            }
        }
        else
        {
            m_Angle += angle;
            // Example: 320 rotated right by 20 gives 340, so the child is dropped.
            if (m_Angle >= 360 - ANGLE_GAP)
            {
                RemoveChild();
            }

            if (m_Angle >= 360)
                m_Angle -= 360;

            if (m_Angle > ANGLE_GAP && m_Angle < 360 - ANGLE_GAP)
            {
                AddChild(m_Angle);
            }
        }
    }
}
