/*
 * Shows the gas burner under a wok slot as a looping Spine animation, either OFF or ON. Init
 * always leaves it OFF. Wok turns it ON when cooking starts, and WokManager turns it OFF when the
 * slot's wok is replaced.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class WokGasStove : MonoBehaviour {

	private SkeletonAnimation m_Ani;
	private WOK_GASSTOVE_MOTION m_CurMotion;

    public void InitWokGasStove(Vector3 pos, Vector3 scale)
    {
        this.gameObject.transform.position = pos;
        this.gameObject.transform.localScale = scale;

		m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_CurMotion = WOK_GASSTOVE_MOTION.NONE;
        MyAssetBundle.ChangeShader(this.gameObject);
        SetWokGasStoveMotion(WOK_GASSTOVE_MOTION.OFF);
    }

    public void SetWokGasStoveMotion(WOK_GASSTOVE_MOTION motion)
    {
        // The pose is reset so the flame bones from ON do not remain visible after switching to
        // OFF.
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case WOK_GASSTOVE_MOTION.OFF:
                {
                    m_Ani.state.SetAnimation(0, "0_off", true);
                }
                break;

            case WOK_GASSTOVE_MOTION.ON:
                {
                    m_Ani.state.SetAnimation(0, "1_on", true);
                }
                break;
        }
    }
}
