using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The editor's rules: budget, combo limit, CheckMap, loading, zoom, and the maze strings.</summary>
	public class MakeRulesTests : GameTest
	{
		MakeManager mm;

		void OpenEditor(int slot = 1)
		{
			Cmd("load MakeSelect");
			Cmd("click slotGrid/" + slot);
			mm = Object.FindObjectOfType<MakeManager>();
			// A player in the tutorial sees the editor's lesson first; its close button unlocks the editor.
			if (mgr.gameMode == Manager.GameMode.TUTORIAL) {
				Cmd("click Tutorial/box/closeBtn");
			}
		}

		static Tile TileAt(int x, int y)
		{
			return Object.FindObjectsOfType<Tile>().First(t => t.x == x && t.y == y && t.gameObject.activeSelf);
		}

		static void TapTile(int x, int y)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(TileAt(x, y).transform.position);
			Commands.Tap(p.x, p.y);
		}

		void Choose(string group, string tile)
		{
			Cmd("click TileTypeSelect/" + group);
			Cmd("click TileTypeList/" + group + "/" + tile);
			Cmd("click TileTypeList/" + group + "/BackButton");
		}

		static string Alert()
		{
			return Find("Alert/Label").GetComponent<UILabel>().text;
		}

		[Fact]
		public void PlacingKeepsToTheJouleBudgetAndTheComboLimit()
		{
			Login();
			OpenEditor();
			Cmd("click MakeMapSelect/Easy");
			// An Easy maze at grade 0: 1000 J less a joule a brick, and no combo allowed.
			int bricks = Object.FindObjectsOfType<Tile>().Count(t => t.GetComponent<UISprite>().spriteName == "brick0");
			Assert.Equal(1000 - bricks, mm.currentJ);
			Assert.Equal(0, mm.comboLimit);

			Choose("Traps", "napalm");
			TapTile(6, 6);
			TapTile(10, 10);
			Assert.Equal(1000 - bricks - 600, mm.currentJ);
			TapTile(14, 14);
			Assert.Equal("Map cost limit is 1000J", Alert());
			Assert.Equal(1000 - bricks - 600, mm.currentJ);
			Assert.Equal((bricks + 600).ToString(), Find("JCostLabel").GetComponent<UILabel>().text);

			// The same trap again takes it off and gives its joule back.
			TapTile(10, 10);
			Assert.Equal(1000 - bricks - 300, mm.currentJ);

			// A trap two cells from another along an open line would make a combo.
			int x = Enumerable.Range(1, 8).Select(i => 2 * i).First(i => TileAt(i + 1, 2).GetComponent<UISprite>().spriteName == "road");
			Choose("Traps", "pepper");
			TapTile(x, 2);
			TapTile(x + 2, 2);
			Assert.Equal("Too much Combo! Max combo count : 0", Alert());
			Assert.Equal(0, mm.curComboCount);

			// Walls go on road; the start keeps road.
			Choose("Tiles", "metalWall");
			TapTile(0, 0);
			Assert.Equal("road", TileAt(0, 0).GetComponent<UISprite>().spriteName);
		}

		[Fact]
		public void CheckMapNamesEachError()
		{
			Login();
			// Maps opened for editing, as My maps hands them over.
			mgr.mapName = "Walls";
			mgr.mapSizeLevel = 1;
			mgr.mapStr = new MapText("a").Set(2, 0, "!").ToString();
			Cmd("load Make");
			Cmd("click Tutorial/box/closeBtn");
			mm = Object.FindObjectOfType<MakeManager>();
			Cmd("click TestBtn");
			Assert.Equal("StartPoint is invalid.", Alert());

			mgr.mapStr = new MapText().Row(0, 0, 4).Set(1, 0, "0C").Set(2, 0, "0D").Set(4, 0, "!").ToString();
			Cmd("load Make");
			mm = Object.FindObjectOfType<MakeManager>();
			Assert.Equal(1, mm.curComboCount);
			Cmd("click TestBtn");
			Assert.Equal("Too much Combo! Max combo count : 0", Alert());

			// Eleven chained pairs, more than the ten combo boxes made at the start, are all drawn.
			MapText traps = new MapText().Row(0, 0, 13).Set(13, 0, "!");
			for (int x = 1; x <= 12; x++) {
				traps.Set(x, 0, "0C");
			}
			mgr.mapStr = traps.ToString();
			Cmd("load Make");
			mm = Object.FindObjectOfType<MakeManager>();
			Assert.Equal(11, mm.curComboCount);
			Assert.Equal(11, Find("Map").GetComponentsInChildren<UISprite>().Count(s => s.spriteName == "comboLine"));
			Assert.Equal("1000", Find("JLimitLabel").GetComponent<UILabel>().text);

			OpenEditor();
			Cmd("click MakeMapSelect/Easy");
			Cmd("click TestBtn");
			Assert.Equal("Endpoint is not set", Alert());
			Choose("Tiles", "endPoint");
			TapTile(2, 2);
			Cmd("type StageNum");
			Cmd("click TestBtn");
			Assert.Equal("Mapname is empty", Alert());
			Assert.Equal("Make", Application.loadedLevelName);

			// A blank map of a smaller size has no exit until one is placed.
			Login("seed-mango");
			OpenEditor(3);
			Cmd("click MakeMapSelect/Normal");
			Choose("Tiles", "endPoint");
			TapTile(20, 20);
			Cmd("select LevelPopList Easy");
			Cmd("type StageNum Blank");
			Cmd("click TestBtn");
			Assert.Equal("Endpoint is not set", Alert());
		}

		[Fact]
		public void AMapSavedInPlayLoadsBackIntoTheEditorAsItWasMade()
		{
			Login();
			// A marsh on the last cell of column 0, the exit at (3, 0), bricks around.
			string map = new MapText("a").Row(0, 0, 2).Set(0, 18, "0C").Set(3, 0, "!").ToString();
			Play(map, Manager.GameMode.MAKE);
			mgr.mapName = "Saved";
			Commands.Drag(30, 0, 2);
			Cmd("click EndGame/TestClear/Buttons/SaveButton");
			Assert.Equal("Saved/" + map, new FileReadWrite().ReadStringFromFile("mapInfo.dat").Single());

			mgr.mapName = "Other";
			OpenEditor();
			Cmd("click MakeMapSelect/Easy");
			Cmd("type StageNum Saved");
			Cmd("click LoadBtn");

			Transform marsh = Find("Map").GetComponentsInChildren<UISprite>().First(s => s.spriteName == "marsh").transform;
			Assert.Equal(new Vector3(0, 18 * 32, 0), marsh.localPosition);
			Assert.Equal(new Vector3(96, 0, 0), Find("endPointTile").transform.localPosition);
			Assert.Equal(1000 - 50 - (361 - 5), mm.currentJ);
			Assert.Equal("Saved", Find("StageNum").GetComponentInChildren<UILabel>().text);
			Assert.Equal(0, mm.CheckMap());
		}

		[Fact]
		public void ZoomShowsTwentyCellsAcrossAndMovesByFour()
		{
			// Normal, 25 cells, for a player of grade 4.
			Login("seed-mango");
			OpenEditor(3);
			Cmd("click MakeMapSelect/Normal");
			Transform map = Find("Map").transform;
			Vector3 cell13 = Camera.main.WorldToScreenPoint(TileAt(1, 3).transform.position);

			// Zoomed in, the view starts at the start corner: cell (0,0) is the corner cell of a 20-cell view.
			Cmd("click ZoomBtn");
			Vector3 corner = Camera.main.WorldToScreenPoint(TileAt(0, 0).transform.position);
			Assert.Equal(540 - 512 + 25.6f, corner.x, 1);
			Assert.Equal(960 - 512 + 25.6f, corner.y, 1);
			Assert.Equal("Zoom\nOut", Find("ZoomBtn/Label").GetComponent<UILabel>().text);
			Assert.Null(Find("Line"));
			Assert.Equal(1.6f, map.localScale.x, 3);
			Vector3 start = map.localPosition;
			Cmd("click MoveGroup/right");
			Assert.Equal(start.x - 204.8f, map.localPosition.x, 2);
			Cmd("click MoveGroup/up");
			Assert.Equal(start.y - 204.8f, map.localPosition.y, 2);
			Cmd("click MoveGroup/left");
			Assert.Equal(start.x, map.localPosition.x, 2);

			Cmd("click ZoomBtn");
			Assert.NotNull(Find("Line"));
			Assert.Equal(1024f / (32 * 25), map.localScale.x, 3);
			Assert.Equal(cell13, Camera.main.WorldToScreenPoint(TileAt(1, 3).transform.position));
		}

		[Fact]
		public void RandomMapStringsAreMazesOfTheSize()
		{
			Login();
			OpenEditor();
			string maze = mm.GetComponent<MakeRandomMap>().MakeMap(10, 10);
			Assert.Equal(19 * 19, maze.Length);
			// Every cell (even x, even y) is road, and every road is reached from the start.
			for (int x = 0; x < 19; x += 2) {
				for (int y = 0; y < 19; y += 2) {
					Assert.Equal('0', maze[x * 19 + y]);
				}
			}
			bool[] seen = new bool[maze.Length];
			System.Collections.Generic.Stack<int> open = new System.Collections.Generic.Stack<int>();
			open.Push(0);
			seen[0] = true;
			while (open.Count > 0) {
				int i = open.Pop();
				foreach (int n in new[] { i - 19, i + 19, i % 19 > 0 ? i - 1 : -1, i % 19 < 18 ? i + 1 : -1 }) {
					if (n >= 0 && n < maze.Length && !seen[n] && maze[n] == '0') {
						seen[n] = true;
						open.Push(n);
					}
				}
			}
			Assert.Equal(maze.Count(c => c == '0'), seen.Count(s => s));
			Assert.Contains('a', maze);

			// Wider than high: a corner between four cells is a wall where a wall of its cell, or
			// both walls of the cells beside it, meet.
			Random.seed = 1;
			for (int n = 0; n < 5; n++) {
				string wide = mm.GetComponent<MakeRandomMap>().MakeMap(10, 4);
				Assert.Equal(19 * 7, wide.Length);
				for (int x = 0; x < 9; x++) {
					for (int y = 0; y < 3; y++) {
						bool wall = wide[2 * x * 7 + 2 * y + 1] == 'a' || wide[(2 * x + 1) * 7 + 2 * y] == 'a'
							|| wide[(2 * x + 1) * 7 + 2 * y + 2] == 'a' && wide[(2 * x + 2) * 7 + 2 * y + 1] == 'a';
						Assert.Equal(wall ? 'a' : '0', wide[(2 * x + 1) * 7 + 2 * y + 1]);
					}
				}
			}

			Cmd("click MakeMapSelect/Easy");
			Cmd("click RandomBtn");
			Assert.Equal(19 * 19, Object.FindObjectsOfType<Tile>().Count(t => t.gameObject.activeSelf));
		}

		[Fact]
		public void GradesAndStarsAtTheirBounds()
		{
			GameData.purchaseFlag = false;
			Assert.Equal("0", MazeUtil.XpToGrade(1049));
			Assert.Equal("1", MazeUtil.XpToGrade(1050));
			Assert.Equal("35", MazeUtil.XpToGrade(49782449));
			Assert.Null(MazeUtil.XpToGrade(49782450));
			GameData.purchaseFlag = true;
			Assert.Equal("4c", MazeUtil.XpToGrade(6791));
			Assert.Equal("31", MazeUtil.XpToGrade(544763));
			GameData.purchaseFlag = false;

			Assert.Equal(3, MazeUtil.CalcStarCount(2, 34.999f));
			Assert.Equal(2, MazeUtil.CalcStarCount(1, 35f));
			Assert.Equal(1, MazeUtil.CalcStarCount(1, 40f));
			Assert.Equal(2, MazeUtil.CalcStarCount(3, 40f));
			Assert.Equal(1, MazeUtil.CalcStarCount(3, 50f));
			Assert.Equal(2, MazeUtil.CalcStarCount(4, 50f));
			Assert.Equal(1, MazeUtil.CalcStarCount(4, 60f));
		}
	}
}
