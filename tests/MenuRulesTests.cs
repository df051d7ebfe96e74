using System.Collections.Generic;
using Host;
using Soomla.Store;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The rules of my maps, user maps, uploads, the shop and the Manager's requests.</summary>
	public class MenuRulesTests : GameTest
	{
		[Fact]
		public void MyMapsPlayAndEditAnOwnMapAndReopenTheRecentSave()
		{
			// A named device rather than a new player, so slot 1 already holds the map "Mango
			// Garden" to play and edit.
			Login("seed-mango");
			Cmd("load MakeSelect");
			// No makeMapInfo.dat yet: no recent save to reopen.
			Assert.Null(new FileReadWrite().ReadStringFromFile("makeMapInfo.dat"));
			Assert.Null(Find("RecentSaveButton"));

			Cmd("click slotGrid/1");
			Cmd("click MapInfoPanel/PlayButton");
			Assert.Equal("Play", Application.loadedLevelName);
			Assert.Equal(Manager.GameMode.USERMAP, mgr.gameMode);
			Assert.Equal(4, GameData.tokenCnt);
			string code = mgr.mapStr;

			Cmd("load MakeSelect");
			Cmd("click slotGrid/1");
			Cmd("click MapInfoPanel/EditButton");
			Assert.Equal("Make", Application.loadedLevelName);
			Assert.Equal(code, mgr.editMapStr);
			Assert.Equal("Mango Garden", mgr.editMapName);
			Assert.Equal(4, GameData.tokenCnt);

			// Testing saves the map being made; My maps then offers it again.
			Cmd("click TestBtn");
			Assert.Equal("Play", Application.loadedLevelName);
			Cmd("load MakeSelect");
			Assert.NotNull(Find("RecentSaveButton"));
			// Blanking these fields shows that the recent-save button restores the slot, name and
			// map string itself, not what the Manager still held.
			mgr.mapStr = mgr.mapName = mgr.mapSlotNum = "";
			Cmd("click RecentSaveButton");
			Assert.Equal("Make", Application.loadedLevelName);
			Assert.Equal("1", mgr.mapSlotNum);
			Assert.Equal("Mango Garden", mgr.mapName);
			Assert.Equal(code, mgr.mapStr);
		}

		[Fact]
		public void BuyingSlotsNeverPaysAndOnlyAVerifiedReceiptAddsThem()
		{
			Login();
			Cmd("load MakeSelect");
			Transform grid = Find("slotGrid").transform;
			Cmd("click ShopButton");
			Cmd("click PopupPanel/MapList/ThreeItem/BuyButton");
			// The shop button alone never adds slots: a new player keeps 3.
			Assert.Equal(3, grid.childCount);

			// A purchase reported by the store is checked with the server, which refuses the receipt.
			StoreEvents.OnMarketPurchase(StoreInfo.Goods[0], "token", new Dictionary<string, string>());
			// The wait lets the server's reply to the receipt check arrive before the alert is
			// read.
			Cmd("wait 0.1");
			Assert.Equal("Invalid Receipt.", mgr.alertPanel.transform.Find("Label").GetComponent<UILabel>().text);
			Assert.Equal(3, grid.childCount);
			Assert.False(GameData.purchaseFlag || GameData.purchaseOfFlag);

			// A verified receipt for ten slots: the list grows to 13 and can be dragged.
			Object.FindObjectOfType<MakeSelectMgr>().ShopVerifyAction("{\"rst\":\"map\",\"cnt\":10}");
			Cmd("wait 0.1");
			Assert.Equal(13, grid.childCount);
			Assert.Equal(13, GameData.MapSlotList.Count);
			Assert.True(Find("SlotPanel").GetComponent<UIDraggablePanel>().enabled);
			Assert.Equal("0/13", Find("ShopButton/Label").GetComponent<UILabel>().text);
		}

		[Fact]
		public void UploadAfterATestUpdatesTheNameOrAsksForASlot()
		{
			Login("seed-mango");
			string map = new MapText("a").Row(0, 0, 2).Set(2, 0, "!").ToString();
			// With mapSeq, the slot and editMapStr matching the map being played, only the name
			// differs, so the button reads Update; slot "1" is index 0 of MapSlotList.
			mgr.mapSeq = 1;
			mgr.mapSlotNum = "1";
			mgr.editMapStr = map;
			mgr.editMapName = "Mango Garden";
			Play(map, Manager.GameMode.MAKE);
			mgr.mapName = "Mango Park";
			Commands.Drag(30, 0, 1);
			Assert.Equal("Update", Find("EndGame/TestClear/Buttons/UploadButton/Label").GetComponent<UILabel>().text);
			Cmd("click EndGame/TestClear/Buttons/UploadButton");
			Assert.Equal("Main", Application.loadedLevelName);
			Assert.Equal("Mango Park", GameData.MapSlotList[0]["mapName"]);

			// A changed map goes to the slot the player picks: the empty third one.
			mgr.mapSeq = 1;
			mgr.mapSlotNum = "1";
			// An edited string that differs from the played map makes the upload ask for a slot
			// instead of updating.
			mgr.editMapStr = "changed";
			Play(map, Manager.GameMode.MAKE);
			mgr.mapName = "Mango Three";
			Commands.Drag(30, 0, 1);
			Cmd("click EndGame/TestClear/Buttons/UploadButton");
			Assert.Equal(3, Find("slotGrid").transform.childCount);
			Cmd("click slotGrid/3");
			// Picking the empty slot 3 clears mapSeq to -1, so the map goes up as new and myMapCnt
			// rises to 3.
			Assert.Equal(-1, mgr.mapSeq);
			Cmd("click SlotSelectPanel/UploadButton");
			Assert.Equal("Main", Application.loadedLevelName);
			Assert.Equal("Mango Three", GameData.MapSlotList[2]["mapName"]);
			Assert.Equal(3, GameData.myMapCnt);

			// A new map in the second slot, then a new name for it, past the empty first slot.
			Login();
			mgr.mapSeq = -1;
			mgr.mapSlotNum = "2";
			Play(map, Manager.GameMode.MAKE);
			mgr.mapName = "First";
			Commands.Drag(30, 0, 1);
			Cmd("click EndGame/TestClear/Buttons/UploadButton");
			Assert.Equal("First", GameData.MapSlotList[1]["mapName"]);
			// The mapSeq the server gave the first upload makes the second one, with the same map
			// and edit name, an update of slot 2.
			mgr.mapSeq = int.Parse(GameData.MapSlotList[1]["mapSeq"].ToString());
			mgr.editMapStr = map;
			mgr.editMapName = "First";
			Play(map, Manager.GameMode.MAKE);
			mgr.mapName = "Second";
			Commands.Drag(30, 0, 1);
			Cmd("click EndGame/TestClear/Buttons/UploadButton");
			Assert.Equal("Main", Application.loadedLevelName);
			Assert.Equal("Second", GameData.MapSlotList[1]["mapName"]);
		}

		[Fact]
		public void UserMapPlayRecordsAClearAndAFailAndReplaysForAToken()
		{
			Login();
			string map = new MapText().Row(0, 0, 2).Set(2, 0, "!").ToString();
			// mapSeq 2 names the user map on the server; MapRankList later asks for the ranks of
			// the same map.
			mgr.mapSeq = 2;
			Play(map, Manager.GameMode.USERMAP);
			Commands.Drag(30, 0, 1);
			Assert.True(Until(() => Find("EndGame/Clear/newRecordClear") != null));
			Assert.Equal(1, GameData.mapClearCnt);
			Assert.Equal(300, mgr.rewardJoule);

			Play(map, Manager.GameMode.USERMAP);
			// Fifty seconds run the clock out, so the fail screen shows.
			Cmd("wait 50");
			Assert.Null(Find("EndGame/FailShowAds"));
			Cmd("click EndGame/Fail/Buttons/MultiReplayButton");
			Assert.Equal(4, GameData.tokenCnt);
			Assert.Equal("Play", Application.loadedLevelName);
			// The replay plays a different map string of at least mapCodeLength characters.
			Assert.NotEqual(map, mgr.mapStr);
			Assert.True(mgr.mapStr.Length >= GameData.mapCodeLength);

			// The server counted both plays and ranks the clear.
			Cmd("load Custom");
			mgr.MapRankList("2");
			Cmd("wait 0.1");
			Assert.Equal("1", Find("MyRankLabel").GetComponent<UILabel>().text);

			// A fail with time left is recorded once.
			GameManager gm = Play(map, Manager.GameMode.USERMAP);
			// Clearing log leaves only the requests made after this fail, so one userMapRecord
			// line means one record.
			log.Clear();
			gm.FailGame();
			Cmd("wait 1");
			Assert.Single(log, line => line.EndsWith("/userMapRecord"));
		}

		[Fact]
		public void ManagerShowsANetworkErrorAndRaisesTheGrade()
		{
			Login();
			// 1050 J is the least for grade 1 (1049 is still grade 0), so gaining 49 is not enough
			// and gaining 1 is.
			Assert.False(mgr.CheckGradeUp(49));
			Assert.Null(Find("Manager/GradeUpPanel"));
			Assert.True(mgr.CheckGradeUp(1));
			Assert.Equal("1", Find("Manager/GradeUpPanel/NewGradeLabel").GetComponent<UILabel>().text);
			Assert.Equal(1050, GameData.totalJoule);

			// With the server stopped, the request the Custom scene makes fails and the Manager's
			// alert shows the error.
			server.Stop();
			Cmd("load Custom");
			Assert.Equal("Network Error", mgr.alertPanel.transform.Find("Label").GetComponent<UILabel>().text);
		}
	}
}
