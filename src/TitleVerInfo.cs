/*
 * On start, writes "V." plus GameSetting.VERSION into the Label_version label under this object.
 */
using UnityEngine;

public class TitleVerInfo : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
		UILabel uilabel = transform.Find("Container/Anchor/Label_version").gameObject.GetComponent<UILabel>();
		uilabel.text = "V." + GameSetting.VERSION;
	}
}
