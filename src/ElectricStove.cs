/*
 * Places the electric stove at a fixed world position and starts one looping Spine animation on
 * track 0. The animation name depends on the game mode and, in normal mode, on which stage items
 * are enabled.
 */
using UnityEngine;

public class ElectricStove : MonoBehaviour
{
    private Spine.Unity.SkeletonAnimation m_Ani;

    public void InitElectricStove()
    {
        gameObject.transform.position =
            new Vector3(360f, -520f, -170f);

        m_Ani = gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.SetAnimation(0, GetAnimationName(), true);

        MyAssetBundle.ChangeShader(gameObject);
    }

    string GetAnimationName()
    {
        string str = string.Empty;

        int stage = 0;

        // In NORMAL mode S_2004 is checked before S_2003, so a stage enabling both plays "3on".
        // MASTER and RANKING always play "3on", and any other mode leaves the name empty.
        switch (GameExtern.Instance.m_GameMode)
        {
            case GameMode.NORMAL:

                stage = GameExtern.Instance.NormalStage;

                //훈제연어 파스타를 만들수있나?
                if (JsonParse.Instance.IsEnableItem(
                    AreaItems.A_0002,
                    stage,
                    StuffItems.S_2004))
                {
                    str = "3on";
                }
                //베이컨 파스타를 만들수있나?
                else if (JsonParse.Instance.IsEnableItem(
                    AreaItems.A_0002,
                    stage,
                    StuffItems.S_2003))
                {
                    str = "2on";
                }
                else
                {
                    str = "1on";
                }

                break;

            case GameMode.MASTER:
            case GameMode.RANKING:
                str = "3on";
                break;
        }

        return str;
    }
}
