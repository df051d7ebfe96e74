// The host's part of Unity: small helpers that build scene objects and prefabs in code, in place of
// the scene and prefab files, with placeholders for art.
using UnityEngine;

namespace Host
{
	static class Build
	{
		/// <summary>The scripts' scenes are laid out for a 1080 x 1920 screen, 960 units to a world unit.</summary>
		public const float UnitScale = 1f / 960f;

		public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0)
		{
			GameObject go = new GameObject(name);
			if (parent != null) {
				go.transform.parent = parent.transform;
			}
			go.transform.localPosition = new Vector3(x, y, 0);
			return go;
		}

		public static GameObject Inactive(GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		public static GameObject Label(string name, GameObject parent, string text = "")
		{
			GameObject go = Obj(name, parent);
			go.AddComponent<UILabel>().text = text;
			return go;
		}

		public static GameObject Sprite(string name, GameObject parent, string spriteName = "")
		{
			GameObject go = Obj(name, parent);
			go.AddComponent<UISprite>().spriteName = spriteName;
			return go;
		}

		/// <summary>An NGUI button: a collider for the UI camera and a UIButtonMessage, with a Background sprite and a Label.</summary>
		public static GameObject Button(string name, GameObject parent, GameObject target, string functionName, float x = 0, float y = 0)
		{
			GameObject go = Obj(name, parent, x, y);
			go.AddComponent<BoxCollider>().size = new Vector3(200, 100, 1);
			UIButtonMessage msg = go.AddComponent<UIButtonMessage>();
			msg.target = target;
			msg.functionName = functionName;
			Sprite("Background", go);
			Label("Label", go, name);
			return go;
		}

		public static GameObject Root(string name, float worldX)
		{
			GameObject root = Obj(name, null);
			root.transform.position = new Vector3(worldX, 0, 0);
			root.transform.localScale = Vector3.one * UnitScale;
			return root;
		}

		public static Camera Cam(string name, GameObject parent, bool main)
		{
			GameObject go = Obj(name, parent);
			go.transform.localPosition = new Vector3(0, 0, -100);
			Camera cam = go.AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 1;
			if (main) {
				go.tag = "MainCamera";
				go.AddComponent<AudioSource>().clip = Resources.Load("Sound/bgm") as AudioClip;
			}
			return cam;
		}

		public static AudioSource Sound(string name, GameObject parent)
		{
			return Obj(name, parent).AddComponent<AudioSource>();
		}

		public static BoxCollider2D Trigger(GameObject go, float size)
		{
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(size, size);
			box.isTrigger = true;
			return box;
		}
	}
}
