// Stands in for iTween: MoveTo and ScaleBy tweens on the frame clock (Time.deltaTime), with the Hashtable
// keys the game passes: x, y, z, time (seconds, default 1), easetype (default: an exponential ease-out),
// islocal, oncomplete, oncompletetarget (default: the moved object) and oncompleteparams. At the end the
// object stands at the target and the oncomplete message goes to the target with oncompleteparams. A new
// tween of the same kind on an object replaces the one running there. Pause/Resume stop and restart the
// tweens on an object.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutCubic }

	enum Kind { Move, Scale }

	Kind kind;
	Hashtable args;
	float duration;
	float elapsed;
	bool started;
	bool done;
	Vector3 from, to;

	/// <summary>Moves the object to the x, y, z given (axes not given stay), in local space when islocal is true.</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }

	/// <summary>Multiplies the object's local scale by the x, y, z given (1 for axes not given).</summary>
	public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }

	public static void Pause(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.enabled = false;
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.enabled = true;
	}

	/// <summary>A Hashtable from key, value, key, value ...</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash needs key, value pairs");
		for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old.kind != kind || old.done) continue;
			old.done = true;
			Destroy(old);
		}
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.duration = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
	}

	bool IsLocal { get { return args.Contains("islocal") && (bool)args["islocal"]; } }

	float Axis(string key, float otherwise)
	{
		return args.Contains(key) ? Convert.ToSingle(args[key]) : otherwise;
	}

	// The start is taken when the tween begins to run (its first frame), as iTween does.
	void Begin()
	{
		started = true;
		if (kind == Kind.Move)
		{
			from = IsLocal ? transform.localPosition : transform.position;
			to = new Vector3(Axis("x", from.x), Axis("y", from.y), Axis("z", from.z));
		}
		else
		{
			from = transform.localScale;
			to = new Vector3(from.x * Axis("x", 1f), from.y * Axis("y", 1f), from.z * Axis("z", 1f));
		}
	}

	protected virtual void Update()
	{
		if (done) return;
		if (!started) Begin();
		elapsed += Time.deltaTime;
		float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
		Apply(Ease(t));
		if (t < 1f) return;

		done = true;
		Destroy(this);
		if (!args.Contains("oncomplete")) return;
		GameObject receiver = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
		string message = (string)args["oncomplete"];
		if (receiver == null) return;
		if (args.Contains("oncompleteparams")) receiver.SendMessage(message, args["oncompleteparams"]);
		else receiver.SendMessage(message);
	}

	// Without an easetype iTween eases out exponentially.
	float Ease(float t)
	{
		if (!args.Contains("easetype")) return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		// The ease comes as the enum or as its name ("linear").
		if (args["easetype"].ToString() == EaseType.easeOutCubic.ToString())
		{
			t -= 1f;
			return t * t * t + 1f;
		}
		return t;
	}

	void Apply(float f)
	{
		Vector3 v = from + (to - from) * f;
		if (kind == Kind.Scale) transform.localScale = v;
		else if (IsLocal) transform.localPosition = v;
		else transform.position = v;
	}
}
