/*
 * Drives the game through each feature by logging in and then issuing text commands, clicks,
 * drags, presses and taps, the way a player moves through the scenes: the single-stage list, play,
 * traps, the tutorial, the map editor, my maps, the user-map list with friends, the random maze
 * and login. Each test then checks the scene name, UI sprites and labels, PlayerPrefs and the
 * static GameData and manager fields. A login with a named seed gives data that the assertions
 * count on; for example, seed-kiwi has four single stages and five tokens. Some results come only
 * after later frames, so the test polls with Until or issues a wait command before asserting.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>One short test for each feature, each from its start as the program runs it.</summary>
	public class FeatureTests : GameTest
	{
		/// <summary>
		/// Stage buttons are children of the cloned single group, named by their stage number from
		/// 1, so Icon(3) reads the icon of the third stage.
		/// </summary>
		static string Icon(int stage)
		{
			return Find("SingleList/stagePanel/singleGroup(Clone)/" + stage + "/icon").GetComponent<UISprite>().spriteName;
		}

		/// <summary>
		/// A stage counts as playable when its button's BoxCollider is enabled, because the
		/// collider is what takes the click.
		/// </summary>
		static bool Enabled(int stage)
		{
			return Find("SingleList/stagePanel/singleGroup(Clone)/" + stage).GetComponent<BoxCollider>().enabled;
		}

		[Fact]
		public void SingleStagesListClearedAndNextStagesAndPlayTheChosenOne()
		{
			Login("seed-mango");
			Cmd("load Single");

			// With seed-mango, stages 1 and 2 show cleared icons. Stage 3 shows the Disable icon
			// but stays clickable as the next stage to play. Stage 4 is locked.
			Assert.Equal("Stage_Icon_3", Icon(1));
			Assert.Equal("Stage_Icon_2", Icon(2));
			Assert.Equal("Stage_Icon_Disable", Icon(3));
			Assert.True(Enabled(1) && Enabled(2) && Enabled(3));
			Assert.False(Enabled(4));

			Cmd("click SingleList/stagePanel/singleGroup(Clone)/3");
			Assert.Equal("Play", Application.loadedLevelName);
			Assert.Equal(Manager.GameMode.SINGLE, mgr.gameMode);
			Assert.Equal("3", mgr.stageNum);
			// SingleData is zero-based, so stage "3" plays the map text at index 2.
			Assert.Equal(GameData.SingleData[2], mgr.mapStr);
			Assert.Equal(1, mgr.mapSizeLevel);
		}

		[Fact]
		public void PlayClearsAtTheExitAndFailsOnTimeOut()
		{
			Login();
			// Touch control is set before the stage loads, so the drag below steers the player.
			PlayerPrefs.SetString("controlMode", "touch");
			Cmd("load Single");
			Cmd("click SingleList/stagePanel/singleGroup(Clone)/1");
			GameManager gm = Object.FindObjectOfType<GameManager>();
			// The player object appears only some frames after the Play scene loads, so the test
			// polls for it before dragging.
			Assert.True(Until(() => gm.playerScript != null));

			Cmd("drag 30 0 3");
			Assert.True(Until(() => Find("EndGame/Clear/clearTime") != null));
			Assert.True(gm.isClear);
			// The server computed the reward from the time: three stars on a short stage.
			Assert.Equal(150, mgr.rewardJoule);
			Assert.Equal("1", GameData.SingleRecordList.Single()["stageNum"]);
			Assert.Equal(mgr.clearTimeStr, Find("EndGame/Clear/clearTime/clearTimeLabel").GetComponent<UILabel>().text);
			Assert.True(Until(() => Find("Manager/GradeUpPanel") != null));
			Cmd("click Manager/GradeUpPanel/CloseButton");
			Assert.NotNull(Find("EndGame/Clear/SingleButtons/ReplayButton"));

			// Replay loads a new GameManager, so gm is fetched again. With no input for 50 seconds
			// the stage times out instead of clearing. The fail popup that offers ads must be
			// cancelled before the fail buttons appear.
			Cmd("click EndGame/Clear/SingleButtons/ReplayButton");
			gm = Object.FindObjectOfType<GameManager>();
			Cmd("wait 50");
			Assert.False(gm.isClear);
			Cmd("click EndGame/FailShowAds/CancelButton");
			Assert.NotNull(Find("EndGame/Fail/Buttons/SingleReplayButton"));
		}

		[Fact]
		public void TrapsDoTheirEffectAndAChainedPairItsCombo()
		{
			Login();
			// A marsh alone, then a fish with a pepper two cells on.
			string map = new MapText().Row(0, 0, 12).Set(2, 0, "0C").Set(6, 0, "0D").Set(8, 0, "0E").Set(12, 0, "!").ToString();
			GameManager gm = Play(map);

			// A 0.6 s drag reaches only the marsh, which halves the player's speed to 0.5.
			Commands.Drag(30, 0, 0.6f);
			Assert.True(gm.playerScript.isSlow);
			Assert.Equal(0.5f, gm.playerScript.speedAmount);

			// The longer drag crosses the chained pair at x 6 and 8. Their combo stops the player
			// for 10 s and leaves the trap slot at (8,0) empty.
			Commands.Drag(30, 0, 2.5f);
			Assert.True(gm.playerScript.isStop);
			Assert.Equal(10f, gm.playerScript.stopTime);
			Assert.True(gm.trapObjs[8, 0] == null);
		}

		[Fact]
		public void TutorialMarkersSwitchTheLessonsAndControlModes()
		{
			Login();
			// Without a seed, the login goes straight into tutorial mode, so no scene is loaded
			// here.
			Assert.Equal(Manager.GameMode.TUTORIAL, mgr.gameMode);
			GameManager gm = null;
			// The assignment inside the lambda keeps the GameManager that was found in gm for the
			// rest of the test.
			Assert.True(Until(() => (gm = Object.FindObjectOfType<GameManager>()) != null && gm.playerScript != null));
			Assert.Equal("touch", PlayerPrefs.GetString("controlMode"));
			UILabel title = gm.tutoPanel.transform.Find("tutoTitleLabel").GetComponent<UILabel>();

			Commands.Drag(30, 0, 5);
			Assert.Equal("Control 1 : Drag & Hold", title.text);
			Commands.Drag(0, 30, 2);
			// Reaching a marker writes the next control mode to PlayerPrefs, so each lesson switch
			// is checked there.
			Assert.Equal("button", PlayerPrefs.GetString("controlMode"));
			// The arrows: left, up, left along row 8 to the next marker.
			Commands.Press(340, 260, 2);
			Commands.Press(540, 460, 1);
			Commands.Press(340, 260, 3);
			Assert.Equal("path", PlayerPrefs.GetString("controlMode"));

			// Taps, a path window at a time, right along row 8 and back, then up to the last marker.
			foreach (int x in new[] { 4, 8, 12, 16, 18, 14, 10 }) {
				// Successive targets are at most four cells apart (16 to 18 is two), and after
				// each tap and 2 s the player must stand on that cell of row 8.
				Vector3 p = ScreenOf(gm, x, 8);
				Commands.Tap(p.x, p.y);
				Cmd("wait 2");
				Assert.Equal(new Vector2(x, 8), Cell(gm));
			}
			Assert.Equal("Change Control type", title.text);
			Vector3 last = ScreenOf(gm, 10, 10);
			Commands.Tap(last.x, last.y);
			Cmd("wait 3");
			Assert.Equal("2. Bomb", title.text);
			Assert.Equal("button", PlayerPrefs.GetString("controlMode"));

			Cmd("click BombBtn");
			Cmd("wait 0.5");
			// The bomb sets the map cell at (10,11), next to the player's last cell (10,10), to
			// '0'.
			Assert.Equal('0', gm.mapInfo[10, 11]);
			Commands.Press(540, 460, 2);
			Assert.NotNull(Find("EndGame/TutorialClear"));
			Assert.Equal(1, GameData.tutoNum);
		}

		[Fact]
		public void EditorBuildsChecksTestsAndUploadsAMap()
		{
			Login();
			PlayerPrefs.SetString("controlMode", "touch");
			Cmd("load MakeSelect");
			Cmd("click slotGrid/1");
			Assert.Equal("Make", Application.loadedLevelName);
			Cmd("click Tutorial/box/closeBtn");
			Cmd("click MakeMapSelect/Easy");
			MakeManager mm = Object.FindObjectOfType<MakeManager>();
			Assert.Equal("Easy", Find("LevelPopList").GetComponent<UIPopupList>().selection);
			// CheckMap returns 2 while the map has no exit. It returns 3 once the exit is placed
			// but the name is empty, and 0 once both are set.
			Assert.Equal(2, mm.CheckMap());

			// The exit goes on the road next to the start, the name in the label.
			Tile exitTile = Object.FindObjectsOfType<Tile>().First(t => (t.x == 1 && t.y == 0 || t.x == 0 && t.y == 1) && t.GetComponent<UISprite>().spriteName == "road");
			Cmd("click TileTypeSelect/Tiles");
			Cmd("click TileTypeList/Tiles/endPoint");
			// The tile's world position is turned into a screen point so the tap lands on that
			// tile.
			Vector3 p = Camera.main.WorldToScreenPoint(exitTile.transform.position);
			Commands.Tap(p.x, p.y);
			// Typing with no text leaves the name empty, which is the case that gives 3.
			Cmd("type StageNum");
			Assert.Equal(3, mm.CheckMap());
			Cmd("type StageNum My Maze");
			Assert.Equal(0, mm.CheckMap());

			Cmd("click TestBtn");
			Assert.Equal("Play", Application.loadedLevelName);
			Assert.Equal(Manager.GameMode.MAKE, mgr.gameMode);
			Assert.Single(new FileReadWrite().ReadStringFromFile("makeMapInfo.dat"));
			GameManager gm = Object.FindObjectOfType<GameManager>();
			Assert.True(Until(() => gm.playerScript != null));

			// The drag offset is the exit's cell coordinates times 30, so an exit at (1,0) gives a
			// drag of (30, 0).
			Commands.Drag(exitTile.x * 30, exitTile.y * 30, 1);
			Assert.True(Until(() => Find("EndGame/TestClear/Buttons/UploadButton") != null));
			Cmd("click EndGame/TestClear/Buttons/UploadButton");
			Assert.True(Until(() => Application.loadedLevelName == "Main"));
			Assert.Equal("My Maze", GameData.MapSlotList[0]["mapName"]);
			Assert.Equal(1, GameData.myMapCnt);

			// A second login fills GameData again, so finding the name in slot 0 shows the upload
			// was kept.
			Login();
			Assert.Equal("My Maze", GameData.MapSlotList[0]["mapName"]);
		}

		[Fact]
		public void MyMapsListTheSlotsAndShowAMapsInfoAndRanking()
		{
			Login("seed-mango");
			Cmd("load MakeSelect");
			// seed-mango has three map slots, and its first is named Mango Garden.
			Assert.Equal(3, Find("InvenPanel/SlotPanel/slotGrid").transform.childCount);
			Assert.Equal("Mango Garden", Find("slotGrid/1/slotMapName").GetComponent<UILabel>().text);

			Cmd("click slotGrid/1");
			Assert.True(Until(() => Find("RankPanel") != null));
			// Opening a slot replaces the inventory panel with the map info and ranking panels.
			Assert.Null(Find("InvenPanel"));
			Assert.NotEqual("", Find("MapInfoPanel/PlayCount").GetComponent<UILabel>().text);
			Transform ranks = Find("RankPanel/RankGrid").transform;
			Assert.True(ranks.childCount > 0);
			Assert.Equal("Rank_1", ranks.GetChild(0).Find("RankSprite").GetComponent<UISprite>().spriteName);
		}

		[Fact]
		public void UserMapsListFilterRankAndKeepFriends()
		{
			Login();
			Cmd("load Custom");
			Transform list = Find("ListPanel/ListGrid").transform;
			// Without a seed the list fills with six maps once the reply arrives. The Normal
			// filter keeps two of them, and the count label shows "(2)".
			Assert.True(Until(() => list.childCount == 6));

			Cmd("select LevelPopList Normal");
			Assert.Equal(2, list.childCount);
			Assert.Equal("(2)", Find("MapCountLabel").GetComponent<UILabel>().text);

			Cmd("click ListPanel/ListGrid/CustomSelButton(Clone)/Button");
			Assert.True(Until(() => Find("RankPanel") != null));
			Assert.True(Find("RankPanel/RankGrid").transform.childCount > 0);

			Cmd("click RankButtonGroup/BackButton");
			Cmd("click MapButtonGroup/FriendTabButton");
			Assert.True(Until(() => Find("FriendListGroup") != null));
			Cmd("type FriendListGroup/FriendSearch Kiwi");
			Cmd("click FriendListGroup/SearchButton");
			Assert.True(Until(() => Find("FriendResultPanel") != null));
			Cmd("click FriendResultPanel/AddButton");
			Assert.True(Until(() => GameData.FriendTabList.Count == 1));
			Assert.Equal("Kiwi", Find("FriendListPanel/FriendGrid").transform.GetChild(0).Find("Nickname").GetComponent<UILabel>().text);

			Cmd("click FriendListPanel/FriendGrid/00_Kiwi/DelButton");
			Cmd("click FriendResultPanel/AddButton");
			Assert.True(Until(() => GameData.FriendTabList.Count == 0));
		}

		[Fact]
		public void RandomMazeReachesEveryCell()
		{
			Login();
			Cmd("load Make");
			Cmd("click Tutorial/box/closeBtn");
			MazeRandomMake maze = Object.FindObjectOfType<MazeRandomMake>();
			Cmd("click MazeBtn");
			for (int x = 0; x < 20; x++) {
				for (int y = 0; y < 20; y++) {
					// Every cell of the 20 by 20 grid must carry the Visited flag, so the
					// generated maze reaches all of it.
					Assert.True((maze[x, y] & MazeRandomMake.CellState.Visited) != 0);
				}
			}
			Assert.Contains(log, l => l.StartsWith("first x,y"));
		}

		[Fact]
		public void ManagerLoginFillsGameDataAndARefusedPlayShowsTheShortage()
		{
			Login("seed-kiwi");
			// These values all come from the seed-kiwi data filled in at login.
			Assert.Equal(4, GameData.SingleData.Count);
			Assert.Equal(5, GameData.tokenCnt);
			Assert.Equal(1500, GameData.joule);
			Assert.Equal(2, GameData.myMapCnt);
			Assert.Equal("Kiwi Cave", GameData.MapSlotList[0]["mapName"]);

			// The tokens are spent elsewhere; the count here still says one is left.
			for (int i = 0; i < 5; i++) {
				mgr.CustomPlay("1", "y", "userMapReplay");
				Cmd("wait 0.1");
			}
			Assert.Equal(0, GameData.tokenCnt);
			// Setting the local count to one after all five tokens are spent makes the play
			// request be refused. The alert then shows, and the scene stays on Custom.
			GameData.tokenCnt = 1;
			Cmd("load Custom");
			Cmd("click ListPanel/ListGrid/CustomSelButton(Clone)/Button");
			Assert.True(Until(() => Find("RankButtonGroup/PlayButton") != null));
			Cmd("click RankButtonGroup/PlayButton");
			Assert.True(Until(() => Find("Manager/AlertPanel") != null));
			Assert.Equal("Token Shortage.", mgr.alertPanel.transform.Find("Label").GetComponent<UILabel>().text);
			Assert.Equal("Custom", Application.loadedLevelName);
		}
	}
}
