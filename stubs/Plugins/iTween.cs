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
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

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
	object onCompleteParams;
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
		Dictionary<string, object> a = Clean(args);
		bool local = a.ContainsKey("islocal") && (bool)a["islocal"];
		Vector3 start = local ? target.transform.localPosition : target.transform.position;
		Vector3 end = a.ContainsKey("position") ? ToVector(a["position"], local) : start;
		if (a.ContainsKey("x")) end.x = ToFloat(a["x"]);
		if (a.ContainsKey("y")) end.y = ToFloat(a["y"]);
		if (a.ContainsKey("z")) end.z = ToFloat(a["z"]);
		Launch(target, Kind.Move, local, start, end, a);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = Clean(args);
		Vector3 start = target.transform.localScale;
		Vector3 end = a.ContainsKey("scale") ? ToVector(a["scale"], true, true) : start;
		if (a.ContainsKey("x")) end.x = ToFloat(a["x"]);
		if (a.ContainsKey("y")) end.y = ToFloat(a["y"]);
		if (a.ContainsKey("z")) end.z = ToFloat(a["z"]);
		Launch(target, Kind.Scale, true, start, end, a);
	}

	/// <summary>Rotates by x, y, z full turns (360 degrees each) around the local axes.</summary>
	public static void RotateBy(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = Clean(args);
		Vector3 turns = a.ContainsKey("amount") ? (Vector3)a["amount"] : Vector3.zero;
		if (a.ContainsKey("x")) turns.x = ToFloat(a["x"]);
		if (a.ContainsKey("y")) turns.y = ToFloat(a["y"]);
		if (a.ContainsKey("z")) turns.z = ToFloat(a["z"]);
		Vector3 start = target.transform.localEulerAngles;
		Launch(target, Kind.Rotate, true, start, start + turns * 360f, a);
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
		if (a.ContainsKey("easetype"))
		{
			object e = a["easetype"];
			tween.easeType = e is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)e, true) : (EaseType)e;
		}
		if (a.ContainsKey("looptype"))
		{
			object l = a["looptype"];
			tween.loopType = l is string ? (LoopType)Enum.Parse(typeof(LoopType), (string)l, true) : (LoopType)l;
		}
		if (a.ContainsKey("oncomplete")) tween.onComplete = (string)a["oncomplete"];
		if (a.ContainsKey("oncompleteparams")) tween.onCompleteParams = a["oncompleteparams"];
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
			if (loopType == LoopType.pingPong)
			{
				Vector3 t = from;
				from = to;
				to = t;
			}
			else
			{
				Apply(from);
			}
		}

		if (!string.IsNullOrEmpty(onComplete))
		{
			GameObject receiver = onCompleteTarget != null ? onCompleteTarget : gameObject;
			receiver.SendMessage(onComplete, onCompleteParams, SendMessageOptions.DontRequireReceiver);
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

	/// <summary>A few of iTween's curves; the others run linear. Every curve gives 0 at 0 and 1 at 1.</summary>
	static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return -t * (t - 2f);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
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

	/// <summary>Copies the arguments with lower-case keys, so "easeType" and "easetype" are the same.</summary>
	static Dictionary<string, object> Clean(Hashtable args)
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

	static Vector3 ToVector(object o, bool local, bool scale = false)
	{
		Transform t = o as Transform;
		if (t == null) return (Vector3)o;
		if (scale) return t.localScale;
		return local ? t.localPosition : t.position;
	}
}
