using UnityEngine;

public class CallBack : MonoBehaviour
{
    private SelectActionFunc m_Func;

    public void SetCallBack(SelectActionFunc func)
    {
        m_Func = func;
    }

    public SelectActionFunc GetCallBack()
    {
        return m_Func;
    }

    public void ActionCallBack(string str)
    {
        // Call SetCallBack before this, since invoking an unset delegate throws.
        m_Func(str);
    }
}
