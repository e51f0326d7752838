/*
 * Sets up one stage node on the circular stage map from a zero-based index, the current stage
 * number and lookup data held by CircleManager. InitCircleObj picks the node icon by comparing the
 * node's stage with the current stage, labels it, and adds children. These are a picture from a
 * URL and a customer character, plus a star badge when the stage has stars, or otherwise an item
 * or event marker for what the stage opens. Rotation only adjusts the stored angle.
 */
using UnityEngine;
using Spine.Unity;

public class CircleObj : MonoBehaviour
{
    public int m_StageID;
    public float	m_Angle;
    // Use this for initialization
    void Start () {
	}
    
    // Update is called once per frame
    void Update () {
    
    }

    public void InitCircleObj(int id, float angle, int cur_stage)
    {
        // The index is zero-based and stage numbers start at 1, so index 0 becomes "Stage_1".
        m_StageID = id + 1;
        m_Angle = angle;
        this.transform.gameObject.name = "Stage_" + m_StageID;

        UISprite sp = this.transform.gameObject.GetComponentInChildren<UISprite>();
        // E.g. with current stage 5, stage 5 gets icon_2, stages 1 to 4 get icon_1, and stage 6
        // onward gets icon_0.
        if(cur_stage == m_StageID)
        {
            sp.spriteName = "icon_2";
        }
        else if(cur_stage > m_StageID)
        {
            sp.spriteName = "icon_1";
        }
        else
        {
            sp.spriteName = "icon_0";
        }

        UILabel label = this.transform.gameObject.GetComponentInChildren<UILabel>();
        label.text = m_StageID.ToString();

        // The star count drives the layouts below: with stars, the character is shifted aside and
        // a badge is added; with none, an unlock marker may be shown instead.
        int star = ModelManager.GetInstance().GetStageModel().GetStage(m_StageID).STAR;

        if (CircleManager.GetPtr().m_PictureDic.ContainsKey(m_StageID))
        {
            GameObject obj = Instantiate(Resources.Load("Prefabs/CircleStage/StagePicture")) as GameObject;
            obj.transform.parent = this.transform.gameObject.transform;
            // The picture sits 130 units below the node centre.
            obj.transform.localPosition = new Vector3(0, -130, 0);
            obj.transform.localScale = new Vector3 (1, 1, 1);
            UITexture tex = obj.GetComponentInChildren<UITexture>();
            Photo ph = obj.AddComponent(typeof(Photo)) as Photo;
            ph.SetInfoFromUrl(CircleManager.GetPtr().m_PictureDic[m_StageID], tex, LayerMask.NameToLayer("Default"));
        }

        if (CircleManager.GetPtr().m_StageOpenDic.ContainsKey(m_StageID))
        {
            StageOpen data = CircleManager.GetPtr().m_StageOpenDic[m_StageID];
            if(data.Type == STAGE_OPEN_TYPE.CUSTOMER)
            {
                GameObject obj = Instantiate(Resources.Load("Prefabs/Char/"+data.ID)) as GameObject;
                SkeletonAnimation[] skeletonAnimation = obj.GetComponentsInChildren<SkeletonAnimation>();
                foreach (SkeletonAnimation target in skeletonAnimation)
                {
                    target.state.SetAnimation(0, "wait_0", true);
                    // Sorting order 1 on each Spine renderer draws the character above renderers
                    // left at order 0.
                    target.GetComponent<MeshRenderer>().sortingOrder = 1;
                }

                obj.transform.parent = this.transform.gameObject.transform;
                // With stars the character moves to (135, -70); without, it sits at the node
                // centre.
                if (star > 0)
                {
                    obj.transform.localPosition = new Vector3(135, -70, 0);
                }
                else
                {
                    obj.transform.localPosition = new Vector3(0, 0, 0);
                }
                obj.transform.localScale = new Vector3(0.7f, 0.7f, 1);
            }
        }

        if (star > 0)
        {
            GameObject obj = Instantiate<GameObject>(CircleManager.GetPtr().m_StarPrefab);
            UISprite starSp = obj.GetComponentInChildren<UISprite>();
            // The sprite name carries the star count, e.g. 2 stars gives "star_2".
            starSp.spriteName = "star_" + star;
            obj.transform.parent = this.transform.gameObject.transform;
            obj.transform.localPosition = new Vector3(0, 100, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);
            obj.GetComponent<UIPanel>().depth = 3;
        }
        else
        {
            // Unlock markers are shown only for stages without stars.
            if (CircleManager.GetPtr().m_StageOpenDic.ContainsKey(m_StageID))
            {
                StageOpen data = CircleManager.GetPtr().m_StageOpenDic[m_StageID];
                switch(data.Type)
                {
                    case STAGE_OPEN_TYPE.STUFF:
                        {
                            GameObject obj = Instantiate<GameObject>(CircleManager.GetPtr().m_OpenGoodsPrefab);
                            UITexture tex = obj.GetComponentInChildren<UITexture>();
                            // The texture name comes from the ID with "S_" replaced by "open_",
                            // e.g. "S_12" becomes "open_12", loaded from the bundle for the
                            // current area string.
                            Texture texture = MyAssetBundle.LoadTexture(GameExtern.GetPtr().GetAreaString(), data.ID.Replace("S_", "open_"));
                            GameExtern.ChangeUITextures(tex, texture, 1, 1);
                            obj.transform.parent = this.transform.gameObject.transform;
                            obj.transform.localPosition = new Vector3(0, 150,0);

                            TweenPosition tween = obj.AddComponent<TweenPosition>();
                            tween.from = new Vector3(0, 150, 0);
                            tween.to = new Vector3(0, 170, 0);
                            tween.duration = 1;
                            tween.method = UITweener.Method.Linear;
                            // PingPong moves the marker between y 150 and y 170 and back, each leg
                            // taking one second.
                            tween.style = UITweener.Style.PingPong;
                        }
                        break;
                    case STAGE_OPEN_TYPE.EVENT:
                        {
                            GameObject obj = Instantiate<GameObject>(CircleManager.GetPtr().m_OpenEventPrefab);
                            SkeletonAnimation anim = obj.GetComponent<SkeletonAnimation>();
                            anim.state.SetAnimation(0, "animation", true);
                            obj.transform.parent = this.transform.gameObject.transform;
                            obj.transform.localPosition = new Vector3(0, 80, 0);
                            obj.GetComponent<MeshRenderer>().sortingOrder = 1;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Only m_Angle changes and the transform is not moved here; e.g. an angle of 30 with left true
    /// turns 90 into 60.
    /// </summary>
    public void Rotation(float angle, bool left)
    {
        if (left)
        {
            m_Angle -= angle;
        }
        else
        {
            m_Angle += angle;
        }
    }
}
