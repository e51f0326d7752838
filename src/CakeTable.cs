/*
 * Represents one table that tracks whether it is empty and reports trigger contacts to
 * GameManager. Enter and stay contacts from objects whose name contains "S_16002" go to
 * GameManager.TriggerEnter, and any exit goes to TriggerExit. While this table is GameManager's
 * selected object, enter and exit are skipped. InitTables must run first, because it caches the
 * collider that SetEmpty toggles.
 */
using UnityEngine;

public class CakeTable : MonoBehaviour
{
    private bool Empty;
    public int m_TableID;
    private BoxCollider2D m_Collider;
    
    public void InitTables(TableItems item, int table_id, Vector3 pos, Vector3 scale)
    {
        Empty = true;
        m_TableID = table_id;
        // The name is the item's text, then "_", then the id, so id 3 gives a name ending in "_3".
        name = item + "_" + m_TableID;

        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;

        // SetEmpty dereferences this cached collider, so SetEmpty before InitTables would throw.
        m_Collider = gameObject.GetComponent<BoxCollider2D>();

    }

    public Vector3 GetObjPos()
    {
        return gameObject.transform.position;
    }

    public Vector3 GetObjScale()
    {
        return gameObject.transform.localScale;
    }

    public bool GetEmpty()
    {
        return Empty;
    }

    public void SetEmpty(bool flag)
    {
        Empty = flag;
        // A disabled collider stops trigger callbacks, so an occupied table no longer reacts to
        // contacts.
        m_Collider.enabled = flag;
    }

    public bool Collision(Stuff stuff, int table_id)
    {

        // The result depends only on the stuff's ID; the table_id argument does not affect it.
        if(stuff.m_StuffInfo.ID == StuffItems.S_16002)
        {
            return true;
        }

        return false;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(GameManager.Instance.m_SelectObj == gameObject)
        {
            return;
        }
        if(col.gameObject.name.Contains("S_16002"))
        {
            GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if(GameManager.Instance.m_CollisionObj == gameObject)
        {
            return;
        }
        // Stay repeats the enter logic each frame, unless this table is already GameManager's
        // m_CollisionObj.
        OnTriggerEnter2D(col);
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if(GameManager.Instance.m_SelectObj == gameObject)
        {
            return;
        }
        GameManager.Instance.TriggerExit(gameObject);
    }

    private void Selected()
    {
    }

    private void UnSelected()
    {
    }
}
