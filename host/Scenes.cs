// The host's part of Unity: the objects each scene holds for the scripts that run in it, built in
// code in place of the scene files. Only what the scripts find by name, with the components and
// Inspector fields they read; buttons carry the handler names the scripts define.
using UnityEngine;
using static Host.Build;

namespace Host
{
	/// <summary>
	/// Registers a builder for each of the six scenes after building the prefabs; each builder
	/// makes the named hierarchy its scripts look up and attaches the scene's manager scripts at
	/// the end. Buttons come from Build.Button: a UIButtonMessage names a handler and mostly
	/// targets the scene's manager object, which is made before any button that points at it.
	/// Objects that must stay hidden at first are made inactive, so GameObject.Find, which returns
	/// only active objects, can't reach them by path and Commands.Show leaves them out. Main is
	/// rebuilt on every load and points its Setting button at a Manager left from an earlier load
	/// when there is one.
	/// </summary>
	public static class Scenes
	{
		/// <summary>Registers the prefabs and the scene builders with the engine.</summary>
		public static void Register()
		{
			// The prefabs come first because Build.Cam, used by every builder, loads the bgm clip
			// that Prefabs registers.
			Prefabs.Register();
			// Each key is the scene name a load passes; the value builds that scene's objects.
			EngineLoop.Scenes["Main"] = MainScene;
			EngineLoop.Scenes["Single"] = Single;
			EngineLoop.Scenes["Play"] = Play;
			EngineLoop.Scenes["Make"] = Make;
			EngineLoop.Scenes["MakeSelect"] = MakeSelect;
			EngineLoop.Scenes["Custom"] = Custom;
		}

		/// <summary>
		/// The Manager with its panels, and the main screen's labels and Setting button. Built on
		/// every load, as a scene is: the first Manager persists, a later one drops itself.
		/// </summary>
		static void MainScene()
		{
			// The lookup runs before the new Manager exists, so it finds only a Manager left from
			// an earlier load, or null on the first.
			GameObject kept = GameObject.Find("Manager");
			GameObject mgrObj = Obj("Manager", null);
			mgrObj.AddComponent<AudioSource>();
			Button("CloseButton", Obj("AlertPanel", mgrObj), mgrObj, "AlertClose");
			// The panel was not kept in a variable, so it is found again under the Manager to
			// receive its label.
			Label("Label", mgrObj.transform.Find("AlertPanel").gameObject);
			Button("CloseButton", Obj("ReviewPanel", mgrObj), mgrObj, "ReviewClose");
			GameObject gradeUp = Obj("GradeUpPanel", mgrObj);
			Label("NewGradeLabel", gradeUp);
			Button("CloseButton", gradeUp, mgrObj, "GradeUpClose");
			GameObject setting = Obj("SettingPanel", mgrObj);
			Button("CloseButton", setting, mgrObj, "SettingClose");
			// The three control modes share one handler, as do SoundOn and SoundOff; these buttons
			// differ only in name.
			foreach (string mode in new[] { "touch", "button", "path" }) {
				Button(mode, setting, mgrObj, "SettingControl");
			}
			Button("SoundOn", setting, mgrObj, "SettingSound");
			Button("SoundOff", setting, mgrObj, "SettingSound");
			GameObject ui = Root("UI Root", 0);
			Cam("Camera", ui, true);
			Label("TokenLabel", ui);
			Label("JouleLabel", ui);
			Label("GradeLabel", ui);
			// The Setting button targets the Manager from an earlier load when there is one, since
			// the Manager built in this load drops itself.
			Button("SettingButton", ui, kept != null ? kept : mgrObj, "SettingOpen");
			// The Manager script is attached only after its panels and the UI exist, so anything
			// it looks up when it is added is already there.
			mgrObj.AddComponent<Manager>();
		}

		static void Single()
		{
			GameObject ui = Root("UI Root", 0);
			Cam("Camera", ui, true);
			GameObject singleList = Obj("SingleList", ui);
			Obj("stagePanel", singleList, 0, 0);
			GameObject single = Obj("SingleManager", null);
			Button("GoMainButton", ui, single, "GoMain");
			single.AddComponent<SingleManager>();
		}

		static void Play()
		{
			// GameManager's object is made first so every button below can target it; its scripts
			// are added at the end.
			GameObject gm = Obj("GameManager", null);

			// The map, seen by the main camera that Player moves in its rig's plane (CharCam).
			GameObject mapRoot = Root("MapRoot", 0);
			GameObject rig = Obj("CamRig", mapRoot);
			rig.transform.localPosition = new Vector3(0, 0, -100);
			Camera charCam = Cam("CharCam", rig, true);
			// Cam placed the camera at local z -100; resetting it leaves the whole offset on
			// CamRig, so moving the rig moves the view.
			charCam.transform.localPosition = Vector3.zero;
			GameObject map = Obj("Map", mapRoot);
			// The borders share layer 8 and the MapTile tag with the gameTile prefab, so the same
			// movement raycasts stop at them as they stop at walls.
			foreach (string wall in new[] { "leftWall", "rightWall", "topWall", "bottomWall" }) {
				GameObject border = Sprite(wall, map, "wall");
				border.tag = "MapTile";
				border.layer = 8;
				border.AddComponent<BoxCollider2D>().size = Vector2.one;
			}

			// The UI, seen by its own camera, away from the map.
			GameObject ui = Root("UI Root", 100);
			// Built with main false, so Camera.main stays CharCam, the camera Commands.Show uses
			// to turn map objects into screen points.
			Camera uiCam = Cam("UICamera", ui, false);
			Label("Label", Obj("time", ui, 0, 900));
			Obj("timeBar", ui, 0, 850).AddComponent<UISlider>();
			Label("Label", Obj("StageNum", ui, -400, 900));
			Button("PauseBtn", ui, gm, "Pause", 450, 900);
			Button("BombBtn", ui, gm, "BombBtnClick", 400, -800);
			// tapBtn carries a UISprite on itself besides the Background sprite every Button gets.
			Button("tapBtn", ui, gm, "TapBtnClick", 0, -600).AddComponent<UISprite>();
			Sprite("finger", ui);
			Sprite("comboImg", ui, "combo");
			Sprite("sprite", Obj("Cut1", ui));
			Sprite("sprite", Obj("Cut2", ui));
			Sprite("sprite", Obj("LastCountPanel", ui));

			GameObject arrows = Obj("ArrowGroup", ui, 0, -700);
			// ArrowGroup sits at (0, -700), and each arrow lies 200 layout units from it.
			Arrow("up", arrows, 0, 200);
			Arrow("down", arrows, 0, -200);
			Arrow("left", arrows, -200, 0);
			Arrow("right", arrows, 200, 0);

			// There are two pause menus, one for normal play and one for a test run from Make;
			// buttons with the same name sit under different parents, so their paths tell them
			// apart.
			GameObject pause = Obj("PauseMenu", ui);
			Button("ResumeButton", pause, gm, "Resume", 0, 200);
			Button("SingleReplayButton", pause, gm, "Replay", 0, 0);
			Button("MultiReplayButton", pause, gm, "MultiReplay", 0, 0);
			Button("SettingButton", pause, gm, "ShowSetting", 0, -100);
			Button("TutorialButton", pause, gm, "OpenTutorial", 0, -200);
			Button("GoMainButton", pause, gm, "GoMain", 0, -300);
			GameObject pauseMake = Obj("PauseMenuMake", ui);
			Button("ResumeButton", pauseMake, gm, "Resume", 0, 200);
			Button("GoMakeButton", pauseMake, gm, "GoMake", 0, 0);
			Button("GoMainButton", pauseMake, gm, "GoMain", 0, -200);

			foreach (string name in new[] { "StartGame", "RestartGame" }) {
				GameObject countdown = Obj(name, ui);
				Sprite("startCount", countdown, "game_Start_Number_3");
				Sprite("gameStart", countdown, "game_Start");
			}

			GameObject bottom = Obj("bottomBack", ui, 0, -900);
			foreach (string name in new[] { "CobwebCount", "MarshCount", "PepperCount", "FishCount", "NapalmCount", "ComboCount" }) {
				Label(name, bottom);
			}

			GameObject tuto = Obj("Tutorial", ui);
			Label("tutoTitleLabel", tuto);
			Label("tutoLabel", tuto);
			Button("CloseButton", tuto, gm, "CloseTutorial");

			GameObject endGame = Obj("EndGame", ui);
			GameObject failButtons = Obj("Buttons", Obj("Fail", endGame));
			Button("SingleReplayButton", failButtons, gm, "Replay");
			Button("MultiReplayButton", failButtons, gm, "MultiReplay");
			Button("GoMainButton", failButtons, gm, "GoMain", 0, -200);
			// FailShowAds starts inactive, so its two buttons can't be reached by path until a
			// script activates it.
			GameObject ads = Inactive(Obj("FailShowAds", endGame));
			Button("OKButton", ads, gm, "ShowAdsOK", -200, 0);
			Button("CancelButton", ads, gm, "ShowAdsCancel", 200, 0);

			// Clear and everything under it start inactive: the record banner and its sprite, the
			// normal banner, the star holder and each of its 3 stars, and both button sets.
			GameObject clear = Inactive(Obj("Clear", endGame));
			Sprite("Sprite", Inactive(Obj("newRecordClear", clear)), "newRecord");
			Inactive(Sprite("normalClear", clear, "clear"));
			GameObject stars = Inactive(Obj("stars", clear));
			for (int i = 1; i <= 3; i++) {
				Inactive(Sprite(i.ToString(), stars, "star"));
			}
			Label("clearTimeLabel", Obj("clearTime", clear));
			Label("rewardJLabel", Obj("rewardJoule", clear));
			GameObject singleButtons = Inactive(Obj("SingleButtons", clear));
			Button("NextButton", singleButtons, gm, "NextStage", -300, -500);
			Button("ReplayButton", singleButtons, gm, "Replay", 0, -500);
			Button("GoMainButton", singleButtons, gm, "GoMain", 300, -500);
			GameObject multiButtons = Inactive(Obj("MultiButtons", clear));
			Button("ReplayButton", multiButtons, gm, "MultiReplay", -200, -500);
			Button("GoMainButton", multiButtons, gm, "GoMain", 200, -500);

			// Here the inner Buttons object is active while its TestClear parent is inactive;
			// under Fail, both the parent and the buttons are active.
			GameObject testButtons = Obj("Buttons", Inactive(Obj("TestClear", endGame)));
			Button("UploadButton", testButtons, gm, "UploadMap", -300, -500);
			Button("SaveButton", testButtons, gm, "LocalSave", 0, -500);
			Button("GoMakeButton", testButtons, gm, "GoMake", 300, -500);
			GameObject tutoClear = Inactive(Obj("TutorialClear", endGame));
			Button("GoMainButton", tutoClear, gm, "GoMain", -200, -500);
			Button("MakeTutorialButton", tutoClear, gm, "GoMakeTutorial", 200, -500);

			GameObject slotSelect = Obj("SlotSelectPanel", ui);
			Button("CloseButton", slotSelect, gm, "SlotSelectClose", -200, -700);
			Button("UploadButton", slotSelect, gm, "SlotSelectUpload", 200, -700);
			// SlotPanel is a sibling of SlotSelectPanel, not a child, and holds a draggable panel
			// with a UIGrid child.
			GameObject slotPanel = Obj("SlotPanel", ui);
			slotPanel.AddComponent<UIDraggablePanel>();
			Obj("slotGrid", slotPanel).AddComponent<UIGrid>();

			GameObject mark = Sprite("Mark", ui, "playerMark");
			Mark markScript = mark.AddComponent<Mark>();
			// The mark's two cameras are assigned after the script is added, as are GameManager's
			// camera and sounds below, so these fields are still unset at the moment of adding.
			markScript.mapCam = charCam;
			markScript.uiCam = uiCam;

			GameManager gameMgr = gm.AddComponent<GameManager>();
			gm.AddComponent<PathFind>();
			gameMgr.uiCam = uiCam;
			gameMgr.lastCountSnd = Sound("lastCountSnd", gm);
			gameMgr.successSnd = Sound("successSnd", gm);
			gameMgr.failSnd = Sound("failSnd", gm);
		}

		/// <summary>An arrow of the joystick: InputJoy finds it with the UI camera's raycast by its "Joy" tag.</summary>
		static void Arrow(string name, GameObject parent, float x, float y)
		{
			GameObject arrow = Sprite(name, parent, "arrow_" + name);
			arrow.transform.localPosition = new Vector3(x, y, 0);
			arrow.tag = "Joy";
			// The 180-unit box is what the UI camera's raycast hits; each sprite is named arrow_
			// plus its direction.
			arrow.AddComponent<BoxCollider>().size = new Vector3(180, 180, 1);
		}

		static void Make()
		{
			GameObject mm = Obj("MakeManager", null);

			GameObject ui = Root("UI Root", 0);
			Cam("Camera", ui, true);
			GameObject mapScale = Obj("MapScale", ui);
			GameObject map = Obj("Map", mapScale);
			// The end-point tile starts at (-1000, -1000, -1) in map units.
			Sprite("endPointTile", map, "endPoint").transform.localPosition = new Vector3(-1000, -1000, -1);
			Sprite("Line", mapScale, "line");

			Label("Label", Obj("StageNum", ui, -300, 900));
			Label("JHaveLabel", ui);
			Label("JLimitLabel", ui);
			Label("JCostLabel", ui);
			Label("Label", Obj("Alert", ui));
			Button("ModeBtn", ui, mm, "ModeSelect", -400, -700);
			Button("ZoomBtn", ui, mm, "ZoomOut", -200, -700);
			Button("RandomBtn", ui, mm, "MakeRandomMapFunc", 0, -700);
			Button("MazeBtn", ui, mm, "RandomMap", 0, -600);
			Button("TestBtn", ui, mm, "TestMap", 200, -700);
			Button("LoadBtn", ui, mm, "LoadMap", 400, -700);
			Button("HelpBtn", ui, mm, "OpenHelp", 400, 900);
			Button("GoMainBtn", ui, mm, "GoMain", -400, 900);
			GameObject move = Obj("MoveGroup", ui, 0, -850);
			// The four move buttons share MoveMap and differ only in name.
			Button("up", move, mm, "MoveMap", 0, 60);
			Button("down", move, mm, "MoveMap", 0, -60);
			Button("left", move, mm, "MoveMap", -200, 0);
			Button("right", move, mm, "MoveMap", 200, 0);

			GameObject popList = Button("LevelPopList", ui, mm, "PopListClick", 0, 800);
			// The level list is a Button with a UIPopupList added to it; clicks call PopListClick,
			// and the list's events go to MakeManager's object.
			UIPopupList levels = popList.AddComponent<UIPopupList>();
			levels.items.AddRange(new[] { "Easy", "Normal", "Hard", "Ultimate" });
			levels.eventReceiver = mm;

			// Tile choice: a category opens its list of tile buttons, named as MazeUtil.NameToChar reads them.
			GameObject typeSelect = Obj("TileTypeSelect", ui, 0, -400);
			GameObject typeList = Obj("TileTypeList", ui, 0, -400);
			string[][] kinds = {
				new[] { "Tiles", "road", "iceRoad", "brick", "metalWall", "endPoint" },
				new[] { "Traps", "napalm", "cobweb", "marsh", "fish", "pepper" },
			};
			// The first entry of each row names both the category button and its list, and the
			// lists start inactive; k = 0 puts Tiles at x -200 and k = 1 puts Traps at x 200. Tile
			// buttons step 160 from -240: road at -240, iceRoad at -80, brick at 80, metalWall at
			// 240, endPoint at 400, each with an inactive selBlack child.
			for (int k = 0; k < kinds.Length; k++) {
				Button(kinds[k][0], typeSelect, mm, "GoTileSelectList", -200 + 400 * k, 0);
				GameObject list = Inactive(Obj(kinds[k][0], typeList));
				for (int i = 1; i < kinds[k].Length; i++) {
					GameObject tileBtn = Button(kinds[k][i], list, mm, "SetTileType", -400 + 160 * i, 0);
					Inactive(Sprite("selBlack", tileBtn));
				}
				Button("BackButton", list, mm, "GoTileTypeSelect", 450, 0);
			}

			GameObject sizeSelect = Obj("MakeMapSelect", ui);
			string[] sizes = { "Easy", "Normal", "Hard", "Ultimate" };
			for (int i = 0; i < sizes.Length; i++) {
				// The size buttons run down from y 300 in steps of 200: Easy at 300, Normal at
				// 100, Hard at -100, Ultimate at -300.
				Button(sizes[i], sizeSelect, mm, "MakeRandomLevel", 0, 300 - 200 * i);
			}

			GameObject tuto = Obj("Tutorial", ui);
			Label("Label", tuto, "Make a maze");
			Button("closeBtn", Obj("box", tuto), mm, "CloseTutorial");
			Button("CloseButton", Obj("Help", ui), mm, "CloseHelp");

			// The three scripts share the object that every button here targets, and they are
			// added only once the scene is complete.
			mm.AddComponent<MakeManager>();
			mm.AddComponent<MakeRandomMap>();
			mm.AddComponent<MazeRandomMake>();
		}

		/// <summary>The UI root of a menu scene: its camera, the token count that Manager writes, the way back to Main.</summary>
		static GameObject MenuRoot(GameObject script)
		{
			GameObject ui = Root("UI Root", 0);
			Cam("Camera", ui, true);
			// TokenGroup targets whatever Manager GameObject.Find returns when the menu is built,
			// with an empty function name; TokenLabel is a child of that button, beside the
			// button's own Label.
			Label("TokenLabel", Button("TokenGroup", ui, GameObject.Find("Manager"), "", 300, 900));
			Button("GoMainButton", ui, script, "GoMain", -400, 900);
			return ui;
		}

		static void MakeSelect()
		{
			GameObject sel = Obj("MakeSelectMgr", null);
			GameObject ui = MenuRoot(sel);
			Label("JouleLabel", ui);
			Label("GradeLabel", ui);
			Button("RecentSaveButton", ui, sel, "OpenRecentSaveBtn", 0, -800);
			Button("ShopButton", ui, sel, "PupupOpen", 400, -800);

			GameObject inven = Obj("InvenPanel", ui);
			GameObject slotPanel = Obj("SlotPanel", inven);
			slotPanel.AddComponent<UIDraggablePanel>();
			Obj("slotGrid", slotPanel).AddComponent<UIGrid>();

			GameObject popup = Obj("PopupPanel", ui);
			Button("CloseButton", popup, sel, "PupupClose", 0, -600);
			GameObject mapList = Obj("MapList", popup);
			string[] items = { "ThreeItem", "TenItem", "FiftyItem", "HundredItem" };
			for (int i = 0; i < items.Length; i++) {
				// The shop items are stacked 200 apart from y 300, and each has its own Label and
				// BuyButton, all calling ButtonClick.
				GameObject item = Obj(items[i], mapList, 0, 300 - 200 * i);
				Label("Label", item);
				Button("BuyButton", item, sel, "ButtonClick");
			}

			GameObject info = Obj("MapInfoPanel", ui);
			Label("PlayCount", info);
			Label("ClearCount", info);
			Label("MadeDateLabel", info);
			Label("TotalJouleLabel", info);
			Sprite("MapGradeImage", info);
			Button("PlayButton", info, sel, "PlayEditButton", -200, -600);
			// Play and Edit share PlayEditButton and differ only in name.
			Button("EditButton", info, sel, "PlayEditButton", 200, -600);
			Button("BackButton", info, sel, "SlotListView", 0, -800);

			GameObject rank = Obj("RankPanel", ui);
			Obj("RankGrid", rank).AddComponent<UIGrid>();
			GameObject rankButtons = Obj("RankButtonGroup", rank);
			Sprite("RankMapLevel", rankButtons);
			Label("RankMapName", rankButtons);
			Label("MyRankLabel", rank);
			Label("MyRankTime", rank);

			sel.AddComponent<MakeSelectMgr>();
		}

		static void Custom()
		{
			GameObject cm = Obj("CustomManager", null);
			GameObject ui = MenuRoot(cm);
			Sprite("Sprite", Obj("ListBox", ui)).AddComponent<UIDragPanelContents>();

			// Three draggable panels, each with its own UIGrid child: ListPanel, RankPanel and
			// FriendListPanel.
			GameObject listPanel = Obj("ListPanel", ui);
			listPanel.AddComponent<UIDraggablePanel>();
			Obj("ListGrid", listPanel).AddComponent<UIGrid>();
			GameObject rankPanel = Obj("RankPanel", ui);
			rankPanel.AddComponent<UIDraggablePanel>();
			Obj("RankGrid", rankPanel).AddComponent<UIGrid>();
			GameObject friendPanel = Obj("FriendListPanel", ui);
			friendPanel.AddComponent<UIDraggablePanel>();
			Obj("FriendGrid", friendPanel).AddComponent<UIGrid>();

			GameObject result = Obj("FriendResultPanel", ui);
			Label("TitleLabel", result);
			Label("FriendNicknameLable", result);
			// AddButton has an empty function name; the level list's button below has no target
			// either, and its UIPopupList reports through eventReceiver.
			Button("AddButton", result, cm, "", -200, -200);
			Button("CloseButton", result, cm, "FriendResultClose", 200, -200);

			GameObject levelPanel = Obj("MapLevelPanel", ui);
			GameObject popList = Button("LevelPopList", levelPanel, null, "", 0, 700);
			UIPopupList levels = popList.AddComponent<UIPopupList>();
			// This list has All ahead of the four levels that Make's list holds.
			levels.items.AddRange(new[] { "All", "Easy", "Normal", "Hard", "Ultimate" });
			levels.eventReceiver = cm;
			Sprite("LevelImage", popList);
			Label("MapCountLabel", levelPanel);

			GameObject mapButtons = Obj("MapButtonGroup", ui);
			GameObject tabs = Obj("TabButtonGroup", mapButtons, 0, 800);
			Button("NewTabButton", tabs, cm, "NewTabClick", -400, 0);
			Button("PopularTabButton", tabs, cm, "PopularTabClick", -200, 0);
			Button("DifficultTabButton", tabs, cm, "DifficultTabClick", 0, 0);
			Button("RecentTabButton", tabs, cm, "RecentTabClick", 200, 0);
			Button("FriendTabButton", mapButtons, cm, "FriendTabClick", 400, 800);

			GameObject rankButtons = Obj("RankButtonGroup", ui);
			Sprite("RankMapLevel", rankButtons);
			Label("RankMapName", rankButtons);
			Button("PlayButton", rankButtons, cm, "PlayButton", -200, -800);
			Button("BackButton", rankButtons, cm, "MapListView", 200, -800);
			Label("MyRankLabel", rankButtons);
			Label("MyRankTime", rankButtons);
			Label("PlayCount", rankButtons);
			Label("ClearCount", rankButtons);
			Sprite("MapGradeImage", rankButtons);

			GameObject friends = Obj("FriendListGroup", ui);
			Label("FriendCountLabel", friends);
			Label("Label", Obj("FriendSearch", friends), "Friend Search...");
			Button("SearchButton", friends, cm, "FriendSearch", 300, 700);
			// MapTabButton calls NewTabClick, the same handler as NewTabButton.
			Button("MapTabButton", friends, cm, "NewTabClick", -300, 700);

			cm.AddComponent<CustomManager>();
		}
	}
}
