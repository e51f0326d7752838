/*
 * Draws an immediate-mode debug screen for sending any command as a JSON request and viewing the
 * reply. The left column lists every Cmds value. Clicking one loads dummy fields from ModelManager
 * into editable text fields, SEND builds a Request from them, and ResponsDone stores the reply
 * text for the right column. Layout rectangles are computed in Init and recomputed whenever the
 * camera's visible world corners change.
 */
using UnityEngine;
using SimpleJSON;
using System.Linq;
using System.Collections.Generic;

public class TestUI : MonoBehaviour {
	private GameObject MainCamera;
	ModelManager m_Model;
	private Vector2 scrollCmdVector = Vector2.zero;
	private Vector2 scrollPacketVector = Vector2.zero;
	private Vector2 scrollResponseVector = Vector2.zero;
	private List<Cmds> m_Buttons = new List<Cmds>();
	private Cmds m_Cmd;
	private Dictionary<string, string> m_PacketData = new Dictionary<string, string>();
	private List<string> m_PacketFields; 

	private float _BtnDefaultLeft = 5f;
	private float _BtnDefaultTop = 5f;
	private float _BtnWidth = 150f;
	private float _BtnHeight = 30f;
	private Rect _ScrollCmdViewSize;
	private Rect _ScrollCmdBodySize;

	private Rect _ScrollPacketViewSize;
	private Rect _ScrollPacketBodySize;
	private float _LabelTop = 5f;
	private float _LabelLeft = 0f;
	private float _LabelWidth = 150f;
	private float _LabelHight = 30f;
	private float _TextFieldWidth = 300f;

	private Rect _ScrollResponseViewSize;
	private Rect _ScrollResponseBodySize;
	private string m_RecvData = "";
	private Vector3 initialVectorBottomLeft;
	private Vector3 initialVectorTopRight;
	private Vector3 UpdatedVectorBottomLeft;
	private Vector3 UpdatedVectorTopRight;

	// Use this for initialization
	void Start () {
		MainCamera = GameObject.Find ("Main Camera");
		initialVectorBottomLeft = MainCamera.GetComponent<Camera>().ScreenToWorldPoint (new Vector3 (0, 0, 30f));
		initialVectorTopRight = MainCamera.GetComponent<Camera>().ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 30f));

		m_Model = ModelManager.GetInstance ();	
		Init ();
	}
	
	// Update is called once per frame
	void Update () {
		// Comparing the world-space screen corners at depth 30 each frame catches screen resizes
		// and camera moves, after which Init rebuilds the rectangles that depend on Screen.height.
		UpdatedVectorBottomLeft = MainCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, 0, 30f));
		UpdatedVectorTopRight = MainCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 30f));

		if (initialVectorBottomLeft != UpdatedVectorBottomLeft || initialVectorTopRight != UpdatedVectorTopRight) {
			initialVectorBottomLeft = UpdatedVectorBottomLeft;
			initialVectorTopRight = UpdatedVectorTopRight;
			Init ();
		}
	}

	void Init() {
		m_Buttons = GetPacketList ();
		_ScrollCmdViewSize = new Rect (10f, 10f, 200, Screen.height-20);
		// The body height fits every button plus top padding: 10 commands give 10 * (30 + 5) + 5 =
		// 355, and the view scrolls once that exceeds the view height.
		_ScrollCmdBodySize = new Rect (0, 0, 160, m_Buttons.Count*(_BtnHeight+_BtnDefaultTop)+_BtnDefaultTop);

		_ScrollPacketViewSize = new Rect (220, 10, 470, Screen.height-70);

		_ScrollResponseViewSize = new Rect (700, 10, 700, Screen.height-20);
		_ScrollResponseBodySize = new Rect (700, 10, 700, Screen.height-20);

	}

	public List<Cmds> GetPacketList() {
		List<Cmds> l = new List<Cmds> ();
		foreach(Cmds cmd in System.Enum.GetValues(typeof(Cmds))) {
			l.Add(cmd);			
		}
		return l;
	}

	private void OnGUI() {
		scrollCmdVector = GUI.BeginScrollView (_ScrollCmdViewSize, scrollCmdVector, _ScrollCmdBodySize);
		for (int i=0; i<m_Buttons.Count; i++) {
			float tempY = (_BtnHeight + _BtnDefaultTop)*i;
			// Each button is labelled with the command's numeric value, a colon and its enum name.
			if(GUI.Button(new Rect(_BtnDefaultLeft, tempY, _BtnWidth, _BtnHeight), ((int)m_Buttons[i]).ToString() + ": " + m_Buttons[i].ToString())) {
				m_Cmd = m_Buttons[i];
				this.PreviewPacketData(m_Buttons[i]);
			}
		}
		GUI.EndScrollView ();

		// The field panel and SEND button appear only after a command with at least one dummy
		// field has been chosen, so m_Cmd is already set when SEND is pressed.
		if (m_PacketData.Count > 0) {
			_ScrollPacketBodySize = new Rect (0, 0, 400, (_LabelHight + _LabelTop) * m_PacketData.Count);
			scrollPacketVector = GUI.BeginScrollView (_ScrollPacketViewSize, scrollPacketVector, _ScrollPacketBodySize);
			int i = 0;
			// Looping over the separate key list instead of the dictionary lets each TextField
			// result be written back into m_PacketData during the loop; the third field sits at y
			// = (30 + 5) * 2 = 70.
			foreach (string filed in m_PacketFields) {
				float tempY = (_LabelHight + _LabelTop) * i;
				GUI.Label (new Rect (_LabelLeft, tempY, _LabelWidth, _LabelHight), filed);
				m_PacketData [filed] = GUI.TextField (new Rect (_LabelLeft + _LabelWidth, tempY, _TextFieldWidth, _LabelHight), m_PacketData [filed]);
				i++;
			}
			GUI.EndScrollView ();
			
			if (GUI.Button (new Rect (220, Screen.height - 50, 470, 40), "SEND")) {
				this.MakePacket ();
			}
		}
		scrollResponseVector = GUI.BeginScrollView (_ScrollResponseViewSize, scrollResponseVector, _ScrollResponseBodySize);
		if (m_RecvData != "") {			
			GUI.TextArea (_ScrollResponseBodySize, m_RecvData);
		}
		GUI.EndScrollView ();
	}

	private void PreviewPacketData(Cmds cmd) {
		m_PacketData = m_Model.GetPacketDummy (cmd);
		m_PacketFields = m_PacketData.Keys.ToList ();
	}

	private void MakePacket () {
		GameObject packet = new GameObject ("Request");
		Request request = packet.AddComponent<Request> ();

		foreach (KeyValuePair<string, string> pair in m_PacketData) {
			// Each field is sent as a string, with the value passed first and the key second.
			request.JsonInsertString(pair.Value, pair.Key);
		}

		request.DoneFun = ResponsDone;
		request.JsonAsk (m_Cmd, false);
	}

	private void ResponsDone(JSONNode node, Errors error){
		// The reply replaces any earlier one, and the text area stays hidden while m_RecvData is
		// empty.
		m_RecvData = node.ToString ();
	}
}
