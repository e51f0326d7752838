/*
 * Builds a layered Spine character from the costume IDs that ModelManager reports as worn, as ten
 * part objects under one root. CreateSkin must run first: it fills the part fields that every
 * other method uses, and it leaves the root hidden at zero scale. ShowNorma and ShowWorldNorma
 * place, layer and mirror the root, and ChangeSkin swaps parts in place. SetNormaMotion plays one
 * animation name on all parts, and the body's Complete event chains one-shot motions into
 * follow-up ones.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class NormaSkinManager : MonoBehaviour
{
    Vector3 m_Pos = Vector3.zero;                    //노르마 포지션

    GameObject m_UIRoot = null;
    public GameObject m_NormaObj = null;

    /// <summary>
    /// Despite its name, this holds the renderer sorting order given to every part's MeshRenderer,
    /// not a GameObject layer.
    /// </summary>
    int m_Layer = 0;

    /// <summary>
    /// Parent passed to CreateSkin; HideNorma moves the root back under it.
    /// </summary>
    Transform m_Parent;

    /// <summary>
    /// Cached wear IDs returned by GetCurWearID. CreateSkin leaves them empty, ShowNorma reloads
    /// them from the costume data, and the Change methods overwrite them.
    /// </summary>
    string curDressID = string.Empty;
    string curHairID = string.Empty;
    string curEyeID = string.Empty;
    string curDollID = string.Empty;

    /// <summary>
    /// Decides the sign of the z offsets that SettingObj gives new parts. CreateSkin starts it at
    /// LEFT, and the Show methods store the last requested direction, which later rebuilt dress
    /// parts use.
    /// </summary>
    DIR m_Dir = DIR.LEFT;

    // 의상
    GameObject m_Body;
    GameObject m_Arm;
    GameObject m_HatBack;
    GameObject m_HatFront;

    SkeletonAnimation m_BodyAni;
    SkeletonAnimation m_ArmAni;
    SkeletonAnimation m_HatBackAni;
    SkeletonAnimation m_HatFrontAni;
    /// <summary>
    /// Hair ID that also names the skin of both hat layers, so the hats follow the hair rather than
    /// the dress.
    /// </summary>
    string m_Hair = string.Empty;

    // 헤어
    GameObject m_HairBack;
    GameObject m_Face;
    GameObject m_HairFront;

    SkeletonAnimation m_HairBackAni;
    SkeletonAnimation m_FaceAni;
    SkeletonAnimation m_HairFrontAni;

    // 눈
    GameObject m_Eye;
    SkeletonAnimation m_EyeAni;

    // 인형
    GameObject m_Doll;
    SkeletonAnimation m_DollAni;

    GameObject m_Effect;
    SkeletonAnimation m_EffectAni;

    /// <summary>
    /// Read by EndNormaMotion to choose what plays after the body's animation completes.
    /// </summary>
    NORMA_MOTION m_CurMotion;   /*현재 모션*/

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Returns null if CreateSkin has not built the root. Any direction other than LEFT rotates the
    /// root 180 degrees about Y, and ChangeZorder flips the sign of each part's z to match. For
    /// example, the arm sits at local z -8 for LEFT and +8 for RIGHT, and the rotation turns +8
    /// back into -8, so the stacking looks the same either way.
    /// </summary>
    public GameObject ShowNorma(Vector3 pos, DIR dir, int layer, Transform parent)
    {
        if(m_NormaObj == null)
        {
            return null;
        }
        m_UIRoot = GameObject.Find("UI Root");

        // The root and every part take the UI Root layer here, as ShowWorldNorma may have moved
        // them to the Default layer.
        m_NormaObj.layer = m_UIRoot.layer;
        ChangeLayer(m_NormaObj.layer);
        m_NormaObj.transform.parent = parent;
        m_NormaObj.transform.localScale = new Vector3(1f, 1f, 1f);

        m_Layer = layer;
        m_Pos = pos;
        m_Dir = dir;

        m_NormaObj.transform.localPosition = pos;
        if (dir == DIR.LEFT)
        {
            m_NormaObj.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }
        else
        {
            m_NormaObj.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        }
        ChangeZorder(dir);
        ChangeOrderLayer();

        // Reloads the cached IDs from what the costume data marks as worn, replacing any set by
        // ChangeSkin since; the displayed parts are not rebuilt to match.
        curDressID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DRESS).ID;
        curHairID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.HAIR).ID;
        curEyeID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.EYE).ID;
        curDollID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DOLL).ID;

        return m_NormaObj;
    }

    /// <summary>
    /// World-space counterpart of ShowNorma: it moves the root and parts to the Default layer and
    /// applies the given scale instead of 1. It does not check for a missing root and leaves the
    /// cached wear IDs as they are.
    /// </summary>
    public void ShowWorldNorma(Vector3 pos, Vector3 scale, DIR dir, int layer, Transform parent)
    {
        m_NormaObj.layer = LayerMask.NameToLayer("Default");
        ChangeLayer(m_NormaObj.layer);
        m_NormaObj.transform.localScale = scale;

        m_Layer = layer;
        m_Pos = pos;
        m_Dir = dir;

        m_NormaObj.transform.localPosition = pos;
        if (dir == DIR.LEFT)
        {
            m_NormaObj.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }
        else
        {
            m_NormaObj.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        }
        ChangeZorder(dir);
        ChangeOrderLayer();
    }

    /// <summary>
    /// Sets the layer on the ten parts only; callers set the root's layer themselves. Every part
    /// field must already be filled by CreateSkin.
    /// </summary>
    void ChangeLayer(int layer)
    {
        m_Body.layer = layer;
        m_HatBack.layer = layer;
        m_HatFront.layer = layer;
        m_HairBack.layer = layer;
        m_Face.layer = layer;
        m_HairFront.layer = layer;
        m_Eye.layer = layer;
        m_Doll.layer = layer;
        m_Arm.layer = layer;
        m_Effect.layer = layer;
    }

    /// <summary>
    /// Gives all ten parts the same sorting order, so their order relative to each other comes only
    /// from their z offsets.
    /// </summary>
    void ChangeOrderLayer()
    {
        m_Body.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
        m_HatBack.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
        m_HatFront.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
        m_HairBack.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
        m_Face.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
        m_HairFront.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
        m_Eye.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
        m_Doll.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
        m_Arm.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
        m_Effect.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
    }

    /// <summary>
    /// Hides by scaling to zero rather than deactivating, so components and animation state stay as
    /// they are; the Show methods set the scale again.
    /// </summary>
    public void HideNorma()
    {
        m_NormaObj.transform.parent = m_Parent;
        m_NormaObj.transform.localScale = new Vector3(0f, 0f, 0f);
    }

    /// <summary>
    /// Destroying the root also removes every part parented under it; the second call removes the
    /// object this manager sits on.
    /// </summary>
    public void DeleteNorma()
    {
        Destroy(m_NormaObj);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The root must exist before the Create calls, because SettingObj returns without placing a
    /// part while it is null. CreateDress must also come before ChangeHatSkin, which needs the hat
    /// animations. Parts are always built facing LEFT; ShowNorma applies the requested direction
    /// later.
    /// </summary>
    public GameObject CreateSkin(Vector3 pos, DIR dir, int layer, Transform parent)
    {
        string dressID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DRESS).ID;        
        string hairID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.HAIR).ID;        
        string eyeID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.EYE).ID;        
        string dollID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DOLL).ID;

        m_UIRoot = GameObject.Find("UI Root");

        m_NormaObj = new GameObject("NormaSkin");
        m_Layer = layer;
        m_Parent = parent;
        m_Pos = pos;
        m_Dir = DIR.LEFT;
        m_Hair = hairID;
        CreateDress(dressID);
        CreateHair(hairID);
        CreateEye(eyeID);
        CreateDoll(dollID);
        ChangeHatSkin(m_Hair);

        m_NormaObj.transform.parent = parent;
        m_NormaObj.transform.localPosition = Vector3.zero;
        HideNorma();

        return m_NormaObj;
    }

    /// <summary>
    /// Parents a part under the root at unit scale and offsets it along z by zorder, negated for
    /// LEFT: zorder 5 gives z -5 facing left and +5 facing right. It then sets the UI Root layer
    /// and the current sorting order, and swaps the shader unless change_shader is false, as for
    /// the effect. With no root it does nothing.
    /// </summary>
    void SettingObj(GameObject obj, int zorder, bool change_shader = true)
    {
        if(m_NormaObj == null)
        {
            return;
        }
        obj.transform.parent = m_NormaObj.transform;
        Vector3 t_pos = Vector3.zero;
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        if (m_Dir == DIR.RIGHT)
        {
            t_pos.z += zorder;
        }
        else
        {
            t_pos.z -= zorder;
        }
        obj.transform.localPosition = t_pos;
        if (m_UIRoot == null)
        {
            m_UIRoot = GameObject.Find("UI Root");
        }
        obj.layer = m_UIRoot.layer;
        obj.GetComponent<MeshRenderer>().sortingOrder = m_Layer;
        if (change_shader)
        {
            MyAssetBundle.ChangeShader(obj);
        }
    }

    /// <summary>
    /// Rewrites only each part's z, keeping x and y, from a fixed table that matches the creation
    /// zorders: hair back 0, body 1, face 2, eye 3, hat back 4, hair front 5, hat front 6, doll 7,
    /// arm 8, effect 9. The values are negated for LEFT.
    /// </summary>
    public void ChangeZorder(DIR dir)
    {
        Vector3 pos = m_Body.transform.localPosition;
        if (dir == DIR.LEFT)
        {
            pos.z = -1f;
        }
        else
        {
            pos.z = 1f;
        }
        m_Body.transform.localPosition = pos;

        pos = m_Arm.transform.localPosition;
        if (dir == DIR.LEFT)
        {
            pos.z = -8f;
        }
        else
        {
            pos.z = 8f;
        }
        m_Arm.transform.localPosition = pos;

        pos = m_HatBack.transform.localPosition;
        if (dir == DIR.LEFT)
        {
            pos.z = -4f;
        }
        else
        {
            pos.z = 4f;
        }
        m_HatBack.transform.localPosition = pos;

        pos = m_HatFront.transform.localPosition;
        if (dir == DIR.LEFT)
        {
            pos.z = -6f;
        }
        else
        {
            pos.z = 6f;
        }
        m_HatFront.transform.localPosition = pos;

        pos = m_HairBack.transform.localPosition;
        if (dir == DIR.LEFT)
        {
            pos.z = 0f;
        }
        else
        {
            pos.z = 0f;
        }
        m_HairBack.transform.localPosition = pos;

        pos = m_Face.transform.localPosition;
        if (dir == DIR.LEFT)
        {
            pos.z = -2f;
        }
        else
        {
            pos.z = 2f;
        }
        m_Face.transform.localPosition = pos;

        pos = m_HairFront.transform.localPosition;
        if (dir == DIR.LEFT)
        {
            pos.z = -5f;
        }
        else
        {
            pos.z = 5f;
        }
        m_HairFront.transform.localPosition = pos;

        pos = m_Eye.transform.localPosition;
        if (dir == DIR.LEFT)
        {
            pos.z = -3f;
        }
        else
        {
            pos.z = 3f;
        }
        m_Eye.transform.localPosition = pos;

        pos = m_Doll.transform.localPosition;
        if (dir == DIR.LEFT)
        {
            pos.z = -7f;
        }
        else
        {
            pos.z = 7f;
        }
        m_Doll.transform.localPosition = pos;

        pos = m_Effect.transform.localPosition;
        if (dir == DIR.LEFT)
        {
            pos.z = -9f;
        }
        else
        {
            pos.z = 9f;
        }
        m_Effect.transform.localPosition = pos;
    }

    /// <summary>
    /// Loads the body, arm and both hat layers from the normaskin bundle by the dress ID plus a
    /// fixed suffix. The effect comes from Resources and is rebuilt with every dress.
    /// </summary>
    void CreateDress(string id)
    {
        var t = MyAssetBundle.LoadPrefab("normaskin", id + "_body");
        m_Body = GameObject.Instantiate(t);
        SettingObj(m_Body, 1);
        m_BodyAni = m_Body.GetComponent<SkeletonAnimation>();
        // Only the body reports completion, so the body's animation alone decides when
        // EndNormaMotion picks the next motion.
        m_BodyAni.state.Complete += EndNormaMotion;

        t = MyAssetBundle.LoadPrefab("normaskin", id + "_arm");
        m_Arm = GameObject.Instantiate(t);
        SettingObj(m_Arm, 8);
        m_ArmAni = m_Arm.GetComponent<SkeletonAnimation>();

        t = MyAssetBundle.LoadPrefab("normaskin", id + "_hat_back");
        m_HatBack = GameObject.Instantiate(t);
        SettingObj(m_HatBack, 4);
        MyAssetBundle.ChangeShader(m_HatBack);
        m_HatBackAni = m_HatBack.GetComponent<SkeletonAnimation>();

        t = MyAssetBundle.LoadPrefab("normaskin", id + "_hat_front");
        m_HatFront = GameObject.Instantiate(t);
        SettingObj(m_HatFront, 6);
        m_HatFrontAni = m_HatFront.GetComponent<SkeletonAnimation>();

        t = Resources.Load("Prefabs/Effect/normarskin_effect") as GameObject;
        m_Effect = GameObject.Instantiate(t);
        SettingObj(m_Effect, 9, false);
        m_EffectAni = m_Effect.GetComponent<SkeletonAnimation>();
    }

    void ChangeHatSkin(string id)
    {
        m_HatBackAni.skeleton.SetSkin(id);
        m_HatFrontAni.skeleton.SetSkin(id);
    }

    /// <summary>
    /// Does nothing for the ID already cached. Otherwise it destroys the five dress-built objects,
    /// effect included, and rebuilds them with the stored direction and sorting order; ChangeSkin
    /// then reapplies the hat skin.
    /// </summary>
    void ChangeDress(string id)
    {
        if (curDressID.Equals(id))
        {
            return;
        }

        curDressID = id;
        Destroy(m_Effect);
        Destroy(m_Body);
        Destroy(m_Arm);
        Destroy(m_HatBack);
        Destroy(m_HatFront);
        CreateDress(id);
    }

    /// <summary>
    /// The three hair prefabs have fixed names shared by every hair; the ID only selects the Spine
    /// skin on each.
    /// </summary>
    void CreateHair(string id)
    {
        var t = MyAssetBundle.LoadPrefab("normaskin", "a_hair_back");
        m_HairBack = GameObject.Instantiate(t);
        m_HairBack.transform.parent = m_NormaObj.transform;
        SettingObj(m_HairBack, 0);
        m_HairBackAni = m_HairBack.GetComponent<SkeletonAnimation>();
        m_HairBackAni.skeleton.SetSkin(id);

        t = MyAssetBundle.LoadPrefab("normaskin", "c_hair_face");
        m_Face = GameObject.Instantiate(t);
        SettingObj(m_Face, 2);
        m_FaceAni = m_Face.GetComponent<SkeletonAnimation>();
        m_FaceAni.skeleton.SetSkin(id);

        t = MyAssetBundle.LoadPrefab("normaskin", "f_hair_front");
        m_HairFront = GameObject.Instantiate(t);
        SettingObj(m_HairFront, 5);
        m_HairFrontAni = m_HairFront.GetComponent<SkeletonAnimation>();
        m_HairFrontAni.skeleton.SetSkin(id);
    }

    /// <summary>
    /// Unlike ChangeDress, this has no same-ID check and loads nothing. It switches skins in place
    /// and updates m_Hair, so that ChangeSkin's final ChangeHatSkin call gives the hats the new
    /// hair skin.
    /// </summary>
    void ChangeHair(string id)
    {
        curHairID = id;
        m_Hair = id;
        m_HairBackAni.skeleton.SetSkin(id);
        m_FaceAni.skeleton.SetSkin(id);
        m_HairFrontAni.skeleton.SetSkin(id);
    }

    void CreateEye(string id)
    {
        var t = MyAssetBundle.LoadPrefab("normaskin", "d_pupil_eye");
        m_Eye = GameObject.Instantiate(t);
        SettingObj(m_Eye, 3);
        m_EyeAni = m_Eye.GetComponent<SkeletonAnimation>();
        m_EyeAni.skeleton.SetSkin(id);
    }

    void ChangeEye(string id)
    {
        curEyeID = id;
        m_EyeAni.skeleton.SetSkin(id);
    }

    void CreateDoll(string id)
    {
        var t = MyAssetBundle.LoadPrefab("normaskin", "i_doll_pet");
        m_Doll = GameObject.Instantiate(t);
        SettingObj(m_Doll, 7);
        m_DollAni = m_Doll.GetComponent<SkeletonAnimation>();
        m_DollAni.skeleton.SetSkin(id);
    }

    void ChangeDoll(string id)
    {
        curDollID = id;
        m_DollAni.skeleton.SetSkin(id);
    }

    /// <summary>
    /// Resets every skeleton to its setup pose and clears track 0 before playing, so bones keyed
    /// only by the previous motion do not keep their last pose. m_CurMotion is stored first so that
    /// EndNormaMotion reacts to the new motion. STAR_1 and STAR_2 share the 2star animation, and a
    /// value with no case leaves every part cleared.
    /// </summary>
    public void SetNormaMotion(NORMA_MOTION motion, bool loop)
    {
        m_BodyAni.skeleton.SetToSetupPose();
        m_HatBackAni.skeleton.SetToSetupPose();
        m_HatFrontAni.skeleton.SetToSetupPose();
        m_HairBackAni.skeleton.SetToSetupPose();
        m_FaceAni.skeleton.SetToSetupPose();
        m_HairFrontAni.skeleton.SetToSetupPose();
        m_EyeAni.skeleton.SetToSetupPose();
        m_DollAni.skeleton.SetToSetupPose();
        m_ArmAni.skeleton.SetToSetupPose();
        m_EffectAni.skeleton.SetToSetupPose();

        m_BodyAni.state.ClearTrack(0);
        m_HatBackAni.state.ClearTrack(0);
        m_HatFrontAni.state.ClearTrack(0);
        m_HairBackAni.state.ClearTrack(0);
        m_FaceAni.state.ClearTrack(0);
        m_HairFrontAni.state.ClearTrack(0);
        m_EyeAni.state.ClearTrack(0);
        m_DollAni.state.ClearTrack(0);
        m_ArmAni.state.ClearTrack(0);
        m_EffectAni.state.ClearTrack(0);

        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case NORMA_MOTION.STAR_1:
            case NORMA_MOTION.STAR_2:
                PlayMotion("2star", loop);
                break;
            case NORMA_MOTION.STAR_3:
                PlayMotion("3star", loop);
                break;
            case NORMA_MOTION.ANGRY:
                PlayMotion("angry", loop);
                break;
            case NORMA_MOTION.ANGRY_IDLE:
                PlayMotion("angry_idle", loop);
                break;
            case NORMA_MOTION.FAIL:
                PlayMotion("fail", loop);
                break;
            case NORMA_MOTION.FIGHTING:
                PlayMotion("fighting", loop);
                break;
            case NORMA_MOTION.FIGHTING_IDLE:
                PlayMotion("fighting_idle", loop);
                break;
            case NORMA_MOTION.HELLO:
                PlayMotion("hello", loop);
                break;
            case NORMA_MOTION.REFER_0:
                PlayMotion("refer", loop);
                break;
            case NORMA_MOTION.REFER_1:
                PlayMotion("refer2", loop);
                break;
            case NORMA_MOTION.REFER_2:
                PlayMotion("refer3", loop);
                break;
            case NORMA_MOTION.REFER_3:
                PlayMotion("refer4", loop);
                break;
            case NORMA_MOTION.SURSPISE:
                PlayMotion("surprised", loop);
                break;
            case NORMA_MOTION.SURSPISE_IDLE:
                PlayMotion("surprised_idle", loop);
                break;
            case NORMA_MOTION.IDLE:
                PlayMotion("idle", loop);
                break;
            case NORMA_MOTION.WEAR:
                PlayMotion("fitting", loop);
                break;
            case NORMA_MOTION.CRY:
                PlayMotion("cry", loop);
                break;
            case NORMA_MOTION.EMBARRASSED:
                PlayMotion("embarrassed", loop);
                break;
            case NORMA_MOTION.POKERFACE:
                PlayMotion("pokerface", loop);
                break;
            case NORMA_MOTION.SHY:
                PlayMotion("shy", loop);
                break;
            case NORMA_MOTION.TRICK:
                PlayMotion("trick", loop);
                break;
        }
    }

    /// <summary>
    /// Starts the same animation name on track 0 of all ten skeletons so the parts move together;
    /// each part's skeleton needs an animation of that name.
    /// </summary>
    private void PlayMotion(string name, bool loop)
    {
        m_BodyAni.state.SetAnimation(0, name, loop);
        m_HatBackAni.state.SetAnimation(0, name, loop);
        m_HatFrontAni.state.SetAnimation(0, name, loop);
        m_HairBackAni.state.SetAnimation(0, name, loop);
        m_FaceAni.state.SetAnimation(0, name, loop);
        m_HairFrontAni.state.SetAnimation(0, name, loop);
        m_EyeAni.state.SetAnimation(0, name, loop);
        m_DollAni.state.SetAnimation(0, name, loop);
        m_ArmAni.state.SetAnimation(0, name, loop);
        m_EffectAni.state.SetAnimation(0, name, loop);
    }

    /// <summary>
    /// Runs whenever the body's track completes, which for a looping animation means every loop.
    /// One-shot reactions move to a looping follow-up: ANGRY to ANGRY_IDLE, FIGHTING to
    /// FIGHTING_IDLE, SURSPISE to SURSPISE_IDLE, REFER_1 to REFER_0 and REFER_3 to REFER_2. The
    /// listed idle and result motions are left as they are. HELLO restarts itself looping, and any
    /// other motion, such as CRY or WEAR, falls back to looping IDLE even if it was started with
    /// loop true.
    /// </summary>
    void EndNormaMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case NORMA_MOTION.ANGRY:
                SetNormaMotion(NORMA_MOTION.ANGRY_IDLE, true);
                break;
            case NORMA_MOTION.FIGHTING:
                SetNormaMotion(NORMA_MOTION.FIGHTING_IDLE, true);
                break;
            case NORMA_MOTION.SURSPISE:
                SetNormaMotion(NORMA_MOTION.SURSPISE_IDLE, true);
                break;
            case NORMA_MOTION.REFER_1:
                SetNormaMotion(NORMA_MOTION.REFER_0, true);
                break;
            case NORMA_MOTION.REFER_3:
                SetNormaMotion(NORMA_MOTION.REFER_2, true);
                break;
            case NORMA_MOTION.STAR_1:
            case NORMA_MOTION.STAR_2:
            case NORMA_MOTION.STAR_3:
            case NORMA_MOTION.FAIL:
            case NORMA_MOTION.REFER_0:
            case NORMA_MOTION.REFER_2:
            case NORMA_MOTION.IDLE:
            case NORMA_MOTION.ANGRY_IDLE:
            case NORMA_MOTION.SURSPISE_IDLE:
            case NORMA_MOTION.FIGHTING_IDLE:
                break;
            case NORMA_MOTION.HELLO:
                SetNormaMotion(NORMA_MOTION.HELLO, true);
                break;
            default:
                SetNormaMotion(NORMA_MOTION.IDLE, true);
                break;
        }
    }

    /// <summary>
    /// Hats are reskinned with m_Hair after every change, because a rebuilt dress brings new hat
    /// skeletons and a hair change alters m_Hair. A part with no case changes only the hat skin.
    /// </summary>
    public void ChangeSkin(CostumeParts parts, string id)
    {
        switch (parts)
        {
            case CostumeParts.DRESS:
                ChangeDress(id);
                break;
            case CostumeParts.HAIR:
                ChangeHair(id);
                break;
            case CostumeParts.EYE:
                ChangeEye(id);
                break;
            case CostumeParts.DOLL:
                ChangeDoll(id);
                break;
        }
        ChangeHatSkin(m_Hair);
    }

    /// <summary>
    /// Returns the cached IDs, not the displayed skins. They stay empty strings until ShowNorma or
    /// a change fills them, and a part with no case gives null.
    /// </summary>
    public string GetCurWearID(CostumeParts Parts)
    {
        switch (Parts)
        {
            case CostumeParts.DRESS:
                return curDressID;
            case CostumeParts.HAIR:
                return curHairID;
            case CostumeParts.EYE:
                return curEyeID;
            case CostumeParts.DOLL:
                return curDollID;
        }
        return null;
    }
}
