/*
 * Downloads an image from a URL into a UITexture, with a loading indicator prefab placed under
 * that texture while the request runs. SetInfoFromUrl records the target, spawns the indicator and
 * calls SetPicture, which starts the DownLoadPhoto coroutine. The coroutine polls the request each
 * frame, assigns the texture on success and removes the indicator either way. m_DownLoad tracks
 * progress: 0 idle, 1 downloading, 2 done.
 */
using UnityEngine;
using System.Collections;

public class Photo : MonoBehaviour {
	//-----------------------------------------------------------------------------
	private UITexture	m_Photo;
	private int			m_DownLoad = 0;
	private string		m_ImgUrl;
	private int			m_Layer = 0;
	private GameObject	m_Loading = null;
	//-----------------------------------------------------------------------------
	public void SetInfoFromUrl(string url, UITexture texture, int layer) {
		if (url.Length <= 0) return;

		m_Layer = layer;
		Loading(texture.gameObject);
		m_ImgUrl = url;
		m_Photo = texture;

		if (m_ImgUrl.Length <= 0) {
			m_DownLoad = 2;
		} else {
			m_DownLoad = 0;
		}
		
		SetPicture();
	}
	//-----------------------------------------------------------------------------
	public void SetPicture() {
		// Once a texture has arrived, further calls do nothing; after a failed download the state
		// stays 1, so calling again starts a new request.
		if (m_DownLoad == 2) {
			return;
		}
		m_DownLoad = 1;
		StartCoroutine("DownLoadPhoto");
	}
	//-----------------------------------------------------------------------------
	IEnumerator DownLoadPhoto() {
		WWW www = new WWW (m_ImgUrl);

		do {
			yield return null;
		} while (!www.isDone);

		if (string.IsNullOrEmpty(www.error)) {
			m_DownLoad = 2;
			m_Photo.mainTexture = www.texture;
		}

		DeleteLoading();
		www.Dispose();
	}
	//-----------------------------------------------------------------------------
	void Loading(GameObject obj) {
		if (m_Loading == null) {
			m_Loading = Instantiate(Resources.Load ("Prefabs/Indicate/PictureIndicate")) as GameObject;
			// 親子関係を絶対座標を維持
			m_Loading.transform.parent = obj.transform;
			m_Loading.transform.localPosition = new Vector3(0, 0,-1.0f);
			m_Loading.transform.localScale = new Vector3(1, 1, 1);
			m_Loading.layer = m_Layer;
		}
	}
	//-----------------------------------------------------------------------------
	void DeleteLoading() {
		Destroy(m_Loading);
	}
	//-----------------------------------------------------------------------------
}
