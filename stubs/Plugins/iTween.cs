// Stand-in for the iTween plug-in: MoveTo, ScaleTo and RotateBy as a component that tweens on Time.deltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One running tween, added to the object it moves. Each Update advances it on Time.deltaTime; at
/// the end it sets the exact target, sends "oncomplete" to "oncompletetarget" (else the moved
/// object) and removes itself, unless it loops. A new tween of the same kind on an object replaces
/// the running one.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutSine, easeOutExpo, easeOutBounce }

	public enum LoopType { none, loop }

	enum Kind { Move, Scale, Rotate }

	Kind kind;
	bool isLocal;
	Vector3 from;
	Vector3 to;
	float time;
	float elapsed;
	EaseType easeType = EaseType.easeOutExpo;
	LoopType loopType = LoopType.none;
	string onComplete;
	GameObject onCompleteTarget;
	bool stopped;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2) table.Add(args[i], args[i + 1]);
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = CaseInsensitive(args);
		bool local = a.ContainsKey("islocal") && (bool)a["islocal"];
		Vector3 start = local ? target.transform.localPosition : target.transform.position;
		Launch(target, Kind.Move, local, start, (Vector3)a["position"], a);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = CaseInsensitive(args);
		Launch(target, Kind.Scale, true, target.transform.localScale, (Vector3)a["scale"], a);
	}

	/// <summary>Rotates by z full turns (360 degrees each) around the local z axis.</summary>
	public static void RotateBy(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = CaseInsensitive(args);
		Vector3 start = target.transform.localEulerAngles;
		Launch(target, Kind.Rotate, true, start, start + new Vector3(0, 0, ToFloat(a["z"]) * 360f), a);
	}

	static void Launch(GameObject target, Kind kind, bool local, Vector3 start, Vector3 end, Dictionary<string, object> a)
	{
		// The latest tween of a kind wins: a running one of the same kind on the object stops.
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old.kind == kind && !old.stopped)
			{
				old.stopped = true;
				Destroy(old);
			}
		}

		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.isLocal = local;
		tween.from = start;
		tween.to = end;
		if (a.ContainsKey("speed"))
			tween.time = (end - start).magnitude / ToFloat(a["speed"]);
		else
			tween.time = a.ContainsKey("time") ? ToFloat(a["time"]) : 1f;
		if (a.ContainsKey("easetype")) tween.easeType = (EaseType)a["easetype"];
		if (a.ContainsKey("looptype")) tween.loopType = (LoopType)a["looptype"];
		if (a.ContainsKey("oncomplete")) tween.onComplete = (string)a["oncomplete"];
		if (a.ContainsKey("oncompletetarget")) tween.onCompleteTarget = (GameObject)a["oncompletetarget"];
	}

	void Update()
	{
		if (stopped) return;

		elapsed += Time.deltaTime;
		if (time > 0f && elapsed < time)
		{
			Apply(from + (to - from) * Ease(easeType, elapsed / time));
			return;
		}

		Apply(to);
		if (loopType == LoopType.none)
		{
			stopped = true;
			Destroy(this);
		}
		else
		{
			elapsed = 0f;
			Apply(from);
		}

		if (!string.IsNullOrEmpty(onComplete))
		{
			GameObject receiver = onCompleteTarget != null ? onCompleteTarget : gameObject;
			receiver.SendMessage(onComplete, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Apply(Vector3 v)
	{
		switch (kind)
		{
			case Kind.Move:
				if (isLocal) transform.localPosition = v; else transform.position = v;
				break;
			case Kind.Scale:
				transform.localScale = v;
				break;
			case Kind.Rotate:
				transform.localEulerAngles = v;
				break;
		}
	}

	/// <summary>The curves the game names; each gives 0 at 0 and 1 at 1.</summary>
	static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeOutBounce: return Bounce(t);
			default: return t;
		}
	}

	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	/// <summary>Copies the arguments with keys that match in any case: "easeType" is "easetype".</summary>
	static Dictionary<string, object> CaseInsensitive(Hashtable args)
	{
		Dictionary<string, object> a = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		if (args != null)
			foreach (DictionaryEntry e in args) a[e.Key.ToString()] = e.Value;
		return a;
	}

	static float ToFloat(object o)
	{
		return Convert.ToSingle(o);
	}
}
