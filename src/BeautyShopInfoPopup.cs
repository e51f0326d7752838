/*
 * Shows a single beauty-shop info popup built from an asset-bundle prefab, with a localized title
 * and three explanation labels, and removes it when its button is clicked. Init must run first. It
 * registers this object with PopupUIManager, builds the prefab through CreatePopup, then finds the
 * "Back" widget and plays the grow-edge open animation on it. ClickClose unregisters the object,
 * plays the matching close animation on that same widget and names Release, which destroys both
 * the prefab instance and this host object.
 */
using UnityEngine;

public class BeautyShopInfoPopup : MonoBehaviour {

	//シングルトン
	private static BeautyShopInfoPopup _instance = null;
	public static BeautyShopInfoPopup Instance{
		get{
			// Unity's bool conversion treats a destroyed component as false, so a stale static
			// reference is replaced by a scene search or, failing that, by a new host object.
			if( _instance == false){
				_instance = (BeautyShopInfoPopup)FindObjectOfType(typeof(BeautyShopInfoPopup));
				if( _instance == false ){
					GameObject obj = new GameObject("BeautyShopInfoPopup");
					_instance = obj.AddComponent(typeof(BeautyShopInfoPopup)) as BeautyShopInfoPopup;
				}
			}
			return _instance;
		}
	}
	
	void OnDestroy(){
		_instance = null;
	}

	public void Init() {
		PopupUIManager.Instance.AddPopup(gameObject);

		CreatePopup();

		// ClickClose needs widgetBg, which is only set here when a widget named "Back" exists.
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();	//すべての子オブジェクトのUIWidget取得
		foreach(UIWidget widget in widgets){
			if( widget.name.Equals("Back")){
				widgetBg = widget;
				PopupUIManager.Instance.StartOpenShow_GrowEdge( widgetBg.gameObject, null, string.Empty);
				break;
			}
		}
	}
	
	private GameObject objPrefab;

	private UIWidget widgetBg;

	void CreatePopup(){
		objPrefab = Instantiate(MyAssetBundle.LoadPrefab("beautyshop", "BeautyShopInfoPopup")) as GameObject;

		MyAssetBundle.ChangeShader (objPrefab);


		GameObject objUIRoot = GameObject.Find ("UI Root");
		
		// Assigning transform.parent keeps the world scale, so the local scale is reset to 1
		// afterwards.
		objPrefab.transform.parent = objUIRoot.transform;
		objPrefab.transform.localScale = new Vector3( 1, 1, 1);

		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();	//すべての子オブジェクトのUILabel取得
		foreach(UILabel label in labels){
			// The title matches any label whose name contains "TitleText", while the explanation
			// labels need exact names.
			if( label.name.Contains("TitleText")){

				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg( "BEAUTYSHOP_TITLE");

			}else if( label.name.Equals( "ShopExplain") ){
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg( "BEAUTY_SALON_EXPLANATION1" );
				
			}else if( label.name.Equals( "EffectExplain") ){
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg( "BEAUTY_SALON_EXPLANATION2" );
				
			}else if( label.name.Equals( "GetExplain") ){
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg( "BEAUTY_SALON_EXPLANATION3" );
			}
		}


		UIButton button = objPrefab.GetComponentInChildren<UIButton>();
		// Only the first UIButton found in the prefab gets the close handler.
		button.onClick.Add(new EventDelegate(ClickClose));
	}

	void ClickClose() {
		PopupUIManager.Instance.RemoveObject (gameObject);
		// "Release" is passed by name together with this object, and Release is where the prefab
		// and the host object are destroyed.
		PopupUIManager.Instance.StartCloseShow_GrowEdge (widgetBg.gameObject, gameObject, "Release");

		Sound.Play( SND.SELECT_BT_SND);
	}

	private void Release(){
		Destroy (objPrefab);
		Destroy (gameObject);
	}
}
