/*
 * Drives a drink fridge's Spine animation. InitBeerFrige places the fridge, picks a skin and
 * starts a looping lock or wait motion depending on the unlock flag. ClickBeerFrige, when
 * unlocked, plays the open motion, asks the Mexican shop to spawn an item, and hangs a callback on
 * that item so the door returns to waiting when the item reports back.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using SMS.Game;

	/// <summary>
	/// 飲み物の冷蔵庫クラス
	/// </summary>
	public class BeerFrige : MonoBehaviour {

  SkeletonAnimation m_Ani;                    // 冷蔵庫のアニメーション
  BEER_FRIGE_MOTION m_CurMotion;              // 現在のビアフリッジのモーション
  bool m_Open;                                // 解放フラグ


  /// <summary>
  /// ビアフリッジの初期化
  /// </summary>
  /// <param name="open">解放フラグ</param>
  public void InitBeerFrige(bool open) {

    // 開放フラグのセット
    m_Open = open;

    // 名前のセット
    name = "BeerFrige";

    // 表示位置の調整
    gameObject.transform.position = new Vector3(-985f, -541f, -140f);

    // アニメーションの取得
    m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

    // When unlocked, the price level of "S_8020" becomes the skin name, so each level needs a
    // matching skin in the skeleton data; a locked fridge always uses skin "1".
    int lv = ModelManager.Instance.GetItemData().GetPriceLv("S_8020");

    // 初期表示モーションのセット
    if (m_Open) {
      m_Ani.skeleton.SetSkin(lv.ToString());
      SetBeerFrigeMotion(BEER_FRIGE_MOTION.WAIT);
    } else {
      m_Ani.skeleton.SetSkin("1");
      SetBeerFrigeMotion(BEER_FRIGE_MOTION.LOCK);
    }

    MyAssetBundle.ChangeShader(gameObject);

  }


  /// <summary>
  /// モーションのセット
  /// </summary>
  /// <param name="motion">モーション</param>
  void SetBeerFrigeMotion(BEER_FRIGE_MOTION motion) {

    // Resetting to the setup pose clears bones and slots left over from the previous animation
    // before the new one starts.
    m_Ani.skeleton.SetToSetupPose();

    m_CurMotion = motion;

    switch (m_CurMotion) {
      case BEER_FRIGE_MOTION.LOCK:

        m_Ani.state.SetAnimation(0, "0_lock", true);
        break;

      case BEER_FRIGE_MOTION.WAIT:

        m_Ani.state.SetAnimation(0, "1_wait", true);
        break;

      case BEER_FRIGE_MOTION.OPEN:
        m_Ani.state.SetAnimation(0, "2_open", true);
        break;

    }

  }



  /// <summary>
  /// クリック開始
  /// </summary>
  public void ClickBeerFrige() {

    // A locked fridge ignores clicks, so no item is spawned.
    if (!m_Open) {
      return;
    }

    SetBeerFrigeMotion(BEER_FRIGE_MOTION.OPEN);
    GameObject obj = ThemeManager.Instance.m_MexicanShop.CreateStuffFromBeerFrige("S_8020" );

    MyCallBack callback = obj.AddComponent<MyCallBack>();
    // The door stays in OPEN until the spawned object's MyCallBack fires.
    callback.SetCallBack(CloseBeerFrigeDoor);
  }


  /// <summary>
  /// 冷蔵庫扉を閉じる
  /// </summary>
  /// <param name="str">メッセージ</param>
  void CloseBeerFrigeDoor(string str) {


    // The message is ignored, so whatever the item reports, the door goes back to the looping wait
    // motion.
    SetBeerFrigeMotion(BEER_FRIGE_MOTION.WAIT);
  }


  /// <summary>
  /// ビアフリッジのモーション
  /// </summary>
  enum BEER_FRIGE_MOTION {
    NONE = 0,
    LOCK = 1,
    WAIT = 2,
    OPEN = 3,
  }

}
