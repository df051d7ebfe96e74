// The host's part of Unity: the prefabs and sounds the scripts load by Resources path, built in code
// with the components the scripts read; art is a blank placeholder.
using UnityEngine;
using static Host.Build;

namespace Host
{
	/// <summary>
	/// Builds every prefab and sound clip that the game scripts load by Resources path, each as an
	/// ordinary object registered under that path, using the Build helpers and three private
	/// shapers for traps, slots and stage buttons. Register must run before any scene is built, and
	/// Scenes.Register calls it first. The clips are registered before the objects because the
	/// napalm trap and every main camera load them by path.
	/// </summary>
	static class Prefabs
	{
		public static void Register()
		{
			// AssetMode is set before the first object is made and cleared only after the last
			// registration, so every prefab here is built under it.
			EngineLoop.AssetMode = true;

			// Each clip is a blank AudioClip named after its own path; the napalm trap below and
			// Build.Cam's main camera load them by these paths.
			foreach (string clip in new[] { "Sound/p1", "Sound/bgm", "Sound/before", "Sound/boom" }) {
				Resources.Register(clip, new AudioClip { name = clip });
			}

			// Play: the grid. A wall's circle blocks the movement raycasts on layer 8; with this
			// radius the 0.08 ray ahead stops the cat on the centre of the cell before the wall.
			GameObject gameTile = Obj("gameTile", null);
			gameTile.tag = "MapTile";
			gameTile.layer = 8;
			CircleCollider2D circle = gameTile.AddComponent<CircleCollider2D>();
			circle.radius = 0.38f;
			// The prefab's circle starts disabled, so a copy blocks no raycast until its collider
			// is enabled.
			circle.enabled = false;
			gameTile.AddComponent<Tile>();
			Sprite("sprite", gameTile);
			Resources.Register("Prefabs/gameTile", gameTile);

			GameObject touchBox = Obj("touchBox", null);
			touchBox.tag = "MapTile";
			touchBox.AddComponent<Tile>();
			touchBox.AddComponent<BoxCollider>().size = new Vector3(32, 32, 1);
			Resources.Register("Prefabs/touchBox", touchBox);

			GameObject player = Obj("Player", null);
			player.tag = "Player";
			// Trigger sizes the 0.5 box, then its flag is turned back off, so the cat's box is
			// solid and, with the Rigidbody2D, collides instead of only reporting overlaps.
			Trigger(player, 0.5f).isTrigger = false;
			player.AddComponent<Rigidbody2D>();
			Player playerScript = player.AddComponent<Player>();
			Sprite("image", player, "cat").AddComponent<Animator>();
			GameObject fishAni = Inactive(Obj("fishAni", player));
			Sprite("ani", fishAni).AddComponent<UISpriteAnimation>();
			Inactive(Sprite("black", player));
			// Each sound field gets its own child AudioSource, so different sounds can play at
			// once.
			playerScript.marshSnd = Sound("marshSnd", player);
			playerScript.fishSnd = Sound("fishSnd", player);
			playerScript.pepperSnd = Sound("pepperSnd", player);
			playerScript.bombSnd = Sound("bombSnd", player);
			playerScript.cobwebSnd = Sound("cobwebSnd", player);
			playerScript.footStepSnd = Sound("footStepSnd", player);
			Resources.Register("Prefabs/Player", player);

			GameObject endPoint = Sprite("endPoint", null, "endPoint");
			endPoint.tag = "EndPoint";
			Trigger(endPoint, 0.5f);
			Resources.Register("Prefabs/endPoint", endPoint);

			Resources.Register("Prefabs/startPoint", Sprite("startPoint", null, "startPoint"));
			Resources.Register("Prefabs/Bomb", Sprite("Bomb", null, "bomb"));
			Resources.Register("Prefabs/bombEffect", Sprite("bombEffect", null, "bombEffect"));
			Resources.Register("Prefabs/footPrint", Sprite("footPrint", null, "footPrint"));
			GameObject touchEffect = Obj("touchEffect", null);
			touchEffect.AddComponent<SpriteRenderer>();
			Resources.Register("Prefabs/touchEffect", touchEffect);

			GameObject tutoMoveEnd = Sprite("tutoMoveEnd", null, "tutoMoveEnd");
			tutoMoveEnd.AddComponent<TutoMoveEnd>();
			Trigger(tutoMoveEnd, 1f);
			Resources.Register("Prefabs/tutoMoveEnd", tutoMoveEnd);

			// Traps: each one a trigger the size of its cell.
			Trap("fish", typeof(Fish)).transform.Find("sprite").gameObject.AddComponent<UISpriteAnimation>();
			Trap("marsh", typeof(Slow));
			Trap("black", typeof(Black));
			Trap("cobweb", typeof(Spider));
			GameObject napalm = Trap("napalm", typeof(Napalm));
			// A second box, half the cell and disabled, is added beside the cell-sized trigger
			// that Trap gave the napalm.
			Trigger(napalm, 0.5f).enabled = false;
			napalm.AddComponent<AudioSource>();
			napalm.GetComponent<Napalm>().beforeSound = Resources.Load("Sound/before") as AudioClip;
			napalm.GetComponent<Napalm>().boomSound = Resources.Load("Sound/boom") as AudioClip;

			foreach (string piece in new[] { "nCenter", "nLine", "nEnd" }) {
				GameObject fire = Sprite(piece, null, piece);
				fire.AddComponent<Fire>();
				Trigger(fire, 1f);
				Resources.Register("Prefabs/" + piece, fire);
			}

			// Slots (Play's slot choice, MakeSelect's list).
			GameObject slotMap = Slot("slotMap");
			Sprite("slotMapLevel", Obj("slotMapLevelObj", slotMap));
			Label("slotMapName", slotMap);
			Sprite("slotBack", slotMap, "Map_List_Scroll");
			Resources.Register("Prefabs/slotMap", slotMap);
			GameObject slotEmpty = Slot("slotEmpty");
			Sprite("slotMapLevel", slotEmpty, "Plus_Button");
			Resources.Register("Prefabs/slotEmpty", slotEmpty);

			// Single: pages of 18 stage buttons.
			Resources.Register("Prefabs/SingleSelButton", StageButton("SingleSelButton", null));
			GameObject singleGroup = Obj("singleGroup", null);
			for (int i = 1; i <= 18; i++) {
				// Buttons named 1 to 18 lie in 3 columns 300 apart and rows 310 apart: i = 1 gives
				// (-300, 0), i = 5 gives (0, -310), i = 18 gives (300, -1550), so there are six
				// rows.
				StageButton(i.ToString(), singleGroup).transform.localPosition = new Vector3(((i - 1) % 3 - 1) * 300, -((i - 1) / 3) * 310, 0);
			}
			Resources.Register("Prefabs/singleGroup", singleGroup);

			// Custom and MakeSelect rows.
			GameObject customSel = Obj("CustomSelButton", null);
			customSel.AddComponent<CustomButton>();
			// The inner button has no target set and calls RankView; CustomButton sits on the row
			// object itself.
			Button("Button", customSel, null, "RankView");
			Label("Title", customSel);
			Sprite("MapLevel", customSel);
			Label("Maker", customSel);
			Resources.Register("Prefabs/CustomSelButton", customSel);

			GameObject rankLabel = Obj("RankLabel", null);
			Label("Nickname", rankLabel);
			Label("ClearTime", rankLabel);
			Label("RankNum", rankLabel);
			Sprite("RankSprite", rankLabel);
			Resources.Register("Prefabs/RankLabel", rankLabel);

			GameObject friend = Obj("FriendButton", null);
			Button("Button", friend, null, "FriendMapList");
			Button("DelButton", friend, null, "FriendDeleteButton");
			Label("Nickname", friend);
			Label("MapCount", friend);
			Resources.Register("Prefabs/FriendButton", friend);

			// Make: editor tiles on layer 8 for the editor's raycast.
			GameObject tile = Sprite("Tile", null);
			tile.tag = "Tile";
			tile.layer = 8;
			tile.AddComponent<Tile>();
			// The editor tile is a 3D box one local unit square, tagged Tile rather than Play's
			// MapTile.
			tile.AddComponent<BoxCollider>().size = Vector3.one;
			Resources.Register("Prefabs/Tile", tile);
			Resources.Register("Prefabs/TrapTile", Sprite("TrapTile", null));
			Resources.Register("Prefabs/comboLine", Sprite("comboLine", null, "comboLine"));

			EngineLoop.AssetMode = false;
		}

		/// <summary>
		/// Gives a trap a sprite named after it, its script by type, a trigger one cell in size and
		/// an inner sprite child, then registers it under Prefabs/ plus its name and returns it for
		/// callers to extend.
		/// </summary>
		static GameObject Trap(string name, System.Type script)
		{
			GameObject trap = Sprite(name, null, name);
			trap.AddComponent(script);
			Trigger(trap, 1f);
			Sprite("sprite", trap);
			Resources.Register("Prefabs/" + name, trap);
			return trap;
		}

		/// <summary>
		/// A 200-unit collider whose UIButtonMessage calls SlotSelect, with no target set here,
		/// plus a MapSlot script; the caller adds the children and registers the slot.
		/// </summary>
		static GameObject Slot(string name)
		{
			GameObject slot = Obj(name, null);
			slot.AddComponent<BoxCollider>().size = new Vector3(200, 200, 1);
			slot.AddComponent<UIButtonMessage>().functionName = "SlotSelect";
			slot.AddComponent<MapSlot>();
			return slot;
		}

		static GameObject StageButton(string name, GameObject parent)
		{
			GameObject button = Obj(name, parent);
			BoxCollider box = button.AddComponent<BoxCollider>();
			box.size = new Vector3(250, 250, 1);
			// The collider starts disabled, and Commands' click refuses any object without an
			// enabled collider, so a stage button can't be clicked until something enables it.
			box.enabled = false;
			button.AddComponent<UIButtonMessage>().functionName = "SelSingleStage";
			Sprite("icon", button, "Stage_Icon_Lock");
			Label("number", button);
			return button;
		}
	}
}
