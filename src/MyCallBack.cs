using UnityEngine;

/// <summary>
/// Carries a callback on an object, so whoever handles the object (by SendMessage or directly)
/// can report back to the one that made it. The other forms also hand back a stored object or slot index.
/// </summary>
public class MyCallBack : MonoBehaviour
{
    private SelectActionFunc m_Func;
    private SelectActionFuncWidhGameobject m_FuncWithObj;
    private GameObject m_Obj;
    private SelectActionFuncWidhStuffIdx m_FuncWithIdx;
    private int m_Idx;

    public void SetCallBack(SelectActionFunc func)
    {
        m_Func = func;
    }

    public void SetCallBackWithGameobject(SelectActionFuncWidhGameobject func, GameObject obj)
    {
        m_FuncWithObj = func;
        m_Obj = obj;
    }

    public void SetCallBack(SelectActionFuncWidhStuffIdx func, int idx)
    {
        m_FuncWithIdx = func;
        m_Idx = idx;
    }

    public SelectActionFunc GetCallBack()
    {
        return m_Func;
    }

    public void ActionCallBack(string str)
    {
        // Whichever form was set is called.
        if (m_Func != null)
            m_Func(str);
        if (m_FuncWithObj != null)
            m_FuncWithObj(str, m_Obj);
        if (m_FuncWithIdx != null)
            m_FuncWithIdx(str, m_Idx);
    }
}
