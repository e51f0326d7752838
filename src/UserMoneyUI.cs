/*
 * Drives the top bar that shows the player's energy, coin, gem and tiara counts. Init copies the
 * prefab under the UI root, finds its labels, sprites, buttons and Spine icons by exact name, and
 * seeds the labels and rolling counters from user data. After that, Update runs every frame: it
 * plays a random idle icon animation every five seconds, steps any active rolling counters, and
 * refreshes the energy timer once a second, which can grant energy. UpdateUserMoney compares the
 * shown counts with user data and starts a roll toward each new value. The draw-order and position
 * methods move the bar above or below other UI and back.
 */
using UnityEngine;
using System;
using Spine;
using Spine.Unity;

public class UserMoneyUI : MonoBehaviour
{
    GameObject objPrefab;
    GameObject objMoneyEffect;

    SkeletonAnimation skaniEnergy;
    SkeletonAnimation skaniCoin;
    SkeletonAnimation skaniGem;
    SkeletonAnimation skaniTiara;
    ENERGY_MOTION _EnergyMotion;
    NumberRollingAni _NumberEnergy = new NumberRollingAni();
    NumberRollingAni _NumberCoin = new NumberRollingAni();
    NumberRollingAni _NumberGem = new NumberRollingAni();
    NumberRollingAni _NumberTiara = new NumberRollingAni();

    UILabel labelEnergyCount;
    UILabel labelRefreshTime;
    UILabel labelCoinCount;
    UILabel labelGemCount;
    UILabel labelTiaraCount;

    UISprite sprEnergyBg;
    UISprite sprGemBg;
    UISprite sprCoinBg;
    UISprite sprTiaraBg;
    UISprite sprEnergyTime;
    UISprite sprFree;
    UIProgressBar progressbarEnergy;
    UIPanel _UIPanel;
    UIWidget _UIWidget;

    bool isEnabledButton = true;

    /// <summary>
    /// Set lazily by Instance and cleared in OnDestroy.
    /// </summary>
    private static UserMoneyUI _instance = null;

    private int curEnergyCount;
    private int curCoinCount;
    private int curGemCount;
    private int curTiaraCount;
    private float startButtonEffectAniTime;

    /// <summary>
    /// The target values of the rolls are kept only as MemEnc byte arrays and read back through the
    /// properties below; no plain int copy is kept.
    /// </summary>
    private byte[] _originEnergy;
    private byte[] _originCoin;
    private byte[] _originGem;
    private byte[] _originTiara;

    /// <summary>
    /// Both sorting orders are captured at the end of Init so ResetDrawOrder can restore them.
    /// </summary>
    int orderUIPanel;
    int orderSpineIcon;
    /// <summary>
    /// Each read decodes the array with MemEnc.GetInt, and each write replaces the array with a new
    /// MemEnc.SetInt result.
    /// </summary>
    private int originEnergy
    {
        get { return MemEnc.GetInt(_originEnergy); }
        set { _originEnergy = MemEnc.SetInt(value); }
    }

    private int originCoin
    {
        get { return MemEnc.GetInt(_originCoin); }
        set { _originCoin = MemEnc.SetInt(value); }
    }

    private int originGem
    {
        get { return MemEnc.GetInt(_originGem); }
        set { _originGem = MemEnc.SetInt(value); }
    }

    private int originTiara
    {
        get { return MemEnc.GetInt(_originTiara); }
        set { _originTiara = MemEnc.SetInt(value); }
    }
    
    /// <summary>
    /// Seconds gathered since the last energy timer refresh, checked by UpdateEnergyRefreshTime.
    /// </summary>
    float refreshDuration = 0.0f;
    /// <summary>
    /// Looks for a UserMoneyUI already in the scene before making a new GameObject. A newly made
    /// one has no prefab until Init runs, so its Update does nothing. The !_instance test uses
    /// Unity's object truth check, so a destroyed instance counts as missing.
    /// </summary>
    public static UserMoneyUI Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(UserMoneyUI)) as UserMoneyUI;

                if (!_instance)
                {
                    var obj = new GameObject("UserMoneyUI");
                    _instance = obj.AddComponent(typeof(UserMoneyUI)) as UserMoneyUI;
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Clearing the static lets the next Instance access search or create again.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
        objPrefab = null;
        objMoneyEffect = null;
    }

    void Update()
    {
        // objPrefab is only set by Init, so nothing updates before Init.
        if (objPrefab == null)
            return;

        UpdateButtonPlayAnimation();

        UpdateNumberAni();

        UpdateEnergyRefreshTime();
    }
    public void Show()
    {
        objPrefab.SetActive(true);
    }
    public void Hide()
    {
        objPrefab.SetActive(false);
    }
    /// <summary>
    /// Must run before Show, Hide or any draw-order or position call, since those use the objects
    /// found here.
    /// </summary>
    public void Init()
    {
        isEnabledButton = true;
        refreshDuration = 0.0f;
        objPrefab = Instantiate(Resources.Load("Over100/UI/UserMoneyUI")) as GameObject;
        // Loaded as an asset only; it is not instantiated here.
        objMoneyEffect = Resources.Load("Over100/UI/UserMoneyEffect") as GameObject;

        GameObject objUIRoot = GameObject.Find("UI Root");
        // transform.parent keeps world scale, so the local scale is reset to 1 after reparenting.
        objPrefab.transform.parent = objUIRoot.transform;
        objPrefab.transform.localScale = new Vector3(1, 1, 1);

        _UIPanel = objPrefab.GetComponent<UIPanel>();

        var _uiWidgets = objPrefab.GetComponentsInChildren<UIWidget>();
        // If no widget is named MoneyWidget, _UIWidget keeps its earlier value, and
        // MoveStorePosition and ResetPosition move that widget.
        UIWidget _UIWidgetCheck = Array.Find(_uiWidgets, a => a.name.Equals("MoneyWidget"));
        if (_UIWidgetCheck != null)
        {
            _UIWidget = _UIWidgetCheck;
        }
        
        var _uiLabels = objPrefab.GetComponentsInChildren<UILabel>();
        // Names must match exactly. Children with other names are ignored, and if two share a name
        // the later one found wins.
        foreach (var uiLabel in _uiLabels)
        {
            if (uiLabel.name.Equals("CoinCount"))
            {
                labelCoinCount = uiLabel;
            }
            else if (uiLabel.name.Equals("GemCount"))
            {
                labelGemCount = uiLabel;
            }
            else if (uiLabel.name.Equals("TiaraCount"))
            {
                labelTiaraCount = uiLabel;
            }
            else if (uiLabel.name.Equals("EnergyCount"))
            {
                labelEnergyCount = uiLabel;
            }
            else if (uiLabel.name.Equals("RefreshTime"))
            {
                labelRefreshTime = uiLabel;
            }
        }
        // Takes the first progress bar found among the children and starts it empty.
        progressbarEnergy = objPrefab.GetComponentInChildren<UIProgressBar>();
        progressbarEnergy.value = 0;

        var _uiButtons = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (var button in _uiButtons)
        {
            if (button.name.Equals("Coin"))
            {
                button.onClick.Add(new EventDelegate(this.ClickCoin));
            }
            else if (button.name.Equals("Gem"))
            {
                button.onClick.Add(new EventDelegate(this.ClickGem));
            }
            else if (button.name.Equals("Energy"))
            {
                button.onClick.Add(new EventDelegate(this.ClickEnergy));
            }
            else if (button.name.Equals("Tiara"))
            {
                button.onClick.Add(new EventDelegate(this.ClickTiara));
            }
        }


        var skaniObjs = objPrefab.GetComponentsInChildren<SkeletonAnimation>();
        foreach (var skaniObj in skaniObjs)
        {
            if (skaniObj.name.Equals("EnergySpine"))
            {
                skaniEnergy = skaniObj;
                // The energy icon changes skin between normal and free in SetEnergyRefreshTime, so
                // it starts on normal.
                skaniEnergy.skeleton.SetSkin("normal");
                // SetEnergyAnimation only changes the track when the requested motion differs from
                // the stored one.
                SetEnergyAnimation(ENERGY_MOTION.wait);
            }
            else if (skaniObj.name.Equals("CoinSpine"))
            {
                skaniCoin = skaniObj;
                skaniCoin.skeleton.SetToSetupPose();
                skaniCoin.state.SetAnimation(0, "0_wait", true);
            }
            else if (skaniObj.name.Equals("GemSpine"))
            {
                skaniGem = skaniObj;
                skaniGem.skeleton.SetToSetupPose();
                skaniGem.state.SetAnimation(0, "0_wait", true);
            }
            else if (skaniObj.name.Equals("TiaraSpine"))
            {
                skaniTiara = skaniObj;
                skaniTiara.skeleton.SetToSetupPose();
                skaniTiara.state.SetAnimation(0, "0_wait", true);
            }
        }

        var sprites = objPrefab.GetComponentsInChildren<UISprite>();
        foreach (var sprite in sprites)
        {
            if (sprite.name.Equals("EnergyBg"))
            {
                sprEnergyBg = sprite;
            }
            else if (sprite.name.Equals("GemBg"))
            {
                sprGemBg = sprite;
            }
            else if (sprite.name.Equals("CoinBg"))
            {
                sprCoinBg = sprite;
            }
            else if (sprite.name.Equals("TiaraBg"))
            {
                sprTiaraBg = sprite;
            }
            else if (sprite.name.Equals("TimeBg"))
            {
                sprEnergyTime = sprite;
            }
            else if (sprite.name.Equals("FreeIcon"))
            {
                sprFree = sprite;
            }
        }

        // Each label and its rolling counter start at the same user value, so nothing rolls right
        // after Init.
        SetEnergyCount(ModelManager.Instance.GetUserData().Energy);
        _NumberEnergy.Init(ModelManager.Instance.GetUserData().Energy);

        SetCoinCount(ModelManager.Instance.GetUserData().Coin);
        _NumberCoin.Init(ModelManager.Instance.GetUserData().Coin);

        SetGemCount(ModelManager.Instance.GetUserData().Gem);
        _NumberGem.Init(ModelManager.Instance.GetUserData().Gem);

        SetTiaraCount(ModelManager.Instance.GetUserData().Tiara);
        _NumberTiara.Init(ModelManager.Instance.GetUserData().Tiara);

        // Needs the FreeIcon, TimeBg and RefreshTime objects found above.
        SetEnergyRefreshTime();

        orderUIPanel = _UIPanel.sortingOrder;
        // Needs a child named EnergySpine. Its renderer order is the one saved for all four icons.
        orderSpineIcon = skaniEnergy.GetComponent<MeshRenderer>().sortingOrder;
    }

    /// <summary>
    /// Does nothing before Init has found the label. The denominator is fixed at 100: for example,
    /// 37 shows "37/100" and fills the bar to 0.37.
    /// </summary>
    public void SetEnergyCount(int Count)
    {
        if (labelEnergyCount == null)
            return;

        curEnergyCount = Count;
        labelEnergyCount.text = Count + "/100";
        progressbarEnergy.value = Count / 100.0f;
    }

    /// <summary>
    /// Has two modes, chosen by IsFreeTime. In free time, the count is hidden, the free icon is
    /// shown and the timer counts down to FreeEnergyTime. Otherwise the count shows and the timer
    /// counts down to EnergyNextChargeTime.
    /// </summary>
    public void SetEnergyRefreshTime()
    {
      
        if (ModelManager.Instance.GetUserData().IsFreeTime)
        {
            sprFree.gameObject.SetActive(true);
            labelEnergyCount.gameObject.SetActive(false);
            sprEnergyTime.gameObject.SetActive(true);

            labelRefreshTime.text = MakeTime(ModelManager.Instance.GetUserData().FreeEnergyTime);
            Vector3 vec = sprEnergyTime.transform.localPosition;
            // MakeTime gives 5 characters when under an hour, such as "05:09", and 8 or more once
            // hours appear, such as "01:02:05". So the timer background shifts to x = -70 only
            // when at least an hour remains.
            if (labelRefreshTime.text.Length > 5)
            {
                vec.x = -70;
            }
            else
            {
                vec.x = 0;
            }
            sprEnergyTime.transform.localPosition = vec;

            skaniEnergy.skeleton.SetSkin("free");
        }
        else
        {
            sprFree.gameObject.SetActive(false);
            labelEnergyCount.gameObject.SetActive(true);
            // Once the charge time has passed and energy is below MaxEnergy, one energy is added
            // and the top bar is asked to roll to the new value. This method runs about once a
            // second, so this path adds at most one energy per call.
            int RemainderTimeFromSecond = global::Extern.GetRemainderTimeFromSecond(ModelManager.Instance.GetUserData().EnergyNextChargeTime);
            if (RemainderTimeFromSecond <= 0 && ModelManager.Instance.GetUserData().Energy < JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy))
            {
                ModelManager.Instance.GetUserData().AddEnergy();
                UpdateUserMoney();
            }
            // Read after the possible AddEnergy, so the countdown uses the charge time as it
            // stands after that call.
            labelRefreshTime.text = MakeTime(ModelManager.Instance.GetUserData().EnergyNextChargeTime);

            int MaxEnegy = JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy);
            // At or above MaxEnergy there is no next charge to count down, so the timer background
            // is hidden. Below MaxEnergy it is shown again.
            if (ModelManager.Instance.GetUserData().Energy >= MaxEnegy)
            {
                sprEnergyTime.gameObject.SetActive(false);
            }
            else
            {
                sprEnergyTime.gameObject.SetActive(true);
            }

            skaniEnergy.skeleton.SetSkin("normal");
        }
    }

    public void SetCoinCount(int Count)
    {
        if (labelCoinCount == null)
            return;

        curCoinCount = Count;
        labelCoinCount.text = Extern.GetByTheThousands(Count);        
    }

    public void SetGemCount(int Count)
    {
        if (labelGemCount == null)
            return;

        curGemCount = Count;
        labelGemCount.text = Extern.GetByTheThousands(Count);
    }

    public void SetTiaraCount(int Count)
    {
        if (labelTiaraCount == null)
            return;

        curTiaraCount = Count;
        labelTiaraCount.text = Extern.GetByTheThousands(Count);
    }

    /// <summary>
    /// Every five seconds of enabled time, one icon may play its idle animation. For example, if
    /// Time.time is 12.345678, then 1234567 % 5 is 2, which matches no case, so nothing plays.
    /// Results 3, 1, 0 and 4 pick energy, coin, gem and tiara.
    /// </summary>
    private void UpdateButtonPlayAnimation()
    {
        // While buttons are disabled, the five-second timer is frozen, not reset.
        if (!isEnabledButton)
            return;

        startButtonEffectAniTime += Time.deltaTime;
        if (startButtonEffectAniTime > 5f)
        {
            startButtonEffectAniTime = 0.0f;
            switch ((int)(Time.time * 100000) % 5)
            {
                case 3:
                    SetEnergyAnimation(ENERGY_MOTION.play);
                    break;
                case 1:
                    SetCoinAnimation("1_play");
                    break;
                case 0:
                    SetGemAnimation("1_play");
                    break;
                case 4:
                    SetTiaraAnimation("1_play");
                    break;
            }
        }
    }

    /// <summary>
    /// The timer resets to 0 instead of subtracting 1, so any time past the second is dropped and
    /// refreshes come at intervals of at least one second.
    /// </summary>
    private void UpdateEnergyRefreshTime()
    {
        refreshDuration += Time.deltaTime;
        if (refreshDuration < 1f)
            return;

        refreshDuration = 0.0f;

        SetEnergyRefreshTime();
    }

    /// <summary>
    /// The motion is stored before the null check, so it is recorded even with no skeleton. After
    /// play or touch, the stored motion stays on that value while the queued wait plays, so asking
    /// for the same motion again returns early until a different one is set.
    /// </summary>
    private void SetEnergyAnimation(ENERGY_MOTION Motion)
    {
        if (_EnergyMotion == Motion)
            return;

        _EnergyMotion = Motion;

        if (skaniEnergy == null)
            return;

        skaniEnergy.skeleton.SetToSetupPose();
        skaniEnergy.state.ClearTrack(0);

        switch (_EnergyMotion)
        {
            case ENERGY_MOTION.wait:
                skaniEnergy.state.SetAnimation(0, "0_wait", true);
                break;
            case ENERGY_MOTION.play:
                skaniEnergy.state.SetAnimation(0, "1_play", true);
                skaniEnergy.state.AddAnimation(0, "0_wait", true, 0);
                break;
            case ENERGY_MOTION.touch:
                skaniEnergy.state.SetAnimation(0, "2_touch", true);
                skaniEnergy.state.AddAnimation(0, "0_wait", true, 0);
                break;
        }
    }

    /// <summary>
    /// Has no same-name guard, unlike energy, so each call restarts the animation once and then
    /// queues a looping wait. The gem and tiara versions below work the same way.
    /// </summary>
    private void SetCoinAnimation(string AniName)
    {
        if (skaniCoin == null)
            return;

        skaniCoin.skeleton.SetToSetupPose();
        skaniCoin.state.ClearTrack(0);
        skaniCoin.state.SetAnimation(0, AniName, false);
        skaniCoin.state.AddAnimation(0, "0_wait", true, 0);
    }

    private void SetGemAnimation(string AniName)
    {
        if (skaniGem == null)
            return;

        skaniGem.skeleton.SetToSetupPose();
        skaniGem.state.ClearTrack(0);
        skaniGem.state.SetAnimation(0, AniName, false);
        skaniGem.state.AddAnimation(0, "0_wait", true, 0);
    }

    private void SetTiaraAnimation(string AniName)
    {
        if (skaniTiara == null)
            return;
        skaniTiara.skeleton.SetToSetupPose();
        skaniTiara.state.ClearTrack(0);
        skaniTiara.state.SetAnimation(0, AniName, false);
        skaniTiara.state.AddAnimation(0, "0_wait", true, 0);
    }
    /// <summary>
    /// For each currency whose shown count differs from user data, the new value is stored as the
    /// roll target. The value SetEnd returns becomes the roll's start, and the icon plays its touch
    /// animation. With RollingAni false, the label is also set to the new value at once. Unchanged
    /// coin, gem and tiara counts still rewrite their labels; an unchanged energy count does not.
    /// </summary>
    public void UpdateUserMoney(bool RollingAni = true)
    {
        var Energy = ModelManager.Instance.GetUserData().Energy;
        if (curEnergyCount != Energy)
        {
            originEnergy = Energy;
            curEnergyCount = _NumberEnergy.SetEnd();
            if (!RollingAni)
            {
                SetEnergyCount(Energy);
            }
            _NumberEnergy.SetStart(curEnergyCount, originEnergy);
            SetEnergyAnimation(ENERGY_MOTION.touch);
        }

        var Coin = ModelManager.Instance.GetUserData().Coin;
        if (curCoinCount != Coin)
        {
            originCoin = Coin;
            curCoinCount = _NumberCoin.SetEnd();
            if (!RollingAni)
            {
                SetCoinCount(Coin);
            }
            _NumberCoin.SetStart(curCoinCount, originCoin);
            SetCoinAnimation("2_touch");
        }
        else
        {
            SetCoinCount(Coin);
        }

        var Gem = ModelManager.Instance.GetUserData().Gem;
        if (curGemCount != Gem)
        {
            originGem = Gem;
            curGemCount = _NumberGem.SetEnd();
            if (!RollingAni)
            {
                SetGemCount(Gem);
            }
            _NumberGem.SetStart(curGemCount, originGem);
            SetGemAnimation("2_touch");
        }
        else
        {
            SetGemCount(Gem);
        }

        var Tiara = ModelManager.Instance.GetUserData().Tiara;
        if (curTiaraCount != Tiara)
        {
            originTiara = Tiara;
            curTiaraCount = _NumberTiara.SetEnd();
            if (!RollingAni)
            {
                SetTiaraCount(Tiara);
            }
            _NumberTiara.SetStart(curTiaraCount, originTiara);
            SetTiaraAnimation("2_touch");
        }
        else
        {
            SetTiaraCount(Tiara);
        }
    }

    /// <summary>
    /// Each active counter steps once per frame. Its float value is cast to int, so the labels show
    /// the truncated value.
    /// </summary>
    private void UpdateNumberAni()
    {
        if (_NumberEnergy.IsUpdate())
        {
            _NumberEnergy.Update();
            SetEnergyCount((int)_NumberEnergy.curNumber);
        }

        if (_NumberCoin.IsUpdate())
        {
            _NumberCoin.Update();
            SetCoinCount((int)_NumberCoin.curNumber);
        }

        if (_NumberGem.IsUpdate())
        {
            _NumberGem.Update();
            SetGemCount((int)_NumberGem.curNumber);
        }

        if (_NumberTiara.IsUpdate())
        {
            _NumberTiara.Update();
            SetTiaraCount((int)_NumberTiara.curNumber);
        }
    }

    /// <summary>
    /// The target is the counter's end value plus the given amount, not user data. For example, if
    /// SetEnd returns 1200, adding 300 rolls the label to 1500.
    /// </summary>
    public void SetCoinNumberAni(int Coin)
    {
        curCoinCount = _NumberCoin.SetEnd();
        originCoin = curCoinCount + Coin;
        _NumberCoin.SetStart(curCoinCount, originCoin);
        SetCoinAnimation("2_touch");
    }
    /// <summary>
    /// Same as SetCoinNumberAni, applied to the tiara counter.
    /// </summary>
    public void SetTiaraNumberAni(int Tiara)
    {
        curTiaraCount = _NumberTiara.SetEnd();
        originTiara = curTiaraCount + Tiara;
        _NumberTiara.SetStart(curTiaraCount, originTiara);
        SetTiaraAnimation("2_touch");
    }
    /// <summary>
    /// Also pauses the idle animation timer in UpdateButtonPlayAnimation.
    /// </summary>
    public void EnableButton(bool isEnable)
    {
        isEnabledButton = isEnable;
    }

    /// <summary>
    /// Checks run in order: buttons enabled, PopupUIManager allows clicks, and an open store only
    /// switches to the energy tab. When a WorldManager exists, it must allow clicks. Only then does
    /// the icon play touch and a new store open on the energy tab. The other three click handlers
    /// follow the same order.
    /// </summary>
    private void ClickEnergy()
    {
        if (!isEnabledButton)
            return;

        if (PopupUIManager.Instance.CanNotClickButton())
            return;

        if (StorePopupBase.IsCreatedInstance())
        {
            StorePopupBase.Instance.ClickEnergyTap();
            return;
        }

        if (WorldManager.IsCreatedInstance())
        {
            if (WorldManager.Instance.m_bEnableClick == false)
                return;
        }
        skaniEnergy.skeleton.SetToSetupPose();
        skaniEnergy.state.SetAnimation(0, "2_touch", false);
        skaniEnergy.state.AddAnimation(0, "0_wait", false, 0);

        StorePopupBase.Instance.Init(StoreTapKind.Energy);
    }

    private void ClickCoin()
    {
        if (!isEnabledButton)
            return;

        if (PopupUIManager.Instance.CanNotClickButton())
            return;

        if (StorePopupBase.IsCreatedInstance())
        {
            StorePopupBase.Instance.ClickCoinTap();
            return;
        }
		if (WorldManager.IsCreatedInstance())
		{
			if (WorldManager.Instance.m_bEnableClick == false)
				return;
		}
		skaniCoin.skeleton.SetToSetupPose();
		skaniCoin.state.SetAnimation(0, "2_touch", false);
		skaniCoin.state.AddAnimation(0, "0_wait", false, 0);
		StorePopupBase.Instance.Init(StoreTapKind.Coin);
    }

    private void ClickGem()
    {
        if (!isEnabledButton)
            return;

        if (PopupUIManager.Instance.CanNotClickButton())
            return;

        if (StorePopupBase.IsCreatedInstance())
        {
            StorePopupBase.Instance.ClickGemTap();
            return;
        }
        if (WorldManager.IsCreatedInstance())
        {
            if (WorldManager.Instance.m_bEnableClick == false)
                return;
        }
        skaniGem.skeleton.SetToSetupPose();
        skaniGem.state.SetAnimation(0, "2_touch", false);
        skaniGem.state.AddAnimation(0, "0_wait", false, 0);

        StorePopupBase.Instance.Init(StoreTapKind.Gem);
    }

    private void ClickTiara()
    {
        if (!isEnabledButton)
            return;

        if (PopupUIManager.Instance.CanNotClickButton())
            return;

        if (StorePopupBase.IsCreatedInstance())
        {
            StorePopupBase.Instance.ClickTiaraTap();
            return;
        }

        if (WorldManager.IsCreatedInstance())
        {
            if (WorldManager.Instance.m_bEnableClick == false)
                return;
        }
        skaniTiara.skeleton.SetToSetupPose();
        skaniTiara.state.SetAnimation(0, "2_touch", false);
        skaniTiara.state.AddAnimation(0, "0_wait", false, 0);

        StorePopupBase.Instance.Init(StoreTapKind.Tiara);
    }

    /// <summary>
    /// Only raises the bar when its panel is not already above Order, so an equal order still
    /// raises. For example, Order 10 gives the panel 11 and the icons 12, so the icons draw over
    /// the panel.
    /// </summary>
    public void UpDrawOrder(int Order)
    {
        if (_UIPanel.sortingOrder > Order)
            return;

        _UIPanel.sortingOrder = Order + 1;
        this.skaniEnergy.GetComponent<MeshRenderer>().sortingOrder = Order + 2;
        this.skaniCoin.GetComponent<MeshRenderer>().sortingOrder = Order + 2;
        this.skaniGem.GetComponent<MeshRenderer>().sortingOrder = Order + 2;
        this.skaniTiara.GetComponent<MeshRenderer>().sortingOrder = Order + 2;
    }

    /// <summary>
    /// Only lowers the bar when its panel is not already below Order. For example, Order 10 gives
    /// the panel 9 and the icons 8.
    /// </summary>
    public void DownDrawOrder(int Order)
    {
        if (_UIPanel.sortingOrder < Order)
            return;

        _UIPanel.sortingOrder = Order - 1;
        this.skaniEnergy.GetComponent<MeshRenderer>().sortingOrder = Order - 2;
        this.skaniCoin.GetComponent<MeshRenderer>().sortingOrder = Order - 2;
        this.skaniGem.GetComponent<MeshRenderer>().sortingOrder = Order - 2;
        this.skaniTiara.GetComponent<MeshRenderer>().sortingOrder = Order - 2;
    }
    /// <summary>
    /// All four icons get the order saved from the energy icon in Init.
    /// </summary>
    public void ResetDrawOrder()
    {
        _UIPanel.sortingOrder = orderUIPanel;
        skaniEnergy.GetComponent<MeshRenderer>().sortingOrder = orderSpineIcon;
        skaniCoin.GetComponent<MeshRenderer>().sortingOrder = orderSpineIcon;
        skaniGem.GetComponent<MeshRenderer>().sortingOrder = orderSpineIcon;
        skaniTiara.GetComponent<MeshRenderer>().sortingOrder = orderSpineIcon;
    }

    /// <summary>
    /// Moves the money widget to (270, 10) and hides the four backgrounds. When a PowerBallManager
    /// exists, the whole bar is also switched on.
    /// </summary>
    public void MoveStorePosition()
    {
        _UIWidget.transform.localPosition = new Vector3(270, 10f, 0);
        sprEnergyBg.gameObject.SetActive(false);
        sprGemBg.gameObject.SetActive(false);
        sprCoinBg.gameObject.SetActive(false);
        sprTiaraBg.gameObject.SetActive(false);
        if (PowerBallManager.IsCreatedInstance())
        {
            objPrefab.gameObject.SetActive(true);
        }
        
    }
    /// <summary>
    /// With IsStore set, the call does nothing while a BeautyShopPopup exists. Otherwise it undoes
    /// MoveStorePosition and switches the bar off when a PowerBallManager exists.
    /// </summary>
    public void ResetPosition(bool IsStore = false)
    {
        if (IsStore && BeautyShopPopup.IsCreatedInstance())
            return;

        _UIWidget.transform.localPosition = new Vector3(0, 0, 0);
        sprEnergyBg.gameObject.SetActive(true);
        sprGemBg.gameObject.SetActive(true);
        sprCoinBg.gameObject.SetActive(true);
        sprTiaraBg.gameObject.SetActive(true);
        if (PowerBallManager.IsCreatedInstance())
        {
            objPrefab.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Resets only the coin counter to the user's coin value; the label keeps its text until the
    /// next SetCoinCount.
    /// </summary>
    public void InitCoinNumberAni()
    {
        _NumberCoin.Init(ModelManager.Instance.GetUserData().Coin);
    }
    /// <summary>
    /// Formats the time left until the given moment, using the largest unit that is at least one.
    /// For example, 3725 seconds gives "01:02:05", 90061 seconds gives "01-01:01:01", and 125
    /// seconds gives "02:05".
    /// </summary>
    public string MakeTime(DateTime time)
    {
        string strTxt = string.Empty;

        TimeSpan timeSpan = time - global::Extern.GetCurTime();

        int timeSeconds = (int)timeSpan.TotalSeconds;
        int gapSec = timeSeconds % 60;
        int timeMinutes = timeSeconds / 60;
        int timeHour = timeMinutes / 60;
        int timeDay = timeHour / 24;

        // The whole-day, whole-hour and remaining-minute checks use the truncated TimeSpan totals,
        // so 59 minutes 59 seconds still uses the minutes-only branch.
        if ((int)timeSpan.TotalDays > 0)
        {
            strTxt += string.Format("{0:00}-", timeDay);
            strTxt += string.Format("{0:00}:", (timeHour % 24));
            strTxt += string.Format("{0:00}:", (timeMinutes % 60));
            strTxt += string.Format("{0:00}", gapSec);
        }
        else if ((int)timeSpan.TotalHours > 0)
        {
            strTxt += string.Format("{0:00}:", (timeHour % 24));
            strTxt += string.Format("{0:00}:", (timeMinutes % 60));
            strTxt += string.Format("{0:00}", gapSec);
        }
        else
        {
            strTxt += string.Format("{0:00}:", (timeMinutes % 60));
            strTxt += string.Format("{0:00}", gapSec);
        }

        return strTxt;
    }
}
