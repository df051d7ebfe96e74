// The host's part of Unity: typed commands in place of the touch screen, run on the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Host
{
	public static class Commands
	{
		public const string Help =
			"load <scene> | click <path> | send <path> <method> [arg] | type <path> <text> | select <path> <item>\n" +
			"drag <dx> <dy> <seconds> | pinch <d> <seconds> | press <x> <y> <seconds> | tap <x> <y> | doubletap | wait <seconds> | show [path] | quit";

		/// <summary>Runs one command line and returns what it prints (empty for most).</summary>
		public static string Execute(string line)
		{
			string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) {
				return "";
			}
			switch (w[0]) {
			case "load":
				Application.LoadLevel(w[1]);
				EngineLoop.Run(0.1f);
				return "";
			case "click":
				// As NGUI, a click reaches only an object whose collider is enabled.
				Collider collider = Find(w[1]).GetComponent<Collider>();
				if (collider == null || !collider.enabled) {
					throw new ArgumentException("no enabled collider on " + w[1]);
				}
				collider.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				EngineLoop.Run(0.1f);
				return "";
			case "send":
				Find(w[1]).SendMessage(w[2].Split(' ')[0], w[2].Contains(' ') ? w[2].Substring(w[2].IndexOf(' ') + 1) : null);
				EngineLoop.Step();
				return "";
			case "type":
				Find(w[1]).GetComponentInChildren<UILabel>().text = w.Length > 2 ? w[2] : "";
				return "";
			case "select":
				Find(w[1]).GetComponent<UIPopupList>().selection = w[2];
				EngineLoop.Step();
				return "";
			case "drag":
				Drag(Num(w[1]), Num(w[2].Split(' ')[0]), Num(w[2].Split(' ')[1]));
				return "";
			case "pinch":
				Pinch(Num(w[1]), Num(w[2]));
				return "";
			case "press":
				Press(Num(w[1]), Num(w[2].Split(' ')[0]), Num(w[2].Split(' ')[1]));
				return "";
			case "tap":
				Tap(Num(w[1]), Num(w[2]));
				return "";
			case "doubletap":
				Touch(new Vector2(540, 960), Vector2.zero, TouchPhase.Began, 2);
				Touch(new Vector2(540, 960), Vector2.zero, TouchPhase.Ended, 2);
				Input.ClearTouches();
				return "";
			case "wait":
				EngineLoop.Run(Num(w[1]));
				return "";
			case "show":
				return Show(w.Length > 1 ? Find(line.Trim().Substring(4).Trim()) : null);
			default:
				return Help;
			}
		}

		static float Num(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		static GameObject Find(string path)
		{
			GameObject go = GameObject.Find(path);
			if (go == null) {
				throw new ArgumentException("no active object " + path);
			}
			return go;
		}

		static void Touch(Vector2 pos, Vector2 delta, TouchPhase phase, int tapCount)
		{
			Input.SetTouches(new Touch { fingerId = 0, position = pos, deltaPosition = delta, phase = phase, tapCount = tapCount });
			EngineLoop.Step();
		}

		/// <summary>One finger: down at the screen's centre, moving by (dx, dy) a frame for the time given, then up.</summary>
		public static void Drag(float dx, float dy, float seconds)
		{
			Vector2 pos = new Vector2(540, 960);
			Touch(pos, Vector2.zero, TouchPhase.Began, 1);
			for (float t = 0; t < seconds; t += EngineLoop.FrameTime) {
				pos += new Vector2(dx, dy);
				Touch(pos, new Vector2(dx, dy), TouchPhase.Moved, 1);
			}
			Touch(pos, Vector2.zero, TouchPhase.Ended, 1);
			Input.ClearTouches();
		}

		/// <summary>Two fingers about the screen's centre, moving apart by d pixels a frame (together where d is negative), then up.</summary>
		public static void Pinch(float d, float seconds)
		{
			Vector2 left = new Vector2(440, 960), right = new Vector2(640, 960), delta = new Vector2(d / 2, 0);
			void Fingers(Vector2 move, TouchPhase phase)
			{
				Input.SetTouches(new Touch { fingerId = 0, position = left, deltaPosition = -move, phase = phase },
					new Touch { fingerId = 1, position = right, deltaPosition = move, phase = phase });
				EngineLoop.Step();
			}
			Fingers(Vector2.zero, TouchPhase.Began);
			for (float t = 0; t < seconds; t += EngineLoop.FrameTime) {
				left -= delta;
				right += delta;
				Fingers(delta, TouchPhase.Moved);
			}
			Input.ClearTouches();
			EngineLoop.Step();
		}

		/// <summary>One finger held still at a screen point, then lifted.</summary>
		public static void Press(float x, float y, float seconds)
		{
			Vector2 pos = new Vector2(x, y);
			Touch(pos, Vector2.zero, TouchPhase.Began, 1);
			for (float t = 0; t < seconds; t += EngineLoop.FrameTime) {
				Touch(pos, Vector2.zero, TouchPhase.Stationary, 1);
			}
			Touch(pos, Vector2.zero, TouchPhase.Ended, 1);
			Input.ClearTouches();
		}

		public static void Tap(float x, float y)
		{
			Press(x, y, 0);
		}

		/// <summary>
		/// The texts of the active labels and the names of the active sprites under an object, or
		/// under every root; Play's map objects (the cat, the exit, the traps) with their screen points.
		/// </summary>
		public static string Show(GameObject under)
		{
			StringBuilder sb = new StringBuilder();
			List<Transform> roots = new List<Transform>();
			if (under != null) {
				roots.Add(under.transform);
			} else {
				foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) {
					if (t.parent == null) {
						roots.Add(t);
					}
				}
			}
			foreach (Transform root in roots) {
				Show(root, root.name, sb);
			}
			return sb.ToString();
		}

		static void Show(Transform t, string path, StringBuilder sb)
		{
			if (!t.gameObject.activeSelf) {
				return;
			}
			string at = "";
			if (t.root.name == "MapRoot") {
				Vector3 p = Camera.main.WorldToScreenPoint(t.position);
				at = string.Format(CultureInfo.InvariantCulture, " at ({0:0}, {1:0})", p.x, p.y);
			}
			UILabel label = t.GetComponent<UILabel>();
			if (label != null && label.text.Length > 0) {
				sb.Append(path).Append(" \"").Append(label.text.Replace("\n", "\\n")).Append("\"").Append(at).Append('\n');
			}
			UISprite sprite = t.GetComponent<UISprite>();
			if (sprite != null && sprite.spriteName.Length > 0 && sprite.alpha > 0) {
				sb.Append(path).Append(" [").Append(sprite.spriteName).Append(']').Append(at).Append('\n');
			}
			for (int i = 0; i < t.childCount; i++) {
				Transform child = t.GetChild(i);
				// The map's tiles are many; they are left out of the listing.
				if (child.GetComponent<Tile>() == null) {
					Show(child, path + "/" + child.name, sb);
				}
			}
		}
	}
}
