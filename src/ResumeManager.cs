using UnityEngine;

public class ResumeManager : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		// Any resume returns to the title scene, which redoes login and loading.
		Extern.UIRootChange_WebGl();
		Extern.GoTitleScene();
	}
}
