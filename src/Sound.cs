/*
 * Plays one sound prefab through its own temporary GameObject. The static Play checks the music or
 * sound setting, creates a GameObject named "Sound", adds this component and calls PlayOn. PlayOn
 * instantiates the prefab from Resources or an asset bundle as a child and caches its AudioSource
 * and starting volume. Update then destroys both objects once the source stops playing in the PLAY
 * state. Pause, Resume, SetVolume and Speed act on the cached source while it lives.
 */
using UnityEngine;

/// <summary>
/// サウンド.
/// </summary>
public class Sound : MonoBehaviour {
	//-----------------------------------------------------------------------------
	private GameObject 		m_SndObj;
	private AudioSource 	m_Audio;
	private SOUND_STAGE 	m_State;
	private float m_Volume;
    private float m_Time;
    //-----------------------------------------------------------------------------
    public void PlayOn(string prefab, GameObject parent, bool ranking)
    {
        var prefabObj = (GameObject)Resources.Load("Sound/" + prefab);
        if (prefabObj == null)
        {
            if (ranking)
                prefabObj = MyAssetBundle.LoadPrefab("ranking", prefab);
			else
            	prefabObj = MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), prefab);
        }
        if (prefabObj == null)
        {
            return;
        }
        if (prefabObj)
        {
            m_SndObj = Instantiate(prefabObj) as GameObject;
            m_SndObj.transform.parent = parent.transform;
            parent.name = prefab;
            m_Audio = m_SndObj.GetComponent<AudioSource>();
			m_State = SOUND_STAGE.PLAY;
			// The prefab's own volume is the 100% reference for SetVolume, so 0.5 on a source
			// authored at 0.8 gives 0.4.
			m_Volume = m_Audio.volume;
			m_Time = 0;
        }
    }

	//-----------------------------------------------------------------------------
	void Update() {
		m_Time += Time.deltaTime;

        // For the first second after PlayOn, a stopped source is not treated as finished.
        if ( m_Time <= 1.0f)
        {
            return;
        }

		if (m_SndObj == null) {
			return;
		}
		if (m_Audio == null) {
			return;
		}

		// A paused sound has state PAUSE, so it survives here until Resume.
		if (m_Audio.isPlaying == false && m_State == SOUND_STAGE.PLAY) {
			Stop();
		}
	}

	//-----------------------------------------------------------------------------
	public static Sound Play(SND idx, bool bgm = false, bool ranking = false) {
		Sound snd = null;
		// Returns null when the matching setting is 0, so callers must check the result.
		if (CheckPlay(idx, bgm)) {
			var go = new GameObject("Sound");
			snd = go.AddComponent<Sound>();
            snd.PlayOn(idx.ToString(), go, ranking);
		}
		return snd;
	}
	//-----------------------------------------------------------------------------
	public void SetVolume(float percent) {
		if (m_Audio != null) {
			float Volume = m_Volume * percent;
			m_Audio.volume = Volume;
		}
	}
	//-----------------------------------------------------------------------------
	public void Stop() {
		// The state check keeps a second Stop from destroying again.
		if (m_State != SOUND_STAGE.STOP) {
			m_State = SOUND_STAGE.STOP;
			Destroy (m_SndObj);
			Destroy (this.gameObject);
		}
	}
	//-----------------------------------------------------------------------------
	public void Pause() {
		if (m_Audio != null) {
			m_State = SOUND_STAGE.PAUSE;
			m_Audio.Pause();
		}
	}
	//-----------------------------------------------------------------------------
	public void Resume() {
		if (m_Audio != null) {
			m_State = SOUND_STAGE.PLAY;
			m_Audio.UnPause();
		}
	}
	//-----------------------------------------------------------------------------
	static bool CheckPlay(SND idx, bool bgm) {
		if (bgm) {
			if (GameSetting.Instance.Music == 0) return false;
		} else {
			if (GameSetting.Instance.Sound == 0) return false;
		}
		return true;
	}
	//-----------------------------------------------------------------------------
	public void Speed(float speed) {
		m_Audio.pitch = speed;
	}
	//-----------------------------------------------------------------------------
}
