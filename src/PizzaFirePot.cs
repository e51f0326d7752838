/*
 * Sets up a fire pot machine with three levels. It places the pot, skins its Top animation by
 * operation level, starts the looping play motion and adds a PizzaFirePotSlot to each Corver
 * child. Collision routes a dropped object to whichever slot GameManager reports as the current
 * collision target. Motion changes go through SetPizzaFirePotMotion. The fire motion plays once,
 * and Top's completion event switches it back to looping play.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using System.Collections.Generic;

public class PizzaFirePot : MonoBehaviour
{
    const int MAX_SLOT = 3;

    private MachineInfo m_MachineInfo;
    private SkeletonAnimation[] m_AniList;

    private List<PizzaFirePotSlot> m_SlotList = new List<PizzaFirePotSlot>();

    private PIZZAFIREPOT_MOTION m_CurMotion;

    #region Init
    public void InitPizzaFirePot(MachineInfo info)
    {
        m_MachineInfo = info;
        int lv = info.OperationLv;

        gameObject.name = info.ID.ToString();
        gameObject.transform.position = new Vector3(725, -440, -110);
        m_AniList = gameObject.GetComponentsInChildren<SkeletonAnimation>();

        for (int i = 0; i < m_AniList.Length; i++)
        {
            // Only the Top animation is skinned and subscribed, so the completion handler reacts
            // to Top's track alone; the loop stops at the first match.
            if (m_AniList[i].name.Equals("Top"))
            {
                m_AniList[i].skeleton.SetSkin(lv.ToString());
                m_AniList[i].state.Complete += new Spine.AnimationState.CompleteDelegate(CompletePizzaFirePotMotion);
                break;
            }
        }

        SetPizzaFirePotMotion(PIZZAFIREPOT_MOTION.PLAY);

        MyAssetBundle.ChangeShader(this.gameObject);

        CreateSlot(info);
    }

    void CreateSlot(MachineInfo machine)
    {
        for (int i = 0; i < MAX_SLOT; i++)
        {
            List<Vector3> pos = new List<Vector3>();

            // The children are named Corver_0 to Corver_2, and each level gets two drop positions,
            // one per place; lower levels sit further down and slightly nearer in z.
            string str = "Corver_" + i;
            PizzaFirePotSlot slot = transform.Find(str).gameObject.AddComponent<PizzaFirePotSlot>();

            switch (i)
            {
                case 0:
                    pos.Add(new Vector3(686, -148, -131));
                    pos.Add(new Vector3(875, -148, -131));
                    break;

                case 1:
                    pos.Add(new Vector3(666, -258, -121));
                    pos.Add(new Vector3(858, -258, -121));
                    break;

                case 2:
                    pos.Add(new Vector3(646, -365, -111));
                    pos.Add(new Vector3(834, -365, -111));
                    break;
            }

            // Levels below SlotLv are opened; for example, SlotLv 2 opens levels 0 and 1 and
            // leaves level 2 locked.
            if (i < machine.SlotLv)
            {
                slot.InitFirePotSlot(i, machine.OperationTime, pos, false);
            }
            else
            {
                // 잠금 상태
                slot.InitFirePotSlot(i, machine.OperationTime, pos, true);
            }

            m_SlotList.Add(slot);
        }
    }

    #endregion

    public void Collision(GameObject obj)
    {
        for (int i = 0; i < m_SlotList.Count; i++)
        {
            // Only the first slot matching the collision target is tried, and a successful
            // placement clears the current selection.
            if (m_SlotList[i].gameObject == GameManager.Instance.m_CollisionObj)
            {
                if (m_SlotList[i].Collision(obj))
                {
                    GameManager.Instance.m_SelectObj = null;
                }

                break;
            }
        }
    }

    public void SetPizzaFirePotMotion(PIZZAFIREPOT_MOTION motion)
    {
        m_CurMotion = motion;
        for (int i = 0; i < m_AniList.Length; i++)
        {
            // Animations whose names contain Smoke are left running through every motion change.
            if (m_AniList[i].name.Contains("Smoke"))
            {
                continue;
            }

            m_AniList[i].state.ClearTrack(0);

            switch (m_CurMotion)
            {
                case PIZZAFIREPOT_MOTION.PLAY:
                    m_AniList[i].state.SetAnimation(0, "01_play", true);
                    break;

                case PIZZAFIREPOT_MOTION.FIRE:
                    m_AniList[i].state.SetAnimation(0, "02_fire", false);
                    break;
            }
        }
    }

    void CompletePizzaFirePotMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            // Complete also fires at the end of each loop of 01_play, which is ignored here; only
            // the one-shot fire motion leads back to play.
            case PIZZAFIREPOT_MOTION.FIRE:
                SetPizzaFirePotMotion(PIZZAFIREPOT_MOTION.PLAY);
                break;

            default:
                break;
        }
    }
}
