/*
 * Spawns short-lived Spine firework effects in random bursts. InitFirework fills the list of
 * firework ids for a level and draws the first wait. Update then adds up frame time. When the wait
 * runs out, it draws a new wait and burst size and starts CreateFire, which re-invokes itself
 * after a short random gap until the burst count reaches zero. Finale switches the draws to a
 * fixed two-second wait with fifteen shots.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

public class FireworkManager : MonoBehaviour
{

    private static FireworkManager _instance = null;

    /// <summary>
    /// Finds the shared instance in the scene, or creates one on a new GameObject; OnDestroy clears
    /// it so the next access resolves again.
    /// </summary>
    public static FireworkManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(FireworkManager)) as FireworkManager;
                if (_instance == null)
                {
                    GameObject go = new GameObject("FireworkManager");
                    _instance = go.AddComponent(typeof(FireworkManager)) as FireworkManager;
                }
            }

            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    #region Init
    float m_IntervalTime;
    float m_Time;
    int m_Cnt;
    bool m_Finale;
    /// <summary>
    /// CreateFire picks from this list at random, so InitFirework must fill it before the first
    /// burst.
    /// </summary>
    List<int> m_PrefabList = new List<int>();

    void Update()
    {
        m_Time += Time.deltaTime;
        if (m_Time >= m_IntervalTime)
        {
            m_Time = 0;
            SetIntervalTime();
            CreateFire();
        }
    }

    public void Finale()
    {
        if (!m_Finale)
        {
            m_Finale = true;
            // A zero wait makes the next Update start a burst at once, and because m_Finale is now
            // set, SetIntervalTime gives that burst the finale values.
            m_IntervalTime = 0;
        }
    }

    public void InitFirework(int lv)
    {
        m_Finale = false;
        SetPrefabList(lv);
        SetIntervalTime();
    }

    void CreateFire()
    {
        if (m_Cnt <= 0)
        {
            return;
        }

        int slot = Random.Range(0, m_PrefabList.Count);
        int firework_id = m_PrefabList[slot];
        string prefabname = "Firework_" + firework_id;
        GameObject parent = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), prefabname);
        GameObject firewok = Instantiate(parent) as GameObject;
        MyAssetBundle.ChangeShader(firewok);

        SkeletonAnimation ani = firewok.GetComponentInChildren<SkeletonAnimation>();
        // The integer Random.Range excludes its upper bound, so this draws 1, 2 or 3, and each
        // skin is equally likely.
        switch (Random.Range(1, 4))
        {
            case 1:
                ani.skeleton.SetSkin("01");
                break;

            case 2:
                ani.skeleton.SetSkin("02");
                break;

            default:
                ani.skeleton.SetSkin("03");
                break;
        }

        Spine.Animation anim = ani.Skeleton.Data.FindAnimation("01_play");
        // The clone is destroyed after one run of its 01_play animation.
        Destroy(firewok, anim.duration);

        int x = Random.Range(-650, 360);

        int y = 0;
        // Id 3 gets a wider height band (244 to 509) than the others (320 to 399), and x spans
        // -650 to 359.
        if (firework_id == 3)
        {
            y = Random.Range(244, 510);
        }
        else
        {
            y = Random.Range(320, 400);
        }

        firewok.transform.localPosition = new Vector3(x, y, 395);


        m_Cnt--;

        // 10 to 49 divided by 100 gives a gap of 0.10 to 0.49 seconds before the next shot of the
        // same burst.
        float interval = Random.Range(10, 50) / 100f;
        Invoke("CreateFire", interval);
    }

    void SetIntervalTime()
    {
        if (m_Finale)
        {
            m_IntervalTime = 2f;
            m_Cnt = 15;
        }
        else
        {
            // These are integer draws, so the wait is 5 to 19 seconds and the burst is 1 to 4
            // shots.
            m_IntervalTime = Random.Range(5, 20);
            m_Cnt = Random.Range(1, 5);
        }
    }

    void SetPrefabList(int lv)
    {
        switch (lv)
        {
            case 1:
                m_PrefabList.Add(3);
                break;

            case 2:
                m_PrefabList.Add(2);
                m_PrefabList.Add(3);
                break;

            case 3:
                m_PrefabList.Add(1);
                m_PrefabList.Add(3);
                break;

            default:
                m_PrefabList.Add(1);
                m_PrefabList.Add(2);
                m_PrefabList.Add(3);
                break;
        }
    }
    #endregion

}
