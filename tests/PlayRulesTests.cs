using System.Collections;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The rules that play rests on: the map string, the bomb, traps and combos, paths, records.</summary>
	public class PlayRulesTests : GameTest
	{
		[Fact]
		public void LoadMapReadsTrapLettersAndTheShiftedExit()
		{
			Login();
			// A marsh on the last cell of column 0 belongs to that cell; the exit '!' is road shifted by 15.
			string map = new MapText().Row(0, 0, 3).Set(0, 18, "0C").Set(1, 1, "aB").Set(3, 0, "!").ToString();
			GameManager gm = Play(map);

			Assert.Equal(Trap.TrapType.MARSH, gm.trapObjs[0, 18].GetComponent<Trap>().trapType);
			Assert.Equal('0', gm.mapInfo[0, 18]);
			Assert.Equal(Trap.TrapType.COBWEB, gm.trapObjs[1, 1].GetComponent<Trap>().trapType);
			Assert.Equal('a', gm.mapInfo[1, 1]);
			Assert.Equal('0', gm.mapInfo[3, 0]);
			Assert.Equal(new Vector3(96, 0, 0), GameObject.Find("endPoint(Clone)").transform.localPosition);
			Assert.Equal("X 1", gm.bottomBack.transform.Find("MarshCount").GetComponent<UILabel>().text);
		}

		[Fact]
		public void BombBreaksBricksAndIceAndCobwebsButNotMetal()
		{
			Login();
			string map = new MapText().Row(0, 0, 0).Set(1, 0, "1").Set(2, 0, "b").Set(1, 1, "aB").ToString();
			GameManager gm = Play(map);

			// The cat slides on the ice up to the metal wall, then bombs its own cell.
			Commands.Drag(30, 0, 0.3f);
			Cmd("wait 1");
			Assert.Equal(new Vector2(1, 0), Cell(gm));
			Cmd("click BombBtn");
			Cmd("wait 0.3");

			Assert.Equal('0', gm.mapInfo[1, 0]);
			Assert.Equal('0', gm.mapInfo[1, 1]);
			Assert.Equal('b', gm.mapInfo[2, 0]);
			Assert.False(gm.tileObjs[1, 1].GetComponent<CircleCollider2D>().enabled);
			Assert.True(gm.trapObjs[1, 1] == null);
			Assert.Null(Find("BombBtn"));
		}

		/// <summary>The cat stands by trap t on the side given; SetCombo then names the partner it chains.</summary>
		static Trap.TrapType ComboFrom(GameManager gm, int x, int y, Vector3 catSide)
		{
			Trap t = gm.trapObjs[x, y].GetComponent<Trap>();
			gm.player.transform.localPosition = t.transform.localPosition + catSide * 20;
			return t.SetCombo();
		}

		[Fact]
		public void SetComboSearchesAheadBesideAndBackTowardTheCat()
		{
			Login();
			MapText map = new MapText("0");
			map.Set(10, 10, "0A").Set(12, 10, "0D");		// ahead of a cat coming from the left
			map.Set(10, 4, "0C").Set(10, 6, "0D");			// beside a cat coming from the left
			map.Set(4, 4, "0E").Set(6, 4, "0C");			// behind a cat coming from the right
			map.Set(4, 12, "0C").Set(5, 12, "a").Set(6, 12, "0D");	// a wall between
			map.Set(14, 16, "0E");
			GameManager gm = Play(map.ToString(), Manager.GameMode.SINGLE, "button");

			Assert.Equal(Trap.TrapType.FISH, ComboFrom(gm, 10, 10, Vector3.left));
			Assert.Equal(Trap.TrapType.FISH, ComboFrom(gm, 10, 4, Vector3.left));
			Assert.Equal(Trap.TrapType.MARSH, ComboFrom(gm, 4, 4, Vector3.right));
			Assert.Equal(Trap.TrapType.NONE, ComboFrom(gm, 4, 12, Vector3.left));
			// The chained trap is armed: its own trigger takes the combo branch for 3 s.
			Assert.True(gm.trapObjs[12, 10].GetComponent<Trap>().isComboOn);

			// A spent pepper is marked used for every other trap's search.
			gm.player.transform.localPosition = new Vector3(14 * 32, 16 * 32, -2);
			Cmd("wait 0.2");
			Trap pepper = gm.trapObjs[14, 16].GetComponent<Trap>();
			Assert.True(pepper.isUsed);
			Assert.False(pepper.gameObject.activeSelf);
		}

		[Fact]
		public void TrapCombosApplyTheirEffectsAndCuts()
		{
			Login();
			MapText map = new MapText().Row(0, 0, 18);
			map.Set(2, 0, "0C").Set(3, 0, "0B");		// marsh + cobweb: the web holds the cat, combo cut in slot 2
			map.Set(0, 1, "0").Set(0, 2, "0").Set(0, 3, "0D");	// a fish above the start
			GameManager gm = Play(map.ToString());

			Commands.Drag(30, 0, 0.6f);
			Assert.Equal("Cut_marsh", Find("Cut1").GetComponentInChildren<UISprite>().spriteName);
			Assert.Equal("Cut_cobweb2", Find("Cut2").GetComponentInChildren<UISprite>().spriteName);
			Assert.Equal('z', gm.mapInfo[3, 0]);
			Cmd("wait 4");
			Assert.Equal('0', gm.mapInfo[3, 0]);

			// A second cut in the same slot within 2 s stays on screen its full time.
			gm.ShowCut("Cut_pepper", 1);
			Cmd("wait 1");
			gm.ShowCut("Cut_fish", 1);
			Cmd("wait 1.2");
			Assert.Equal(new Vector3(-540, 350, -1), Find("Cut1").transform.localPosition);

			// Facing up, the fish turns the cat and its animation, and both turn back.
			gm.player.transform.localPosition = Vector3.zero;
			Commands.Drag(0, 30, 1.2f);
			Assert.True(gm.playerScript.isStop);
			Assert.Equal(new Vector3(0, 0, 180), gm.player.transform.localEulerAngles);
			Cmd("wait 6");
			Assert.False(gm.playerScript.isStop);
			Assert.Equal(Vector3.zero, gm.player.transform.Find("fishAni").localEulerAngles);
		}

		[Fact]
		public void WallsStopTheCatWhateverWayItIsPushed()
		{
			Login();
			// The exit behind a brick can't be reached: not by the first drag, nor by one sideways into a wall.
			GameManager gm = Play(new MapText().Row(0, 0, 3).Set(4, 0, "a").Set(5, 0, "!").ToString());
			Commands.Drag(30, 0, 1.5f);
			Commands.Drag(0, 30, 1.5f);
			Cmd("wait 1");
			Assert.Equal(new Vector2(3, 0), Cell(gm));
			Assert.False(gm.isEnd);
		}

		[Fact]
		public void AHeldCobwebBlocksItsCellUntilItsTimeIsUp()
		{
			Login();
			GameManager gm = Play(new MapText().Row(0, 0, 10).Set(3, 0, "0B").ToString());
			Commands.Drag(30, 0, 1);
			Commands.Drag(-30, 0, 1);
			Assert.Equal(new Vector2(4, 0), Cell(gm));
			Cmd("wait 4");
			Commands.Drag(-30, 0, 1.5f);
			Assert.Equal(new Vector2(0, 0), Cell(gm));
		}

		[Fact]
		public void NapalmFireFailsTheCatItReachesOnce()
		{
			Login();
			mgr.mapSeq = 2;
			GameManager gm = Play(new MapText().Row(0, 0, 12).Set(6, 0, "0A").Set(12, 0, "!").ToString(), Manager.GameMode.USERMAP);

			// The cat walks into the blast's reach and stops; the fire spreads after the blinks.
			Commands.Drag(30, 0, 0.8f);
			Assert.True(gm.trapObjs[6, 0].GetComponent<Trap>().isUsed);
			Assert.False(gm.isEnd);
			Cmd("wait 2.5");
			Assert.True(gm.isEnd);
			Assert.NotNull(Find("EndGame/Fail"));
			Assert.Contains(Object.FindObjectsOfType<Fire>(), f => f.isBurning);
			// One fail screen: the user map's "N" record goes to the server once.
			Cmd("wait 1");
			Assert.Single(log, line => line.EndsWith("/userMapRecord"));
		}

		[Fact]
		public void PathFindStaysInItsWindowAndSaysWhenThereIsNoPath()
		{
			Login();
			string map = new MapText().Row(0, 0, 18).Set(3, 3, "0").ToString();
			GameManager gm = Play(map, Manager.GameMode.SINGLE, "path");
			PathFind pathFind = gm.GetComponent<PathFind>();

			List<Vector2> path = pathFind.FindPath(5, 0);
			Assert.Equal(6, path.Count);
			Assert.Equal(new Vector2(5, 0), path[0]);
			Assert.Equal(new Vector2(0, 0), path[5]);
			Assert.Equal(7, pathFind.maxX);
			Assert.Null(pathFind.FindPath(9, 0));
			Assert.Null(pathFind.FindPath(3, 3));

			// A tap on a cell out of reach shows the red mark and the cat stays.
			Vector3 p = ScreenOf(gm, 3, 3);
			Commands.Tap(p.x, p.y);
			Assert.Equal(Color.red, gm.touchEffect.GetComponent<SpriteRenderer>().color);
			Assert.Equal(new Vector2(0, 0), Cell(gm));
		}

		[Fact]
		public void PauseStopsMovesAndTheClockAndResumeGoesOn()
		{
			Login();
			string map = new MapText().Row(0, 0, 18).ToString();
			GameManager gm = Play(map);

			Cmd("click PauseBtn");
			Assert.True(gm.isPause);
			float clock = gm.calcTime;
			Commands.Drag(30, 0, 0.5f);
			Cmd("doubletap");
			Assert.Equal(new Vector2(0, 0), Cell(gm));
			Assert.Equal(1, gm.bombCount);
			Assert.Equal(clock, gm.calcTime);

			// Help from the pause menu leaves the game paused when it closes.
			Cmd("click PauseMenu/TutorialButton");
			Cmd("click Tutorial/CloseButton");
			Cmd("wait 1");
			Assert.Equal(clock, gm.calcTime);

			Cmd("click PauseMenu/ResumeButton");
			Assert.False(gm.isPause);
			Commands.Drag(30, 0, 0.5f);
			Assert.NotEqual(new Vector2(0, 0), Cell(gm));
		}

		[Fact]
		public void TheSettingChosenInPlayTakesEffectAtOnce()
		{
			Login();
			GameManager gm = Play(new MapText().Row(0, 0, 18).ToString());
			Cmd("click PauseBtn");
			Cmd("click PauseMenu/SettingButton");
			Cmd("click Manager/SettingPanel/button");
			Cmd("click Manager/SettingPanel/SoundOff");
			Cmd("click Manager/SettingPanel/CloseButton");
			Cmd("click PauseMenu/ResumeButton");

			Assert.Equal("button", PlayerPrefs.GetString("controlMode"));
			Assert.True(gm.playerScript.footStepSnd.mute);
			Commands.Press(740, 260, 0.5f);
			Assert.NotEqual(new Vector2(0, 0), Cell(gm));
		}

		[Fact]
		public void SingleRecordKeepsTheBestTimeAndTheAdRetryCountsItsTime()
		{
			Login();
			PlayerPrefs.SetString("controlMode", "touch");
			Cmd("load Single");
			Cmd("click SingleList/stagePanel/singleGroup(Clone)/1");
			GameManager gm = Object.FindObjectOfType<GameManager>();
			Cmd("wait 50");
			Cmd("click EndGame/FailShowAds/OKButton");
			Assert.True(Until(() => gm.showAdsFlag));
			Commands.Drag(30, 0, 3);
			Assert.True(Until(() => GameData.SingleRecordList.Count == 1));

			// One elapsed time, the 45 s and the retry's, for the stars, the server and the record.
			Assert.True(mgr.clearTime > 45);
			Assert.Equal(mgr.clearTimeStr, GameData.SingleRecordList[0]["recordTime"]);
			Assert.Equal(50, mgr.rewardJoule);

			mgr.clearTime = 60;
			gm.SingleRecordAction("{\"rst\":\"Y\",\"reward\":50}");
			Assert.Equal(mgr.clearTimeStr, GameData.SingleRecordList[0]["recordTime"]);
			mgr.clearTime = 40;
			gm.SingleRecordAction("{\"rst\":\"Y\",\"reward\":50}");
			Assert.Equal("40.000", GameData.SingleRecordList[0]["recordTime"]);
			Assert.Single(GameData.SingleRecordList);
		}

		[Fact]
		public void DragsAreScaledToA1080WideScreen()
		{
			Screen.SetResolution(1440, 2560, true);
			try {
				Login();
				GameManager gm = Play(new MapText().Row(0, 0, 18).ToString());
				// 5 pixels on 1440 are 3.75 on 1080: under the turn threshold, the cat stays.
				Commands.Drag(5, 0, 0.5f);
				Assert.Equal(Vector3.zero, gm.player.transform.localPosition - new Vector3(0, 0, -2));
				Commands.Drag(6, 0, 0.5f);
				Assert.True(gm.player.transform.localPosition.x > 0);
			} finally {
				Screen.SetResolution(1080, 1920, true);
			}
		}
	}
}
