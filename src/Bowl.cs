/*
 * Models a bowl on a shop table that gathers dropped ingredients into a GoodsRecipe and redraws
 * its child sprites to match what has been added. One of the InitBowl overloads must run first: it
 * sets the level, the recipe (in three of the four overloads), the transform and the object name.
 * While something is dragged over the bowl, the trigger callbacks only ask
 * GameManager.TriggerEnter to mark this bowl as a target. The later Collision call does the real
 * work: it feeds the recipe, records each accepted StuffInfo in m_InputStuffInfo and rebuilds
 * sprite names through ChangeBowlImage, IceCreamBowlImage and CheckSameStuffDiffImage.
 * m_InputStuffInfo and m_CompleteGoods are the shared state those steps read and update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Bowl : MonoBehaviour
{
    /// <summary>
    /// Together with m_TableID, marks which table slot holds this bowl; TABLE_TYPE.NONE makes
    /// ClearTable do nothing.
    /// </summary>
    public TABLE_TYPE m_TableType;
    public int m_TableID;
    public BowlItems m_ID;
    tk2dSprite m_Spr;
    /// <summary>
    /// Scale captured at init time; Collision and UnSelected restore it after Selected has enlarged
    /// the bowl.
    /// </summary>
    Vector3 m_OrgScale = Vector3.zero;
    public GoodsRecipe m_MakeRecipe;
    public GoodsItems m_CompleteGoods;
    /// <summary>
    /// Backing bytes for m_Lv; the property encodes through MemEnc.SetInt on write and decodes
    /// through MemEnc.GetInt on every read, so read m_Lv once into a local in hot code.
    /// </summary>
    byte[] _lv;
    public int m_Lv { get { return MemEnc.GetInt(_lv); } set { _lv = MemEnc.SetInt(value); } }
    public string m_Image;
#pragma warning disable 0219
    ModelManager m_Model;
    EllipsoidParticleEmitter m_Particle;
    /// <summary>
    /// Ingredients in the order they were accepted. Order matters: IceCreamBowlImage maps entry i
    /// to Layer_i, and CheckSameStuffDiffImage picks suffixes from what is already here, including
    /// the entry being drawn.
    /// </summary>
    List<StuffInfo> m_InputStuffInfo = new List<StuffInfo>();
    /// <summary>
    /// Combine lets Collision take both loose stuff and cooked results from pans; any other value
    /// sends only "S_" objects to the coffee or sushi completion paths.
    /// </summary>
    GoodsType m_GoodsType;
    /// <summary>
    /// Sushi-making animation instance; EndSushiMakeMotion destroys it when the animation
    /// completes.
    /// </summary>
    GameObject m_MakeSushiObj;
    /// <summary>
    /// Non-null while a torch animation is running; CreateTorch refuses to start another until
    /// DestoryTorch clears it.
    /// </summary>
    public GameObject m_TorchObj;
#pragma warning restore 0219
    /// <summary>
    /// Places a bowl with no table and no ingredient; sets no recipe, so OnTriggerEnter2D's null
    /// check on m_MakeRecipe keeps stuff from being reported for it.
    /// </summary>
    public void InitBowl(Vector3 pos, Vector3 scale)
    {
        m_GoodsType = GoodsType.None;
        m_Model = ModelManager.Instance;
        m_ID = BowlItems.None;
        m_Spr = this.gameObject.GetComponent<tk2dSprite>();

        // m_ID was just reset, so the level lookup uses the key "None".
        m_Lv = m_Model.GetItemData().GetPriceLv(m_ID.ToString());

        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;
        // Read back after the assignment so that UnSelected restores exactly the scale passed in.
        m_OrgScale = gameObject.transform.localScale;
        gameObject.name = "B_ITEM";

        m_Particle = this.gameObject.GetComponentInChildren<EllipsoidParticleEmitter>();
        // Unlike the id-based overloads, the particle starts enabled here.
        if (m_Particle != null) { m_Particle.enabled = true; }


        m_CompleteGoods = GoodsItems.None;
    }
    /// <summary>
    /// Starts a bowl from a single ingredient: the recipe comes from the None bowl's item info at
    /// the current level, and s_info is offered to it at once. s_info is not added to
    /// m_InputStuffInfo, so ChangeBowlImage does not draw it; the sprite is set directly at the
    /// end.
    /// </summary>
    public void InitBowl(StuffInfo s_info,
                        TABLE_TYPE table_type, int table_id,
                        Vector3 pos, Vector3 scale,string formatter = "")
    {
        m_GoodsType = GoodsType.None;

        m_Model = ModelManager.Instance;

        m_ID = BowlItems.None;
        m_TableID = table_id;
        m_TableType = table_type;

        m_Spr = this.gameObject.GetComponent<tk2dSprite>();


        m_Lv = m_Model.GetItemData().GetPriceLv(m_ID.ToString());
        m_Image = s_info.Image;

        // JsonParse supplies the item info for (m_ID, m_Lv); GetRecipe turns the resulting
        // BowlInfo into a fresh GoodsRecipe for this bowl.
        BowlInfo info = new BowlInfo(JsonParse.Instance.GetItemInfo(m_ID, m_Lv));
        m_MakeRecipe = JsonParse.Instance.GetRecipe(info);
        // If the recipe accepts the first ingredient, its CompleteGoodsID (possibly still None)
        // becomes the bowl's result; a rejection leaves the result as None.
        if (m_MakeRecipe.AddStuff(s_info))
        {
            m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
        }
        else
        {
            m_CompleteGoods = GoodsItems.None;
        }




        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;
        m_OrgScale = gameObject.transform.localScale;
        gameObject.name = "B_0000";


        m_Particle = this.gameObject.GetComponentInChildren<EllipsoidParticleEmitter>();
        if (m_Particle != null) { m_Particle.enabled = true; }

        // The sprite name is ID, Image and formatter joined with no separator; for example, ID
        // S_16002 with an Image of "_x" and an empty formatter gives "S_16002_x".
        string name = string.Format("{0}{1}{2}", s_info.ID, s_info.Image, formatter);
        m_Spr.SetSprite(name);
    }

    /// <summary>
    /// Builds a finished-goods bowl from an enum name. Enum.Parse throws ArgumentException when id
    /// is not a BowlItems member, before any state beyond m_GoodsType and m_Model is touched.
    /// GoodsType.Completion routes later drops to the shop-specific completion methods.
    /// </summary>
    public void InitBowl(string id,
                        TABLE_TYPE table_type, int table_id,
                        Vector3 pos, Vector3 scale)
    {
        m_GoodsType = GoodsType.Completion;
        m_Model = ModelManager.Instance;
        m_ID = (BowlItems)Enum.Parse(typeof(BowlItems), id);
        m_TableID = table_id;
        m_TableType = table_type;
        m_Spr = this.gameObject.GetComponent<tk2dSprite>();

        // After a successful parse, id names the same item as m_ID, so the level matches the one
        // the recipe is built for.
        m_Lv = m_Model.GetItemData().GetPriceLv(id);
        BowlInfo info = new BowlInfo(JsonParse.Instance.GetItemInfo(m_ID, m_Lv));
        m_MakeRecipe = JsonParse.Instance.GetRecipe(info);

        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;
        m_OrgScale = gameObject.transform.localScale;
        // The object takes the bowl id as its name, unlike the "B_ITEM" and "B_0000" names of the
        // other overloads.
        gameObject.name = id;

        m_Particle = this.gameObject.GetComponentInChildren<EllipsoidParticleEmitter>();
        // The particle stays off until CoffeeShopCompletion or a filled Layer_0 in ChangeBowlImage
        // turns it on.
        if (m_Particle) { m_Particle.enabled = false; }
    }

    /// <summary>
    /// Same as the overload above but with a caller-chosen GoodsType. It does not fetch m_Spr;
    /// instead it prepares the layered children: every "Layer_" sprite is hidden until ingredients
    /// fill it, and some bowls get a level-specific cover or back sprite.
    /// </summary>
    public void InitBowl(string id,
                        TABLE_TYPE table_type, int table_id,
                        Vector3 pos, Vector3 scale, GoodsType type)
    {
        m_GoodsType = type;
        m_Model = ModelManager.Instance;
        m_ID = (BowlItems)Enum.Parse(typeof(BowlItems), id);
        m_TableID = table_id;
        m_TableType = table_type;

        m_Lv = m_Model.GetItemData().GetPriceLv(id);
        BowlInfo info = new BowlInfo(JsonParse.Instance.GetItemInfo(m_ID, m_Lv));
        m_MakeRecipe = JsonParse.Instance.GetRecipe(info);

        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;
        m_OrgScale = gameObject.transform.localScale;
        gameObject.name = id;

        // GetComponentsInChildren also returns the tk2dSprite on this GameObject itself, not only
        // on its children.
        tk2dSprite[] sprs = gameObject.GetComponentsInChildren<tk2dSprite>();
        for (int i = 0; i < sprs.Length; i++)
        {
            if (sprs[i].name.Contains("Layer_"))
            {
                sprs[i].GetComponent<MeshRenderer>().enabled = false;
            }
            // Only three bowl types get extra art; for example, B_18003 at level 2 sets its "Back"
            // child to "B_18003_2_back".
            switch (m_ID)
            {
                case BowlItems.B_12001:
                    if (sprs[i].name.Contains("Cover"))
                    {
                        // The cover name is built from a fresh level lookup on m_ID's name rather
                        // than from m_Lv, for example "B_12001_3_cover" at level 3.
                        int lv = ModelManager.Instance.GetItemData().GetPriceLv(m_ID.ToString());
                        string name = string.Format("{0}_{1}_cover", m_ID, lv);
                        sprs[i].SetSprite(m_ID.ToString()+"_"+lv+"_cover");

                    }
                    break;
                case BowlItems.B_18003:
                    if (sprs[i].name.Contains("Back"))
                    {
                        string name = string.Format("{0}_{1}_back", m_ID, m_Lv);
                        sprs[i].SetSprite(name);
                    }
                    break;
                case BowlItems.B_20003:
                    if (sprs[i].name.Contains("Back"))
                    {
                        string name = string.Format("{0}_{1}_back", m_ID, m_Lv);
                        sprs[i].SetSprite(name);
                    }
                    break;
            }
        }

        m_Particle = this.gameObject.GetComponentInChildren<EllipsoidParticleEmitter>();
        if (m_Particle) { m_Particle.enabled = false; }
    }


    /// <summary>
    /// Asks the shop object to free this bowl's table slot via SendMessage("SetEmptyTable"),
    /// passing the bowl itself; bowls not on a table skip this.
    /// </summary>
    public void ClearTable()
    {
        if (m_TableType == TABLE_TYPE.NONE) { return; }
        ThemeManager.Instance.m_ObjShop.SendMessage("SetEmptyTable", this);
    }
    /// <summary>
    /// Adds an ingredient without any collision. A rejected ingredient leaves every field
    /// unchanged. Accepted ones are recorded and redrawn with ChangeBowlImage, including for the
    /// ice-cream bowl, which Collision would send to IceCreamBowlImage instead.
    /// </summary>
    public void AddStuff(StuffInfo stuff)
    {
        if (m_MakeRecipe.AddStuff(stuff) == false) { return; }
        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
        m_InputStuffInfo.Add(stuff);
        ChangeBowlImage();
    }
    /// <summary>
    /// Applies a drop onto this bowl and returns the StuffItems ID that was accepted, or None. In
    /// Combine mode an "S_" object is tried first, then the current area's cookware. A rejection at
    /// either step returns None at once, with nothing recorded for that step. Other modes accept
    /// only "S_" objects, through the coffee or sushi completion path for areas A_0001 and A_0004;
    /// any other area returns None.
    /// </summary>
    public StuffItems Collision(GameObject obj)
    {
        StuffItems id = StuffItems.None;
        // Undoes the Selected enlargement before anything else, so the scale resets even when the
        // drop is rejected.
        gameObject.transform.localScale = m_OrgScale;
        if (m_GoodsType == GoodsType.Combine)
        {
            // Objects whose name contains "S_" are expected to carry a Stuff component with the
            // ingredient info.
            if (obj.name.Contains("S_"))
            {
                Stuff stuff = obj.GetComponent<Stuff>();
                if (m_MakeRecipe.AddStuff(stuff.m_StuffInfo) == false)
                {
                    return StuffItems.None;
                }
                m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
                m_InputStuffInfo.Add(stuff.m_StuffInfo);

                // The B_11001 bowl fills its layers by insertion order through IceCreamBowlImage;
                // every other bowl uses the name-matching ChangeBowlImage.
                if (m_ID == BowlItems.B_11001)
                {
                    IceCreamBowlImage();
                }
                else
                {
                    ChangeBowlImage();
                }
                id = stuff.m_StuffInfo.ID;
            }
            // Each area accepts one cookware object, identified by a name fragment. The pan's
            // GetCompleteStuff result is offered to the recipe, recorded and redrawn like a loose
            // ingredient, and its ID becomes the return value.
            switch (GameExtern.Instance.AreaItem)
            {
                case AreaItems.A_0002:
                    if (obj.name.Contains("M_2002"))
                    {
                        PastaPan pan = obj.GetComponent<PastaPan>();
                        if (m_MakeRecipe.AddStuff(pan.GetCompleteStuff()) == false)
                        {
                            return StuffItems.None;
                        }
                        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
                        m_InputStuffInfo.Add(pan.GetCompleteStuff());
                        ChangeBowlImage();
                        id = pan.GetCompleteStuff().ID;
                    }
                    break;
                case AreaItems.A_0006:
                    if (obj.name.Contains("M_6001"))
                    {
                        Wok pan = obj.GetComponent<Wok>();
                        if (m_MakeRecipe.AddStuff(pan.GetCompleteStuff()) == false)
                        {
                            return StuffItems.None;
                        }
                        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
                        m_InputStuffInfo.Add(pan.GetCompleteStuff());
                        ChangeBowlImage();
                        id = pan.GetCompleteStuff().ID;
                    }
                    break;
                case AreaItems.A_0008:
                    if (obj.name.Contains("M_8001"))
                    {
                        TacoPan pan = obj.GetComponent<TacoPan>();
                        if (m_MakeRecipe.AddStuff(pan.GetCompleteStuff()) == false)
                        {
                            return StuffItems.None;
                        }
                        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
                        m_InputStuffInfo.Add(pan.GetCompleteStuff());
                        ChangeBowlImage();
                        id = pan.GetCompleteStuff().ID;
                    }
                    break;
                case AreaItems.A_0009:
                    if (obj.name.Contains("M_9002"))
                    {
                        RicePan pan = obj.GetComponent<RicePan>();
                        if (m_MakeRecipe.AddStuff(pan.GetCompleteStuff()) == false)
                        {
                            return StuffItems.None;
                        }
                        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
                        m_InputStuffInfo.Add(pan.GetCompleteStuff());
                        ChangeBowlImage();
                        id = pan.GetCompleteStuff().ID;
                    }
                    break;
                case AreaItems.A_0010:
                    if (obj.name.Contains("M_10002"))
                    {
                        KoreanPan pan = obj.GetComponent<KoreanPan>();
                        if (m_MakeRecipe.AddStuff(pan.GetCompleteStuff()) == false)
                        {
                            return StuffItems.None;
                        }
                        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
                        m_InputStuffInfo.Add(pan.GetCompleteStuff());
                        ChangeBowlImage();
                        id = pan.GetCompleteStuff().ID;
                    }
                    break;
                case AreaItems.A_0012:
                    if (obj.name.Contains("M_12002"))
                    {
                        BurgerPan pan = obj.GetComponent<BurgerPan>();
                        if (m_MakeRecipe.AddStuff(pan.GetCompleteStuff()) == false)
                        {
                            return StuffItems.None;
                        }
                        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
                        m_InputStuffInfo.Add(pan.GetCompleteStuff());
                        ChangeBowlImage();
                        id = pan.GetCompleteStuff().ID;
                    }
                    break;
                case AreaItems.A_0014:
                    if (obj.name.Contains("M_14002"))
                    {
                        SeaFoodPot pan = obj.GetComponent<SeaFoodPot>();
                        if (m_MakeRecipe.AddStuff(pan.GetCompleteStuff()) == false)
                        {
                            return StuffItems.None;
                        }
                        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
                        m_InputStuffInfo.Add(pan.GetCompleteStuff());
                        ChangeBowlImage();
                        id = pan.GetCompleteStuff().ID;
                    }
                    break;
                case AreaItems.A_0018:
                    if (obj.name.Contains("M_18001"))
                    {
                        PanCakePan pan = obj.GetComponent<PanCakePan>();
                        if (m_MakeRecipe.AddStuff(pan.GetCompleteStuff()) == false)
                        {
                            return StuffItems.None;
                        }
                        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
                        m_InputStuffInfo.Add(pan.GetCompleteStuff());
                        ChangeBowlImage();
                        id = pan.GetCompleteStuff().ID;
                    }
                    // A torch drop is only checked with IsAdd here; S_18025 itself is added later
                    // by DestoryTorch when the torch animation ends. The dragged torch is
                    // destroyed only if a new torch animation actually starts, and this branch
                    // never sets the returned id.
                    if (obj.name.Contains("Torch"))
                    {
                        StuffInfo info = GameExtern.InputSutff(StuffItems.S_18025);
                        if (m_MakeRecipe.IsAdd(info) == true)
                        {
                            if (CreateTorch())
                            {
                                    Destroy(obj);
                            }
                        }
                    }
                    break;
            }
        }
        else if (obj.name.Contains("S_"))
        {
            Stuff stuff = obj.GetComponent<Stuff>();
            switch (GameExtern.Instance.AreaItem)
            {
                case AreaItems.A_0001:id = CoffeeShopCompletion(stuff);break;
                case AreaItems.A_0004:id = SushiShopCompletion(stuff); break;
            }
            return id;
        }
        return id;
    }
    /// <summary>
    /// Spawns the torch animation on top of the bowl and returns true, or returns false without
    /// doing anything if one is already running. The prefab comes from the current area's asset
    /// bundle. The instance is parented to the bowl at local offset (150, -50, -10) and plays
    /// "play" in a loop. DestoryTorch is scheduled after one run of that animation.
    /// </summary>
    bool CreateTorch()
    {
        if (m_TorchObj == null)
        {
            GameObject torchObj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Torch");
            m_TorchObj = Instantiate(torchObj);
            m_TorchObj.transform.parent = this.gameObject.transform;
            m_TorchObj.transform.localPosition = new Vector3(150, -50, -10);
            // The child's localScale is set to the bowl's localScale while also inheriting the
            // bowl's scale as its parent; with a bowl at 0.5 the torch ends up at 0.25 in world
            // space.
            m_TorchObj.transform.localScale = this.gameObject.transform.localScale;

            Spine.Unity.SkeletonAnimation ani = m_TorchObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            ani.skeleton.SetToSetupPose();
            ani.state.SetAnimation(0, "play", true);
            var anim = ani.Skeleton.Data.FindAnimation("play");
            // Invoke looks the method up by this exact string, so renaming DestoryTorch breaks the
            // callback without any compile error. The loop flag above has no effect beyond this
            // timer, because the object is destroyed after one duration.
            Invoke("DestoryTorch", anim.duration);
            BoxCollider2D col = m_TorchObj.GetComponentInChildren<BoxCollider2D>();
            // With its collider off, the spawned torch, whose name still contains "Torch", raises
            // no trigger events and cannot be taken for another dropped torch.
            if (col != null) { col.enabled = false; }
            
            Sound.Play(SND.PANCAKE_TORCH_SND);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Runs when the torch animation ends: offers S_18025 to the recipe and records and redraws it
    /// if accepted. It then removes the torch whether or not it was accepted, and clears m_TorchObj
    /// so CreateTorch may run again. Finally it tells the pancake shop through AddTorch.
    /// </summary>
    void DestoryTorch()
    {
        StuffInfo info = GameExtern.InputSutff(StuffItems.S_18025);
        if (m_MakeRecipe.AddStuff(info) == true)
        {
            m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
            m_InputStuffInfo.Add(info);
            ChangeBowlImage();
        }
        Destroy(m_TorchObj);
        m_TorchObj = null;
        ThemeManager.Instance.m_PanCakeShop.AddTorch();
    }
    /// <summary>
    /// Coffee-shop completion: adds the ingredient, then shows the recipe's BowlImage sprite and
    /// switches the particle by the recipe's Effect. The ingredient is not stored in
    /// m_InputStuffInfo, because this path draws from the recipe rather than from layers.
    /// </summary>
    StuffItems CoffeeShopCompletion(Stuff stuff)
    {
        if (m_MakeRecipe.AddStuff(stuff.m_StuffInfo) == false)
        {
            return StuffItems.None;
        }
        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
#pragma warning disable 0219
        FX_Effect fx = m_MakeRecipe.Effect;
        if(m_Particle)
        {
            if (fx == FX_Effect.None)
            {
                m_Particle.enabled = false;
                // Besides disabling the emitter, it is moved far along z, out of the camera's
                // view.
                m_Particle.transform.position = new Vector3(0, 0, -1000);
            }
            else
            {
                m_Particle.enabled = true;
            }
        }
#pragma warning restore 0219
        m_Spr.SetSprite(m_MakeRecipe.BowlImage);
        return stuff.m_StuffInfo.ID;
    }
    /// <summary>
    /// Sushi-shop completion. For an unfinished recipe the sprite shows the product image for
    /// BowlImage. Once CompleteGoodsID is set, the goods image is loaded but the bowl's renderer
    /// and collider are switched off while MakeSushi plays. EndSushiMakeMotion turns both back on,
    /// so the bowl cannot be picked up mid-animation.
    /// </summary>
    StuffItems SushiShopCompletion(Stuff stuff)
    {
        if (m_MakeRecipe.AddStuff(stuff.m_StuffInfo) == false)
        {
            return StuffItems.None;
        }
        m_CompleteGoods = m_MakeRecipe.CompleteGoodsID;
        
        // Resets any tint before the new sprite is shown.
        m_Spr.color = Color.white;
        if(m_CompleteGoods != GoodsItems.None)
        {
            string goodsImg = GameExtern.Instance.GetGoodsItemImage(m_MakeRecipe.BowlImage);
            m_Spr.SetSprite(goodsImg);
           
            m_Spr.GetComponent<MeshRenderer>().enabled = false;
            gameObject.GetComponent<BoxCollider2D>().enabled = false;

            MakeSushi(m_MakeRecipe.BowlImage);
        }
        else
        {
           string productImg = GameExtern.Instance.GetProductItemImage(m_MakeRecipe.BowlImage);
            m_Spr.SetSprite(productImg);
        }
        return stuff.m_StuffInfo.ID;
    }
    /// <summary>
    /// Plays the making animation for recipe image id. The prefab "MakeAni_" + id is instantiated
    /// at the bowl sprite's position and plays "Make_" + goods image once at twice normal speed.
    /// The finish sound is timed 0.5 seconds in through Invoke("MakeSound").
    /// </summary>
    void MakeSushi(string id)
    {
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "MakeAni_" + id);
        m_MakeSushiObj = Instantiate(obj);
        m_MakeSushiObj.transform.position = m_Spr.transform.position;
        Spine.Unity.SkeletonAnimation ani = m_MakeSushiObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

        // Complete fires when the non-looping track ends; the handler destroys this instance, so
        // the subscription goes away with it.
        ani.state.Complete += EndSushiMakeMotion;

        string img = GameExtern.Instance.GetGoodsItemImage(id);
        ani.timeScale = 2;
        ani.state.SetAnimation(0, "Make_" + img, false);

        Invoke("MakeSound", 0.5f);
        // Applied after SetAnimation, so the shader change covers the instance as it is about to
        // play.
        MyAssetBundle.ChangeShader(m_MakeSushiObj);
    }
    void MakeSound()
    {
        Sound.Play(SND.SUSHI_FINISH_SND);
    }
    /// <summary>
    /// Matches Spine's Complete delegate signature; it undoes the hiding done in
    /// SushiShopCompletion.
    /// </summary>
    void EndSushiMakeMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        Destroy(m_MakeSushiObj);
        m_Spr.GetComponent<MeshRenderer>().enabled = true;
        gameObject.GetComponent<BoxCollider2D>().enabled = true;
    }
    /// <summary>
    /// Ice-cream layering maps the i-th recorded ingredient to the sprite "Layer_i". The numeric
    /// suffix of each "Layer_" name becomes its array index; for example, "Layer_2" lands in
    /// layers[2]. Convert.ToInt32 throws FormatException for a suffix that is not a plain integer.
    /// Each suffix must be smaller than the number of sprites found, and a Layer_i must exist for
    /// every recorded ingredient.
    /// </summary>
    void IceCreamBowlImage()
    {
        PrefabBowlInfo bowl = GameManager.Instance.m_Info.GetPrefabInfo(m_ID);
        tk2dSprite[] sprs = gameObject.GetComponentsInChildren<tk2dSprite>();
        tk2dSprite[] layers = new tk2dSprite[sprs.Length];

        for (int i = 0; i < sprs.Length; i++)
        {
            if (sprs[i].name.Contains("Layer_"))
            {
                int idx = Convert.ToInt32(sprs[i].name.Replace("Layer_", string.Empty));
                layers[idx] = sprs[i] as tk2dSprite;

                // All layers are hidden first; only layers matched below are shown again, so the
                // result depends only on the current ingredient list.
                sprs[i].GetComponent<MeshRenderer>().enabled = false;
            }
        }

        for (int i = 0; i < m_InputStuffInfo.Count; i++)
        {
            StuffInfo info = m_InputStuffInfo[i];
            List<StuffItems> items = bowl.GetLayer(layers[i].name);
            // The ingredient is drawn only if the prefab info lists its ID for that layer;
            // otherwise layer i stays hidden.
            if (items.Contains(info.ID) == true)
            {
                string img = string.Format("{0}{1}",info.ID , info.Image);
                img = CheckSameStuffDiffImage(img, info.ID);
                layers[i].SetSprite(img);
                bowl.RemoveLayer(layers[i].name, info.ID);
                layers[i].GetComponent<MeshRenderer>().enabled = true;
            }


        }
    }
    /// <summary>
    /// Rebuilds every child sprite from the full m_InputStuffInfo on each call, so it is safe to
    /// call after every addition. Non-layer sprites get per-bowl adjustments. Each "Layer_" sprite
    /// shows the image of the ingredients whose IDs its prefab layer list contains. If several
    /// ingredients match, the last one in insertion order sets the final sprite. A layer with no
    /// match is hidden.
    /// </summary>
    void ChangeBowlImage()
    {
        PrefabBowlInfo bowl = GameManager.Instance.m_Info.GetPrefabInfo(m_ID);
        tk2dSprite[] sprs = gameObject.GetComponentsInChildren<tk2dSprite>();


        // Sorting by name gives a fixed processing order and the same array order handed to
        // GetLayerPos. string.Compare is a culture-aware text comparison, so "Layer_10" sorts
        // before "Layer_2".
        Array.Sort(sprs, delegate (tk2dSprite a, tk2dSprite b){
            return string.Compare(a.name, b.name);
        });
        for (int i = 0; i < sprs.Length; i++)
        {
            if (sprs[i].name.Contains("Layer_") == false)
            {
                if (m_ID == BowlItems.B_12001 && sprs[i].name.Equals("Cover"))
                {
                    // The burger cover's position depends on how many ingredients have been
                    // recorded so far.
                    int count = m_InputStuffInfo.Count;
                    Vector3 pos = GameExtern.Instance.MoveCoverPos(sprs[i] as tk2dSprite, count);
                    sprs[i].transform.localPosition = pos;
                }
                if (m_ID == BowlItems.B_18003 && sprs[i].name.Equals("Back"))
                {
                    // List.Find returns null when no entry matches; the back sprite is hidden once
                    // S_18022 is in the bowl.
                    if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_18022) != null)
                    {
                        sprs[i].GetComponent<MeshRenderer>().enabled = false;
                    }
                    else
                    {
                        sprs[i].GetComponent<MeshRenderer>().enabled = true;
                    }
                }
                continue;
            }
            //전체 보울구성에 필요한 재료 정보
            List<StuffItems> items = bowl.GetLayer(sprs[i].name);
            bool isFill = false;
            foreach(StuffInfo info in m_InputStuffInfo)
            {
                //재료정보별 이미지에서 원하는 이미지 찾기
                if (items.Contains(info.ID) == true)
                {
                    string img = string.Format("{0}{1}", info.ID, info.Image);

                    // The cake bowl builds names from level and cake type instead of the ID+Image
                    // form.
                    if(m_ID == BowlItems.B_16001)
                    {
                        img = CakeBowlImage(info,sprs[i].name);
                    }
                    else
                    {
                        //같은 재료지만 이미지가 다른 재료 예외처리
                        img = CheckSameStuffDiffImage(img, info.ID);
                    }
                    if (m_ID == BowlItems.B_12001)
                    {
                        //재료 정보가 두개일때 위치 셋팅
                        Vector3 pos = GameExtern.Instance.GetLayerPos(sprs[i].name, sprs, sprs[i].transform.localPosition.z);
                        sprs[i].transform.localPosition = pos;
                    }
                    sprs[i].SetSprite(img);
                    bowl.RemoveLayer(sprs[i].name, info.ID);
                    isFill = true;
                }
            }
            
            // Layers with no matching ingredient are switched off here, which also hides leftovers
            // from earlier calls.
            sprs[i].GetComponent<MeshRenderer>().enabled = isFill;
            // A filled Layer_0 turns the particle on; this method never turns it off.
            if (sprs[i].name.Equals("Layer_0") && isFill && m_Particle)
            {
                m_Particle.enabled = true;
            }
        }
    }

    /// <summary>
    /// Names cake-bowl layer images. For S_16008 the name is ID_Lv_type plus "_front" on
    /// "Layer_4_0" and "_back" elsewhere; with Lv 2 and type B on Layer_4_0 that gives
    /// "S_16008_2_B_front". The five IDs in etcList drop the level, giving "S_16004_B"; any other
    /// ID uses ID_Lv_type.
    /// </summary>
    string CakeBowlImage(StuffInfo stuff, string name)
    {
        string img = string.Empty;
        List<string> etcList = new List<string>() { "S_16002", "S_16004", "S_16005"
            , "S_16006", "S_16007"};
        if (stuff.ID == StuffItems.S_16008)
        {
            img = string.Format("{0}_{1}_{2}", stuff.ID, stuff.Lv, GetCakeType());
            if (name.Equals("Layer_4_0"))
            {
                img += "_front";
            }
            else
            {
                img += "_back";
            }
        }
        else if (etcList.Contains(stuff.ID.ToString()))
        {
            img = string.Format("{0}_{1}", stuff.ID, GetCakeType());
        }
        else
        { 
            img = string.Format("{0}_{1}_{2}", stuff.ID, stuff.Lv, GetCakeType());
        }

        return img;
    }

    /// <summary>
    /// Maps the price level of S_16022 onto a letter: 1→A through 5→E. Any other level yields an
    /// empty string, so CakeBowlImage would produce a name such as "S_16004_" with a trailing
    /// underscore.
    /// </summary>
    string GetCakeType()
    {
        int lv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16022.ToString());
        string type = string.Empty;
        switch (lv)
        {
            case 1: type = "A"; break;
            case 2: type = "B"; break;
            case 3: type = "C"; break;
            case 4: type = "D"; break;
            case 5: type = "E"; break;
        }
        return type;
    }

    /// <summary>
    /// Picks a per-area image variant for an ingredient that uses different art depending on the
    /// bowl and on the other ingredients already recorded. Most cases append a suffix letter to
    /// img, while a few replace it with "{stuff}_{level}_{letter}". Areas not listed return img
    /// unchanged. Because callers run after the ingredient is recorded, m_InputStuffInfo already
    /// includes the ingredient being drawn.
    /// </summary>
    string CheckSameStuffDiffImage(string img, StuffItems stuff)
    {
        string tmp = img;
        switch (GameExtern.Instance.AreaItem)
        {
           
            //크림,리본 버터크림
            case AreaItems.A_0005:
                // One suffix is appended per matching entry, in insertion order: S_5005 then
                // S_5003 gives "_B_A", and a repeated entry appends twice.
                if (stuff == StuffItems.S_5003 || stuff == StuffItems.S_5005){return tmp;}
                foreach(StuffInfo info in m_InputStuffInfo)
                {
                    if(info.ID == StuffItems.S_5003) { tmp += "_A"; }
                    if (info.ID == StuffItems.S_5005) { tmp += "_B"; }
                }
                break;
            //분말 설탕, 케찹 소스
            case AreaItems.A_0009:
                switch (stuff)
                {
                    case StuffItems.S_9001:
                    case StuffItems.S_9002:
                        // On each full redraw the count is re-read: a sauce drawn "_A" while it is
                        // the only ingredient becomes "_B" on the next ChangeBowlImage after a
                        // second item is added.
                        if (m_InputStuffInfo.Count <= 1)
                        {
                            tmp += "_A";
                        }
                        else
                        {
                            tmp += "_B";
                        }
                        break;
                    case StuffItems.S_9004:
                    case StuffItems.S_9005:
                    case StuffItems.S_9006:
                    case StuffItems.S_9007:
                    case StuffItems.S_9008:
                        // Toppings S_9004 to S_9008 switch to the "_B" art once either sauce
                        // S_9001 or S_9002 is in the bowl.
                        bool isSauce = false;
                        foreach(StuffInfo info in m_InputStuffInfo)
                        {
                            if(info.ID == StuffItems.S_9001 || info.ID == StuffItems.S_9002)
                            {
                                isSauce = true;
                                break;
                            }
                        }
                        if(isSauce)
                        {
                            tmp += "_B";
                        }
                        else
                        {
                            tmp += "_A";
                        }
                        break;
                }
                break;
            case AreaItems.A_0010:
                // Only bowl B_10002 varies here, and only for S_10014.
                if(m_ID == BowlItems.B_10002)
                {
                    if (stuff == StuffItems.S_10014)
                    {
                        tmp += "_B";
                    }
                }
                break;
            case AreaItems.A_0011:
                // The same toppings S_11011 to S_11016 get "_A" in bowls B_11001 and B_11003 but
                // "_B" in B_11002.
                switch(m_ID)
                {
                    case BowlItems.B_11001:
                        switch(stuff)
                        {
                            case StuffItems.S_11011:
                            case StuffItems.S_11012:
                            case StuffItems.S_11013:
                            case StuffItems.S_11014:
                            case StuffItems.S_11015:
                            case StuffItems.S_11016:
                                tmp += "_A";
                                break;
                        }
                        break;
                    case BowlItems.B_11002:
                        switch(stuff)
                        {
                            case StuffItems.S_11011:
                            case StuffItems.S_11012:
                            case StuffItems.S_11013:
                            case StuffItems.S_11014:
                            case StuffItems.S_11015:
                            case StuffItems.S_11016:
                                tmp += "_B";
                                break;
                            case StuffItems.S_11007:
                            case StuffItems.S_11008:
                            case StuffItems.S_11009:
                            case StuffItems.S_11010:
                            case StuffItems.S_11017:
                                // One "_B" is appended per recorded S_11011–S_11016 entry; two
                                // such entries give "_B_B", and none leaves the name to get "_A"
                                // below.
                                foreach(StuffInfo info in m_InputStuffInfo)
                                {
                                    switch(info.ID)
                                    {
                                        case StuffItems.S_11011:
                                        case StuffItems.S_11012:
                                        case StuffItems.S_11013:
                                        case StuffItems.S_11014:
                                        case StuffItems.S_11015:
                                        case StuffItems.S_11016:
                                            tmp += "_B";
                                            break;
                                    }
                                }
                                // The check looks at the whole name, so the "_A" fallback is added
                                // only when no "_B" appears anywhere in it.
                                if(tmp.Contains("_B") == false)
                                {
                                    tmp += "_A";
                                }
                                break;
                        }
                        break;
                    case BowlItems.B_11003:
                        switch(stuff)
                        {
                            case StuffItems.S_11011:
                            case StuffItems.S_11012:
                            case StuffItems.S_11013:
                            case StuffItems.S_11014:
                            case StuffItems.S_11015:
                            case StuffItems.S_11016:
                                tmp += "_A";
                                break;
                        }
                        break;
                }
                break;
            case AreaItems.A_0012:
                if(m_ID == BowlItems.B_12001)
                {
                    switch(stuff)
                    { 
                        case StuffItems.S_12004:
                        case StuffItems.S_12005:
                        case StuffItems.S_12006:
                        case StuffItems.S_12007:
                            // For the burger bowl, these four IDs use "_B" art once S_12002 is
                            // present, otherwise "_A".
                            if(m_InputStuffInfo.Find(item => item.ID == StuffItems.S_12002) == null)
                            {
                                tmp += "_A";
                            }
                            else
                            {
                                tmp += "_B";
                            }
                            break;
                    }
                }
                break;
            case AreaItems.A_0015:
                switch (m_ID)
                {
                    case BowlItems.B_15001:
                        switch(stuff)
                        {
                            case StuffItems.S_15002:
                            case StuffItems.S_15004:
                            case StuffItems.S_15005:
                            case StuffItems.S_15006:
                            case StuffItems.S_15007:
                            case StuffItems.S_15008:
                                // In B_15001 the listed ingredients switch from "_A" to "_B" once
                                // S_15003 is present.
                                if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_15003) == null)
                                {
                                    tmp += "_A";
                                }
                                else
                                {
                                    tmp += "_B";
                                }
                                break;
                        }
                        break;
                    case BowlItems.B_15002:
                        switch (stuff)
                        {
                            case StuffItems.S_15008:
                                tmp += "_C";
                                break;
                            case StuffItems.S_15010:
                            case StuffItems.S_15013:
                                tmp += "_A";
                                break;
                            // S_15002 in B_15002 shows "_C" alone and "_D" once S_15008 is
                            // present, while S_15008 itself is always "_C".
                            case StuffItems.S_15002:
                                if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_15008) == null)
                                {
                                    tmp += "_C";
                                }
                                else
                                {
                                    tmp += "_D";
                                }
                                break;
                        }
                        break;
                    case BowlItems.B_15003:
                        switch (stuff)
                        {
                            case StuffItems.S_15008:
                                tmp += "_D";
                                break;
                            case StuffItems.S_15010:
                            case StuffItems.S_15013:
                                tmp += "_B";
                                break;
                        }
                        break;
                }
                break;
            case AreaItems.A_0016:
                switch (m_ID)
                {
                    case BowlItems.B_16002:
                        switch(stuff)
                        {
                            case StuffItems.S_16011:
                            case StuffItems.S_16012:
                            case StuffItems.S_16013:
                                // Only these three ingredients in B_16002 get the "_T" variant.
                                tmp += "_T";
                                break;
                        }
                        break;
                }
                break;
            case AreaItems.A_0017:
                // Applies to every bowl in area A_0017, not just one bowl id.
                switch(stuff)
                {
                    case StuffItems.S_17004:
                    case StuffItems.S_17005:
                    case StuffItems.S_17006:
                        tmp += "_B";
                        break;
                    case StuffItems.S_17013:
                        if(m_InputStuffInfo.Find(item => item.ID == StuffItems.S_17014) == null)
                        {
                            tmp += "_A";
                        }
                        else
                        {
                            tmp += "_B";
                        }
                        break;
                }
                break;
            case AreaItems.A_0018:
                switch (m_ID)
                {
                    case BowlItems.B_18001:
                        switch (stuff)
                        {
                            case StuffItems.S_18009:
                            case StuffItems.S_18010:
                            case StuffItems.S_18011:
                            case StuffItems.S_18012:
                                // In B_18001 these four ingredients switch to "_B" once either
                                // S_18002 or S_18005 is present.
                                if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_18002) != null
                                    || m_InputStuffInfo.Find(item => item.ID == StuffItems.S_18005) != null)
                                {
                                    tmp += "_B";
                                }
                                else
                                {
                                    tmp += "_A";
                                }
                                break;
                            case StuffItems.S_18013:
                            case StuffItems.S_18014:
                                // S_18025 is added by DestoryTorch, so these ingredients change
                                // from "_A" to "_B" once the torch animation has finished.
                                if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_18025) == null)
                                {
                                    tmp += "_A";
                                }
                                else
                                {
                                    tmp += "_B";
                                }
                                break;
                        }
                        break;
                    case BowlItems.B_18003:
                        switch (stuff)
                        {
                            case StuffItems.S_18022:
                                // The name is rebuilt from the enum name and the bowl level,
                                // discarding Image; at level 3 with S_18023 present this gives
                                // "S_18022_3_B".
                                tmp = string.Format("{0}_{1}", stuff, m_Lv);
                                if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_18023) == null
                                && m_InputStuffInfo.Find(item => item.ID == StuffItems.S_18024) == null)
                                {
                                    tmp += "_A";
                                }
                                else
                                {
                                    tmp += "_B";
                                }
                                break;
                            case StuffItems.S_18023:
                            case StuffItems.S_18024:
                                // The reverse pairing: S_18023 and S_18024 use "_B" once S_18022
                                // is in the bowl.
                                if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_18022) == null)
                                {
                                    tmp += "_A";
                                }
                                else
                                {
                                    tmp += "_B";
                                }
                                break;
                        }
                        break;
                }
                break;
            case AreaItems.A_0020:
                switch(m_ID)
                {
                    case BowlItems.B_20001:
                        switch (stuff)
                        {
                            case StuffItems.S_20003:
                            case StuffItems.S_20004:
                            case StuffItems.S_20005:
                            case StuffItems.S_20006:
                            case StuffItems.S_20007:
                            case StuffItems.S_20008:
                               // Note the inverted pairing here: the listed ingredients get "_B"
                               // when S_20002 is absent and "_A" when it is present.
                               if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_20002) == null)
                                {
                                    tmp += "_B";
                                }
                                else
                                {
                                    tmp += "_A";
                                }
                                break;
                        }
                        break;
                    case BowlItems.B_20002:
                        // Every ingredient in B_20002 gets "_C", whatever its ID.
                        tmp += "_C";
                        break;
                    case BowlItems.B_20003:
                        switch(stuff)
                        {
                            case StuffItems.S_20009:
                            case StuffItems.S_20011:
                                // These two ingredients are named by the bowl's current price
                                // level, for example "S_20009_2_D" at level 2; every other
                                // ingredient just appends "_D".
                                int lv = ModelManager.Instance.GetItemData().GetPriceLv(BowlItems.B_20003.ToString());
                                tmp = string.Format("{0}_{1}_D", stuff.ToString(),lv);
                                break;
                            default:tmp += "_D";break;
                        }
                        break;
                    case BowlItems.B_20004:
                        switch(stuff)
                        {
                            case StuffItems.S_20004:
                            case StuffItems.S_20005:
                            case StuffItems.S_20015:
                            case StuffItems.S_20016:
                                // Listed ingredients use "_F" until S_20013 is present; every
                                // other ingredient always uses "_E".
                                if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_20013) == null)
                                {
                                    tmp += "_F";
                                }
                                else
                                {
                                    tmp += "_E";
                                }
                                break;
                            default:tmp += "_E";break;
                        }
                        break;
                    case BowlItems.B_20005:
                        // Every ingredient in B_20005 is renamed by the bowl's level, for example
                        // "S_20004_1_B" at level 1 once S_20011 is present.
                        int level = ModelManager.Instance.GetItemData().GetPriceLv(BowlItems.B_20005.ToString());
                        if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_20011) == null)
                        {
                            tmp = string.Format("{0}_{1}_A", stuff.ToString(),level);
                        }
                        else
                        {
                            tmp = string.Format("{0}_{1}_B", stuff.ToString(), level);
                        }
                        break;
                }
                break;
            case AreaItems.A_0021:
                switch(m_ID)
                {
                    case BowlItems.B_21001:
                        switch(stuff)
                        {
                            case StuffItems.S_21014:
                            case StuffItems.S_21017:
                            case StuffItems.S_21008:
                            case StuffItems.S_21011:
                                tmp += "_B";
                                break;
                            case StuffItems.S_21019:
                            case StuffItems.S_21020:
                            case StuffItems.S_21021:
                                // In B_21001 these ingredients show "_B" until S_21002 is present,
                                // then "_A".
                                if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_21002) == null)
                                {
                                    tmp += "_B";
                                }
                                else
                                {
                                    tmp += "_A";
                                }
                                break;
                            case StuffItems.S_21009:
                                
                                break;
                            case StuffItems.S_21010:
                                
                                break;
                        }
                        break;
                    case BowlItems.B_21002:
                        switch(stuff)
                        {
                            case StuffItems.S_21019:
                            case StuffItems.S_21020:
                            case StuffItems.S_21021:
                                // In B_21002 the same ingredients show "_D" until S_21005 is
                                // present, then "_C".
                                if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_21005) == null)
                                {
                                    tmp += "_D";
                                }
                                else
                                {
                                    tmp += "_C";
                                }
                                break;
                        }
                        break;
                }
                break;
        }
        return tmp;
    }

    /// <summary>
    /// Only reports candidate drops: it calls GameManager.TriggerEnter when the overlapping object
    /// could be added, and changes no bowl state itself. A bowl that GameManager holds as its
    /// selected object ignores triggers. Loose stuff is tested with the recipe's IsAdd, and
    /// cookware with the pan's IsCollision.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (GameManager.Instance == null) { return; }
        if (GameManager.Instance.m_SelectObj == this.gameObject) { return; }
        if (col.gameObject.name.Contains("S_"))
        {
            
            Stuff stuff = col.gameObject.GetComponent<Stuff>();
            // A bowl created by the first InitBowl has no recipe, so it reports no stuff.
            if (m_MakeRecipe != null && m_MakeRecipe.IsAdd(stuff.m_StuffInfo))
            {
                GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
            }
        }
        switch (GameExtern.Instance.AreaItem)
        {
            case AreaItems.A_0002:
                if (col.gameObject.name.Contains("M_2002"))
                {
                    PastaPan pan = col.GetComponent<PastaPan>();
                    if (pan.IsCollision())
                    {
                        GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                    }
                }
                break;
            case AreaItems.A_0006:
                if (col.gameObject.name.Contains("M_6001"))
                {
                    Wok pan = col.GetComponent<Wok>();
                    if (pan.IsCollision())
                    {
                        GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                    }
                }
                break;
            case AreaItems.A_0008:
                if (col.gameObject.name.Contains("M_8001"))
                {
                    TacoPan pan = col.GetComponent<TacoPan>();
                    if (pan.IsCollision())
                    {
                        GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                    }
                }
                break;
            case AreaItems.A_0009:
                if (col.gameObject.name.Contains("M_9002"))
                {
                    RicePan pan = col.GetComponent<RicePan>();
                    if (pan.IsCollision())
                    {
                        GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                    }
                }
                break;
            case AreaItems.A_0010:
                if (col.gameObject.name.Contains("M_10002"))
                {
                    KoreanPan pan = col.GetComponent<KoreanPan>();
                    if (pan.IsCollision())
                    {
                        GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                    }
                }
                break;
            case AreaItems.A_0012:
                if (col.gameObject.name.Contains("M_12002"))
                {
                    BurgerPan pan = col.GetComponent<BurgerPan>();
                    if (pan.IsCollision())
                    {
                        GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                    }
                }
                break;
            case AreaItems.A_0014:
                if (col.gameObject.name.Contains("M_14002"))
                {
                    SeaFoodPot pan = col.GetComponent<SeaFoodPot>();
                    if (pan.IsCollision())
                    {
                        GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                    }
                }
                break;
            case AreaItems.A_0018:
                if (col.gameObject.name.Contains("M_18001"))
                {
                    PanCakePan pan = col.GetComponent<PanCakePan>();
                    if (pan.IsCollision())
                    {
                        GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                    }
                }
                if (col.gameObject.name.Contains("Torch"))
                {
                    // A torch is offered only after S_18013 or S_18014 is in the bowl; those are
                    // the ingredients whose art changes once S_18025 is added.
                    if (m_InputStuffInfo.Find(item => item.ID == StuffItems.S_18013) != null
                        || m_InputStuffInfo.Find(item => item.ID == StuffItems.S_18014) != null)
                    {
                        GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Re-runs the enter checks on every physics step while overlapping, but stops once GameManager
    /// already records this bowl as m_CollisionObj. This lets the bowl become the target again
    /// after GameManager's collision object has changed, without calling TriggerEnter repeatedly
    /// for the current target.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance == null) { return; }
        if (GameManager.Instance.m_CollisionObj == this.gameObject) { return; }
        OnTriggerEnter2D(col);
    }
    /// <summary>
    /// Releases this bowl as a drop target, unless it is the object being dragged.
    /// </summary>
    void OnTriggerExit2D(Collider2D col)
    {
        if (GameManager.Instance == null) { return; }
        if (GameManager.Instance.m_SelectObj == this.gameObject) { return; }
        GameManager.Instance.TriggerExit(this.gameObject);
    }
    /// <summary>
    /// Enlarges uniformly from the current x scale, so repeated calls compound: 1.0 becomes 1.1,
    /// then 1.21. z is forced to 1, and y follows x even if the original scale was not uniform.
    /// </summary>
    void Selected()
    {
        float scale = gameObject.transform.localScale.x;
        scale *= 1.1f;
        gameObject.transform.localScale = new Vector3(scale, scale, 1);
    }
    /// <summary>
    /// Restores the scale saved by InitBowl, undoing any number of Selected calls at once.
    /// </summary>
    void  UnSelected()
    {
        gameObject.transform.localScale = m_OrgScale;

    }
}
