/*
 * Draws an upgrade level as a row of up to seven slot sprites, shifting the row left as the
 * maximum level grows so that rows of 1 to 7 slots each get their own position.
 */
using UnityEngine;

public class UpgradeSlotCtrl : MonoBehaviour {
	//表示
	UISprite[] m_sprSlot = new UISprite[7];

	//------------------------------------------------------------------------
	//初期化
	//------------------------------------------------------------------------
	public void InitData(UPGRADE_CELL_INFOMATION Info){
		//browse sprite
		for (int i = 0; i < m_sprSlot.Length ; ++i) {
			if( null == m_sprSlot[i] )
			{
				// Slots are looked up by the child names Sprite_0 to Sprite_6 and cached, so later
				// calls skip the search.
				m_sprSlot[i] = transform.Find( "Sprite_"+i).gameObject.GetComponent<UISprite>();
			}

		}

		//表示位置の設定
		if (Info.MaxLv == 7) {
			transform.localPosition = new Vector3(16f,263.2f,0);
		}else if (Info.MaxLv == 6) {
			transform.localPosition = new Vector3(35f,263.2f,0);
		}else if (Info.MaxLv == 5) {
			transform.localPosition = new Vector3(61f,263.2f,0);
		}else if (Info.MaxLv == 4) {
			transform.localPosition = new Vector3(85f,263.2f,0);
		}else if (Info.MaxLv == 3) {
			transform.localPosition = new Vector3(107f,263.2f,0);
		}else if (Info.MaxLv == 2) {
			transform.localPosition = new Vector3(128f,263.2f,0);
		}else{
			transform.localPosition = new Vector3(154f,263.2f,0);
		}

		//lv 分表示または非表示にする
		for (int i = 0; i < m_sprSlot.Length; ++i) {
			// Example: MaxLv 5 and Lv 2 give slots 0-1 "up", slots 2-4 "up2" and slots 5-6 hidden.
			if (i >= Info.MaxLv) {
				//max 以上は非表示
				m_sprSlot[i].gameObject.SetActive( false);
			} else if (i >= Info.Lv) {
				m_sprSlot[i].spriteName = "up2";
			} else {
				m_sprSlot [i].spriteName = "up";
			}
		}
	}
}
