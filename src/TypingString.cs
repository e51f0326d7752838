/*
 * Reveals a string one step at a time for a caller that polls GetTypingString. SetOrgString or
 * AddString supplies the text, and Update advances the visible length m_Len once every
 * m_TypingTime seconds. GetTypingString returns the prefix of that length and sets the done flag
 * once m_Len runs past the end. SetDoneTyping jumps straight to the full text.
 */
using UnityEngine;

/// <summary>
/// 文字を順次表示するやつ.
/// </summary>
public class TypingString : MonoBehaviour {
	//-----------------------------------------------------------------------------
	private string m_OrgStr = string.Empty;
	private int m_Len;
	private float m_DeltaTime;
	private float m_TypingTime;
	private bool m_IsDoneTyping;			// 全部書いた
	//-----------------------------------------------------------------------------
	const float SPEED = 0.1f;
	//-----------------------------------------------------------------------------
	void Update(){
		if(m_IsDoneTyping) return;

		m_DeltaTime += Time.deltaTime;
		if(m_DeltaTime >= m_TypingTime) {
			// The timer restarts at zero rather than carrying the overshoot, so each step takes at
			// least m_TypingTime.
			m_DeltaTime = 0;
			m_Len++;

			if(m_OrgStr.Length <= m_Len) return;
			// A '[' pulls the length on to the next ']', so a bracketed run appears at once: for
			// "ab[c]d" the third step shows "ab[c]".
			if( m_OrgStr.Substring(m_Len-1,1).Equals("[") ) {
				while(true) {
					m_Len++;
					if( m_OrgStr.Substring(m_Len-1,1).Equals("]") ){
						break;
					}
				}
			}

		}
	}
	//-----------------------------------------------------------------------------
	public void DeleteTypingString() {
		Destroy(this.gameObject);
	}
	//-----------------------------------------------------------------------------
	public void SetTime(float time) {
		m_TypingTime = time;
	}
	//-----------------------------------------------------------------------------
	public void SetOrgString( string str, bool doneTyping = false) {
		m_IsDoneTyping = doneTyping;
		m_OrgStr = str;
		m_Len = 0;
		m_TypingTime = SPEED;

		if(m_IsDoneTyping) {
			SetDoneTyping();
		}
	}
	//-----------------------------------------------------------------------------
	public void AddString( string str, bool doneTyping = false) {
		m_IsDoneTyping = doneTyping;
		// The visible length is kept, so typing continues into the appended text after a joining
		// space.
		m_OrgStr = m_OrgStr + " " + str;

		if(m_IsDoneTyping) {
			SetDoneTyping();
		}
	}
	//-----------------------------------------------------------------------------
	public string GetTypingString() {
		string ret = string.Empty;
		if( m_OrgStr.Length >= m_Len ) {
			ret = m_OrgStr.Substring(0, m_Len);
		} else {
			// Reached one step after the full text appears, once m_Len exceeds the length.
			m_IsDoneTyping = true;
			ret = m_OrgStr;
		}
		return ret;
	}
	//-----------------------------------------------------------------------------
	public bool IsDoneTyping() {
		return m_IsDoneTyping;
	}
	//-----------------------------------------------------------------------------
	public void SetDoneTyping() {
		m_Len = m_OrgStr.Length;
	}
	//-----------------------------------------------------------------------------
	public void StartTyping() {
		m_IsDoneTyping = false;
	}
	//-----------------------------------------------------------------------------
}
