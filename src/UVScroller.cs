/*
 * Animates the material floats _UAdd and _VAdd linearly from their start to end values over
 * duration seconds, with optional delays and looping. Awake takes the Renderer's material
 * instance, or else copies a UITexture's material and hooks its onRender callback to push the
 * current values. Play restarts the PlayImpl coroutine, which calls Reset, advances the values
 * each frame and writes them to the cached material. elapsed_time also acts as a state flag: it is
 * set to -1 when a run ends, and the onRender callback then stops writing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UVScroller : MonoBehaviour {
	public float duration = 2.0f;
	public float start_value_u = 0;
	public float end_value_u = 1.0f;
	public float start_value_v = 0;
	public float end_value_v = 1.0f;
	public float start_delay = 0.0f;
	public float end_delay = 0.0f;

	public bool ignoreTimeScale = false;
	public bool is_loop = false;

	private Material cachedMat;

	private string U_NAME = "_UAdd";
	private string V_NAME = "_VAdd";

	private int mat_idx;

	private float elapsed_time;
	private float elapsed_u;
	private float elapsed_v;

	private Coroutine routine;
	
	// Use this for initialization
	void Awake () {


		Renderer renderer = GetComponent<Renderer> ();
		if (renderer != null) {
			cachedMat = renderer.material;
		}

		// Without a Renderer material, a UITexture on the same object is required; its material is
		// replaced with a copy.
		if (cachedMat == null) {
			UITexture uiTexture = gameObject.GetComponent<UITexture> ();

			Material temp = uiTexture.material;
			uiTexture.material = new Material (temp);
			
			uiTexture.onRender += (mat) => 
			{
				// A negative elapsed_time marks a finished run, so the last values written stay in
				// place.
				if(elapsed_time >= 0)
				{
					mat.SetFloat(U_NAME, elapsed_u);
					mat.SetFloat(V_NAME, elapsed_v);
				}
			};
		}
	
		Play ();
	}

	public void OnRenderCallback(Material mat)
	{
	}

	public void Play()
	{
		if (routine != null) {
			StopCoroutine (routine);
		}

		routine = StartCoroutine (PlayImpl ());
	}

	public void Reset()
	{
		if (routine != null) {
			StopCoroutine (routine);
		}

		elapsed_u = this.start_value_u;
		elapsed_v = this.start_value_v;

		elapsed_time = 0;

		if (cachedMat != null) {
			cachedMat.SetFloat (U_NAME, elapsed_u);
			cachedMat.SetFloat (V_NAME, elapsed_v);
		}
	}

	IEnumerator PlayImpl()
	{
		Reset ();

		// Rate per second: with start 0, end 1 and duration 2, the offset grows by 0.5 each
		// second.
		float add_time_u = (end_value_u - start_value_u) / duration;
		float add_time_v = (end_value_v - start_value_v) / duration;

		// The start delay uses scaled time even when ignoreTimeScale is set.
		yield return new WaitForSeconds (start_delay);
		float delta = !ignoreTimeScale ? Time.deltaTime : Time.unscaledDeltaTime  ;
		// The last frame can step past duration, so the final offset can overshoot the end value
		// by up to one frame's rate times delta.
		while (elapsed_time <= duration) 
		{
			delta = !ignoreTimeScale ? Time.deltaTime : Time.unscaledDeltaTime;
			elapsed_time += delta;
			elapsed_u += delta * add_time_u;
			elapsed_v += delta * add_time_v;

			if(cachedMat != null)
			{
				cachedMat.SetFloat(U_NAME, elapsed_u);
				cachedMat.SetFloat(V_NAME, elapsed_v);
			}

			yield return null;
		}

		elapsed_time = -1.0f;

		// After end_delay, Play stops this routine and starts a new one, which Reset returns to
		// the start values.
		if(is_loop)
		{
			yield return new WaitForSeconds (end_delay);
			Play();
		}
	}
}
