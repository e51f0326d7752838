/*
 * A tappable piece of litter in the world scene, set up by CanManager through InitCan, which sets
 * its kind and position, hooks the Spine completion event and starts a looping wait animation.
 * Each frame Update ignores input while UI or popups block it, then treats a short press and
 * release on this object as a tap. CanManager.IsMaxClean decides whether that tap plays the coin
 * animation or the plain touch animation. When either one-shot animation completes, EndCanMotion
 * hands the can back to CanManager.DeleteCan, which destroys it and saves.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class Can : MonoBehaviour
{
    /// <summary>
    /// Also the key of the position slot the can occupies in CanManager, so saving and deleting use
    /// it as the dictionary key.
    /// </summary>
    public int m_ID;
    public int m_Kind;
    SkeletonAnimation m_Ani;
    CAN_MOTION m_CurMotion;
    Vector3 m_ClickPos;

	// Use this for initialization
	void Start () {
	}
	
    // Update is called once per frame
    void Update()
    {
        if(UICamera.Raycast(Input.mousePosition))
        {
            return;
        }

        if(PopupUIManager.Instance.CanNotClickButton())
        {
            return;
        }

        if (!WorldManager.GetPtr().m_bEnableClick)
        {
            return;
        }

        if (PopupUIManager.Instance.IsShowPopup())
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            m_ClickPos = Camera.main.WorldToScreenPoint(Input.mousePosition);
        }

        if (Input.GetMouseButtonUp(0))
        {
            Vector3 touchPos = Camera.main.WorldToScreenPoint(Input.mousePosition);
            Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero-length 2D raycast returns the collider under the pointer; every can runs this
            // check, and only the one that was hit reacts.
            RaycastHit2D _hit = Physics2D.Raycast(wp, Vector2.zero);

            if (_hit.collider != null)
            {
                if (this.gameObject == _hit.collider.gameObject)
                {
                    // Press and release points go through the same transform, so the tap is
                    // dropped when the two points are more than 20 units apart.
                    float distance = Vector3.Distance(m_ClickPos, touchPos);
                    if (distance <= 20)
                    {
                        // Only a waiting can reacts, so a can already playing touch or coin cannot
                        // be tapped again and counted twice before it is removed.
                        if (m_CurMotion == CAN_MOTION.WAIT)
                        {
                            if(CanManager.GetPtr().IsMaxClean(this.gameObject.transform.position))
                            {
                                SetCanMotion(CAN_MOTION.GET);
                            }
                            else
                            {
                                SetCanMotion(CAN_MOTION.TOUCH);
                            }
                        }
                    }
                }
            }
        }
    }

    public void Release()
    {
        Destroy(this.gameObject);
    }

    public void InitCan(int id, Vector3 pos, int kind)
    {
        m_ID = id;
        // -1 asks for a random kind; integer Random.Range excludes the upper bound, so the result
        // is 0 to 5.
        if(kind == -1)
        {
            m_Kind = UnityEngine.Random.Range(0, 6);
        }
        else
        {
            m_Kind = kind;
        }

        this.gameObject.transform.position = pos;
        this.gameObject.name = "Can_" + id;

        m_Ani = this.gameObject.GetComponent<SkeletonAnimation>();
        // Complete also fires at the end of each loop of the wait animation; EndCanMotion ignores
        // WAIT, so only the one-shot motions remove the can.
        m_Ani.state.Complete += EndCanMotion;
        SetCanMotion(CAN_MOTION.WAIT);
    }

    void SetCanMotion(CAN_MOTION motion)
    {
        m_CurMotion = motion;
        // Resetting to the setup pose stops bone state from the previous animation carrying into
        // the new one.
        m_Ani.skeleton.SetToSetupPose();
        switch (m_CurMotion)
        {
            case CAN_MOTION.WAIT:
                // The clip name is built from the kind, e.g. kind 3 gives "waste_3_wait"; wait
                // loops, while touch and coin play once.
                m_Ani.state.SetAnimation(0, "waste_" + m_Kind + "_wait", true);
                break;
            case CAN_MOTION.TOUCH:
                Sound.Play(SND.CAN_SND, false);
                m_Ani.state.SetAnimation(0, "waste_" + m_Kind + "_touch", false);
                break;
            case CAN_MOTION.GET:
                m_Ani.state.SetAnimation(0, "waste_" + m_Kind + "_coin", false);
                break;
        }
    }

    void EndCanMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case CAN_MOTION.GET:
            case CAN_MOTION.TOUCH:
                CanManager.GetPtr().DeleteCan(this);
                break;
        }
    }
}
