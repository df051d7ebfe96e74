/*
 * Runs a Unity screen that lists user-made maps by tab, shows the rankings for a chosen map, and
 * manages a friend list, using NGUI widgets found by name in Awake. Tab and button handlers ask
 * the shared Manager to send a request. The public *Action methods take a JSON reply string, parse
 * it with MiniJSON and store the results in GameData's static lists. OnSelectionChange filters the
 * active tab's list by the level popup and hands it to ListView, which rebuilds the grid rows.
 * Each view shows one of the map list, rank view or friend list by toggling the same set of
 * panels. State shared across calls includes currentTab, the alert text in message, the pending
 * delete nickname, and Manager's mapSeq and mapName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomManager : MonoBehaviour
{
	private FileReadWrite fileMgr;
	private Manager mgr;
	/// <summary>
	/// Chooses which GameData list OnSelectionChange filters and which tab button ButtonActive
	/// greys out. Friend covers both the friend list and a friend's map list.
	/// </summary>
	public TabMode currentTab;
	/// <summary>
	/// Starts false, so the first OnSelectionChange call only sets it and returns without
	/// rebuilding the list.
	/// </summary>
	private bool tabFlag;
	private GameObject mapListPanelObj;
	private GameObject rankListPanelObj;
	private GameObject alertPanel;
	private GameObject friendListPanel;
	private GameObject friendResultPanel;
	private GameObject mapLevelPanel;
	private GameObject listBackgroundObj;
	private GameObject mapListGridObj;
	private GameObject rankListGridObj;
	private GameObject friendListGridObj;
	private GameObject mapButtonsObj;
	private GameObject rankButtonsObj;
	private GameObject friendListObj;
	private GameObject popList;
	private GameObject buttonPrefab;
	private GameObject rankLabelPrefab;
	private GameObject friendPrefab;
	private UILabel myRankLabel;
	private UILabel myRankTime;
	private UILabel playCntLabel;
	private UILabel clearCntLabel;
	private UILabel friendNickname;
	private UILabel mapCountLabel;
	private UISprite mapGradeImage;
	/// <summary>
	/// Holds the nickname picked in FriendDeleteButton until FriendDelete sends it.
	/// FriendDeleteAction clears it when a reply arrives.
	/// </summary>
	private string delFriendNick;
	/// <summary>
	/// Shared text buffer: callers fill it first, then ShowAlert or a panel label displays whatever
	/// it holds.
	/// </summary>
	private string message;

	public enum TabMode
	{
		New = 0,
		Popular = 1,
		Difficult = 2,
		Friend = 3,
		Recent = 4
	}

	/// <summary>
	/// GameObject.Find only returns active objects, so every panel is looked up while still active
	/// and is hidden afterwards. Reordering these lines would leave null references.
	/// </summary>
	private void Awake()
	{
		fileMgr = new FileReadWrite();
		mgr = FindObjectOfType<Manager>();
		mgr.GetComponent<AudioSource>().enabled = true;
		mgr.TokenLabel();
		alertPanel = mgr.alertPanel;

		// Clicks on the token group are sent to the Manager object, not to this component.
		GameObject.Find("TokenGroup").GetComponent<UIButtonMessage>().target = GameObject.Find("Manager");
		listBackgroundObj = GameObject.Find("ListBox").transform.Find("Sprite").gameObject;
		mapListPanelObj = GameObject.Find("ListPanel");
		rankListPanelObj = GameObject.Find("RankPanel");
		friendListPanel = GameObject.Find("FriendListPanel");
		friendResultPanel = GameObject.Find("FriendResultPanel");
		mapLevelPanel = GameObject.Find("MapLevelPanel");
		mapListGridObj = GameObject.Find("ListGrid");
		rankListGridObj = GameObject.Find("RankGrid");
		friendListGridObj = GameObject.Find("FriendGrid");
		mapButtonsObj = GameObject.Find("MapButtonGroup");
		rankButtonsObj = GameObject.Find("RankButtonGroup");
		friendListObj = GameObject.Find("FriendListGroup");
		buttonPrefab = Resources.Load("Prefabs/CustomSelButton") as GameObject;
		rankLabelPrefab = Resources.Load("Prefabs/RankLabel") as GameObject;
		friendPrefab = Resources.Load("Prefabs/FriendButton") as GameObject;
		myRankLabel = GameObject.Find("MyRankLabel").GetComponent<UILabel>();
		myRankTime = GameObject.Find("MyRankTime").GetComponent<UILabel>();
		playCntLabel = GameObject.Find("PlayCount").GetComponent<UILabel>();
		clearCntLabel = GameObject.Find("ClearCount").GetComponent<UILabel>();
		friendNickname = GameObject.Find("FriendSearch").GetComponentInChildren<UILabel>();
		mapCountLabel = GameObject.Find("MapCountLabel").GetComponent<UILabel>();
		mapGradeImage = GameObject.Find("MapGradeImage").GetComponent<UISprite>();

		// The rank and friend views start hidden, so the map list is the first view shown.
		rankButtonsObj.SetActive(false);
		rankListPanelObj.SetActive(false);
		friendListObj.SetActive(false);
		friendListPanel.SetActive(false);
		friendResultPanel.SetActive(false);

		popList = GameObject.Find("LevelPopList");
		// Clears the selected map to -1, the same value MapListView writes when leaving the rank
		// view.
		mgr.mapSeq = -1;

		NewTabClick();
	}

	/// <summary>
	/// Expects an object with a "type" code and a "list" array. n, p, d and r fill a map tab, f
	/// fills the friend list and fm fills a friend's maps. Any parse or cast failure is logged, and
	/// the rest of the method, including ButtonActive, is skipped. An unknown type changes no list,
	/// but ButtonActive still runs.
	/// </summary>
	public void TabListAction(string result)
	{
		try {
			Dictionary<string, object> json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			string type = (string) json["type"];
			IList list = (IList) json["list"];

			if (type.Equals("n")) {
				FillMapList(list, GameData.NewTabList);
				ShowMapTab(TabMode.New, "New");
			} else if (type.Equals("p")) {
				FillMapList(list, GameData.PopularTabList);
				ShowMapTab(TabMode.Popular, "Popular");
			} else if (type.Equals("d")) {
				FillMapList(list, GameData.DifficultTabList);
				ShowMapTab(TabMode.Difficult, "Difficult");
			} else if (type.Equals("r")) {
				FillMapList(list, GameData.RecentTabList);
				ShowMapTab(TabMode.Recent, "Recent");
			} else if (type.Equals("f")) {
				// An empty reply leaves the previous FriendTabList in place rather than clearing
				// it.
				if (list.Count > 0) {
					GameData.FriendTabList.Clear();
					foreach (IDictionary item in list) {
						Hashtable friendInfo = new Hashtable();
						friendInfo.Add("friendNickname", (string) item["nickname"]);
						// MiniJSON returns whole numbers boxed as long. Unboxing straight to int
						// would throw, so the value is unboxed to long first and then narrowed.
						friendInfo.Add("mapCnt", (int) (long) item["cnt"]);
						GameData.FriendTabList.Add(friendInfo);
					}
				}
				currentTab = TabMode.Friend;
				FriendListView(GameData.FriendTabList);
			} else if (type.Equals("fm")) {
				FillMapList(list, GameData.FriendMapTabList);
				ShowMapTab(TabMode.Friend, "Friend");
			}

			// For the Friend tab no branch matches in ButtonActive, so all four map tab buttons
			// end up enabled.
			ButtonActive();
		} catch (Exception e) {
			Debug.LogError("[탭 리스트 에러] " + e);
		}
	}

	/// <summary>
	/// Copies each reply row into a Hashtable with the keys seq, makeNickname, mapName and
	/// mapLevel. mapLevel stays a string, and OnSelectionChange compares it to "1" to "4". As with
	/// the friend list, an empty reply keeps the old entries.
	/// </summary>
	private void FillMapList(IList list, List<Hashtable> target)
	{
		if (list.Count > 0) {
			target.Clear();
			foreach (IDictionary item in list) {
				Hashtable mapInfo = new Hashtable();
				mapInfo.Add("seq", (int) (long) item["seq"]);
				mapInfo.Add("makeNickname", (string) item["nickname"]);
				mapInfo.Add("mapName", (string) item["map_name"]);
				mapInfo.Add("mapLevel", (string) item["map_level"]);
				target.Add(mapInfo);
			}
		}
	}

	/// <summary>
	/// Restores the level filter last chosen on this tab from mgr.tabLevelTabel, which
	/// OnSelectionChange writes, and then rebuilds the rows through OnSelectionChange.
	/// </summary>
	private void ShowMapTab(TabMode tab, string tabKey)
	{
		currentTab = tab;
		popList.GetComponent<UIPopupList>().selection = mgr.tabLevelTabel[tabKey].ToString();
		OnSelectionChange();
	}

	/// <summary>
	/// Maps level codes "1" to "4" to sprite names. Any other code yields an empty sprite name.
	/// RankView uses the same mapping for its integer level.
	/// </summary>
	private string GetLevelSpriteName(string mapLevel)
	{
		if (mapLevel.Equals("1"))
			return "Easy";
		if (mapLevel.Equals("2"))
			return "Normal";
		if (mapLevel.Equals("3"))
			return "Hard";
		if (mapLevel.Equals("4"))
			return "Ultimate";
		return string.Empty;
	}

	/// <summary>
	/// Shows the map list view, removes the old rows, and adds one CustomSelButton row per entry in
	/// the list passed in.
	/// </summary>
	private void ListView(List<Hashtable> customList)
	{
		listBackgroundObj.GetComponent<UIDragPanelContents>().draggablePanel = mapListPanelObj.GetComponent<UIDraggablePanel>();
		rankListPanelObj.SetActive(false);
		rankButtonsObj.SetActive(false);
		friendListObj.SetActive(false);
		friendListPanel.SetActive(false);
		mapLevelPanel.SetActive(true);
		mapListPanelObj.SetActive(true);
		mapButtonsObj.SetActive(true);

		// DestroyImmediate detaches the child at once, so index 0 always points at the next
		// remaining child. With deferred Destroy, this loop would hit the same child every time.
		int childCount = mapListGridObj.transform.GetChildCount();
		for (int i = 0; i < childCount; i++) {
			DestroyImmediate(mapListGridObj.transform.GetChild(0).gameObject);
		}

		for (int i = 0; i < customList.Count; i++) {
			Hashtable mapInfo = customList[i];
			string levelName = GetLevelSpriteName((string) mapInfo["mapLevel"]);

			// Setting transform.parent keeps the world transform, so scale and position are reset
			// afterwards to make them relative to the grid.
			GameObject button = Instantiate(buttonPrefab, mapListGridObj.transform.position, Quaternion.identity) as GameObject;
			button.transform.parent = mapListGridObj.transform;
			button.transform.localScale = Vector3.one;
			button.transform.localPosition = Vector3.zero;

			// RankView receives the clicked Button object and reads the CustomButton on its
			// parent, which is the row root.
			UIButtonMessage buttonMessage = button.transform.Find("Button").GetComponent<UIButtonMessage>();
			buttonMessage.target = gameObject;
			buttonMessage.functionName = "RankView";
			button.transform.Find("Title").GetComponent<UILabel>().text = (string) mapInfo["mapName"];
			UISprite levelSprite = button.transform.Find("MapLevel").GetComponent<UISprite>();
			levelSprite.spriteName = levelName;
			levelSprite.MakePixelPerfect();
			button.transform.Find("Maker").GetComponent<UILabel>().text = (string) mapInfo["makeNickname"];

			// Stores the map's data on the row itself, so RankView needs no lookup in the GameData
			// lists.
			CustomButton customButton = button.GetComponent<CustomButton>();
			customButton.seq = (int) mapInfo["seq"];
			customButton.makeNickname = (string) mapInfo["makeNickname"];
			customButton.mapName = (string) mapInfo["mapName"];
			customButton.mapLevel = (string) mapInfo["mapLevel"];
		}

		// Asks UIGrid to lay out the new rows.
		mapListGridObj.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Turning off the collider blocks clicks, and the grey tint on the label and background marks
	/// the button as inactive.
	/// </summary>
	private void SetTabButtonState(string buttonName, bool enabled)
	{
		Transform tabButton = mapButtonsObj.transform.Find("TabButtonGroup").Find(buttonName);
		Color color = enabled ? Color.white : Color.gray;
		tabButton.GetComponent<BoxCollider>().enabled = enabled;
		tabButton.Find("Label").GetComponent<UILabel>().color = color;
		tabButton.Find("Background").GetComponent<UISprite>().color = color;
	}

	/// <summary>
	/// Enables all four map tab buttons, then disables the one for the current tab so it can't be
	/// requested again while shown.
	/// </summary>
	private void ButtonActive()
	{
		string[] tabButtons = new string[] { "NewTabButton", "PopularTabButton", "DifficultTabButton", "RecentTabButton" };
		for (int i = 0; i < tabButtons.Length; i++) {
			SetTabButtonState(tabButtons[i], true);
		}

		if (currentTab == TabMode.New) {
			SetTabButtonState("NewTabButton", false);
		} else if (currentTab == TabMode.Popular) {
			SetTabButtonState("PopularTabButton", false);
		} else if (currentTab == TabMode.Difficult) {
			SetTabButtonState("DifficultTabButton", false);
		} else if (currentTab == TabMode.Recent) {
			SetTabButtonState("RecentTabButton", false);
		}
	}

	/// <summary>
	/// Shows the friend view and rebuilds one FriendButton row per friend. The count label shows
	/// entries against a fixed 50, for example "(7/50)".
	/// </summary>
	private void FriendListView(List<Hashtable> customList)
	{
		mapLevelPanel.SetActive(false);
		rankListPanelObj.SetActive(false);
		rankButtonsObj.SetActive(false);
		mapListPanelObj.SetActive(false);
		friendListObj.SetActive(true);
		friendListPanel.SetActive(true);

		GameObject.Find("FriendCountLabel").GetComponent<UILabel>().text = "(" + customList.Count + "/50)";
		listBackgroundObj.GetComponent<UIDragPanelContents>().draggablePanel = friendListPanel.GetComponent<UIDraggablePanel>();

		// Destroy is deferred to the end of the frame, so indexing by i still reaches every
		// existing child.
		int childCount = friendListGridObj.transform.GetChildCount();
		for (int i = 0; i < childCount; i++) {
			Destroy(friendListGridObj.transform.GetChild(i).gameObject);
		}

		for (int i = 0; i < customList.Count; i++) {
			Hashtable friendInfo = customList[i];

			GameObject friend = Instantiate(friendPrefab, friendListGridObj.transform.position, Quaternion.identity) as GameObject;
			friend.transform.parent = friendListGridObj.transform;
			friend.transform.localScale = Vector3.one;
			friend.transform.localPosition = new Vector3(0f, 0f, -1f);

			// A friend with no maps gets no map-list button. Otherwise the button sends
			// FriendMapList.
			if ((int) friendInfo["mapCnt"] == 0) {
				friend.transform.Find("Button").gameObject.SetActive(false);
			} else {
				UIButtonMessage mapButton = friend.transform.Find("Button").GetComponent<UIButtonMessage>();
				mapButton.target = gameObject;
				mapButton.functionName = "FriendMapList";
			}

			UIButtonMessage delButton = friend.transform.Find("DelButton").GetComponent<UIButtonMessage>();
			delButton.target = gameObject;
			delButton.functionName = "FriendDeleteButton";
			friend.transform.Find("Nickname").GetComponent<UILabel>().text = (string) friendInfo["friendNickname"];
			friend.transform.Find("MapCount").GetComponent<UILabel>().text = "(" + (int) friendInfo["mapCnt"] + ")";
			// Names each row with a two-digit index prefix. For example, index 3 gives a name
			// starting with "03_".
			friend.name = string.Format("{0:00}", i) + "_" + (string) friendInfo["friendNickname"];
		}

		friendListGridObj.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Each tab handler sends a one-letter type code, and TabListAction branches on the same codes.
	/// </summary>
	private void NewTabClick()
	{
		mgr.TabListDownload("n");
	}

	private void PopularTabClick()
	{
		mgr.TabListDownload("p");
	}

	private void DifficultTabClick()
	{
		mgr.TabListDownload("d");
	}

	private void RecentTabClick()
	{
		mgr.TabListDownload("r");
	}

	private void FriendTabClick()
	{
		mgr.TabListDownload("f");
	}

	private void GoMain()
	{
		Application.LoadLevel("Main");
	}

	/// <summary>
	/// Returns from the rank view: it clears the selected map, removes the rank rows and shows the
	/// map list again. The map rows and filter are left as they were, not rebuilt.
	/// </summary>
	public void MapListView()
	{
		mgr.mapSeq = -1;
		mgr.mapName = string.Empty;

		int childCount = rankListGridObj.transform.GetChildCount();
		for (int i = 0; i < childCount; i++) {
			Destroy(rankListGridObj.transform.GetChild(i).gameObject);
		}

		listBackgroundObj.GetComponent<UIDragPanelContents>().draggablePanel = mapListPanelObj.GetComponent<UIDraggablePanel>();
		rankListPanelObj.SetActive(false);
		rankButtonsObj.SetActive(false);
		friendListObj.SetActive(false);
		friendListPanel.SetActive(false);
		mapLevelPanel.SetActive(true);
		mapListPanelObj.SetActive(true);
		mapButtonsObj.SetActive(true);
	}

	/// <summary>
	/// Records the chosen map on the Manager and requests its rankings, then fills in the rank
	/// header. int.Parse throws on a non-numeric level. The panels only switch once RankViewAction
	/// handles the reply.
	/// </summary>
	private void RankView(GameObject obj)
	{
		listBackgroundObj.GetComponent<UIDragPanelContents>().draggablePanel = rankListPanelObj.GetComponent<UIDraggablePanel>();

		CustomButton customButton = obj.transform.parent.GetComponent<CustomButton>();
		mgr.mapSeq = customButton.seq;
		mgr.mapName = customButton.mapName;
		mgr.mapSizeLevel = int.Parse(customButton.mapLevel);
		mgr.MapRankList(mgr.mapSeq.ToString());

		string levelName = string.Empty;
		// A level outside 1 to 4 leaves the sprite name empty.
		switch (mgr.mapSizeLevel) {
		case 1:
			levelName = "Easy";
			break;
		case 2:
			levelName = "Normal";
			break;
		case 3:
			levelName = "Hard";
			break;
		case 4:
			levelName = "Ultimate";
			break;
		}

		UISprite levelSprite = rankButtonsObj.transform.Find("RankMapLevel").GetComponent<UISprite>();
		levelSprite.spriteName = levelName;
		levelSprite.MakePixelPerfect();
		rankButtonsObj.transform.Find("RankMapName").GetComponent<UILabel>().text = mgr.mapName;
	}

	/// <summary>
	/// The reply has "info", "my" and "all" sections, and each is an empty string when it has no
	/// data. Any failure is logged and the panels are not switched, so the map list stays visible.
	/// </summary>
	public void RankViewAction(string result)
	{
		try {
			IDictionary json = MiniJSON.Json.Deserialize(result) as IDictionary;
			string clearTime;

			if (!json["info"].Equals(string.Empty)) {
				foreach (IDictionary info in (IList) json["info"]) {
					int playCnt = (int) (long) info["play_cnt"];
					playCntLabel.text = playCnt.ToString();
					int clearCnt = (int) (long) info["clear_cnt"];
					clearCntLabel.text = clearCnt.ToString();
					// Builds the grade sprite name from the grade value plus "_Rank".
					mapGradeImage.spriteName = info["grade"].ToString() + "_Rank";
				}
			}

			if (!json["my"].Equals(string.Empty)) {
				foreach (IDictionary my in (IList) json["my"]) {
					// A null time means the player has no clear on this map, so a localized "no
					// record" message is shown instead.
					if ((string) my["time"] != null) {
						// Times arrive as millisecond strings. For example, "12345" gives 12.345,
						// which formats as "12.345s" because the trailing s is copied literally.
						clearTime = string.Format("{0:0.000s}", int.Parse((string) my["time"]) * 0.001);
						myRankLabel.text = my["rank"].ToString();
						myRankTime.text = clearTime;
					} else {
						message = string.Empty;
						if (mgr.langCode.Equals("Korean")) {
							message = "내 기록이 없습니다.";
						} else {
							message = "There is no record.";
						}
						myRankLabel.text = message;
						myRankTime.text = string.Empty;
					}
				}
			}

			if (!json["all"].Equals(string.Empty)) {
				foreach (IDictionary rankInfo in (IList) json["all"]) {
					clearTime = string.Format("{0:0.000s}", int.Parse((string) rankInfo["time"]) * 0.001);

					// New rows are appended to the rank grid, and MapListView removes them when
					// the player leaves this view.
					GameObject rankLabel = Instantiate(rankLabelPrefab, rankListGridObj.transform.position, Quaternion.identity) as GameObject;
					rankLabel.transform.parent = rankListGridObj.transform;
					rankLabel.transform.localScale = Vector3.one;
					rankLabel.transform.Find("Nickname").GetComponent<UILabel>().text = (string) rankInfo["nickname"];
					rankLabel.transform.Find("ClearTime").GetComponent<UILabel>().text = clearTime;

					int rank = (int) (long) rankInfo["rank"];
					// Ranks 1 to 3 use the sprites "Rank_1" to "Rank_3". Rank 4 and above show the
					// number instead.
					if (rank > 3) {
						rankLabel.transform.Find("RankNum").gameObject.SetActive(true);
						rankLabel.transform.Find("RankNum").GetComponent<UILabel>().text = rank.ToString();
						rankLabel.transform.Find("RankSprite").gameObject.SetActive(false);
					} else {
						rankLabel.transform.Find("RankNum").gameObject.SetActive(false);
						rankLabel.transform.Find("RankSprite").GetComponent<UISprite>().spriteName = "Rank_" + rank;
					}
				}
				rankListGridObj.GetComponent<UIGrid>().repositionNow = true;
			}

			mapLevelPanel.SetActive(false);
			mapListPanelObj.SetActive(false);
			mapButtonsObj.SetActive(false);
			friendListObj.SetActive(false);
			friendListPanel.SetActive(false);
			rankListPanelObj.SetActive(true);
			rankButtonsObj.SetActive(true);
		} catch (Exception e) {
			Debug.LogError("[랭킹 리스트 에러] " + e);
		}
	}

	/// <summary>
	/// Shows the alert panel with the current message. labelScale sets the label's x and y scale:
	/// callers pass 90 for one-line messages and 65 for two-line ones.
	/// </summary>
	private void ShowAlert(float labelScale)
	{
		alertPanel.SetActive(true);
		alertPanel.transform.Find("Label").localScale = new Vector3(labelScale, labelScale, 1f);
		alertPanel.transform.Find("Label").GetComponent<UILabel>().text = message;
	}

	private void ShowTokenShortage()
	{
		if (mgr.langCode.Equals("Korean")) {
			message = "토큰이 부족합니다.";
		} else {
			message = "Token Shortage.";
		}
		ShowAlert(90f);
	}

	/// <summary>
	/// Checks the local token count before sending the play request. CustomPlayAction can still get
	/// "N" from the reply.
	/// </summary>
	private void PlayButton()
	{
		if (GameData.tokenCnt > 0) {
			mgr.gameMode = Manager.GameMode.USERMAP;
			mgr.CustomPlay(mgr.mapSeq.ToString(), "y", "userMapPlay");
		} else {
			ShowTokenShortage();
		}
	}

	/// <summary>
	/// On "Y", the map code is kept and the Play scene loaded only if it is at least
	/// GameData.mapCodeLength characters; a shorter code does nothing. On "N", the token-shortage
	/// alert is shown.
	/// </summary>
	public void CustomPlayAction(string result)
	{
		try {
			Dictionary<string, object> json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			string token = (string) json["token"];
			if (token.Equals("Y")) {
				string mapCode = (string) json["map_code"];
				if (mapCode.Length >= GameData.mapCodeLength) {
					mgr.mapStr = mapCode;
					Application.LoadLevel("Play");
				}
			} else if (token.Equals("N")) {
				ShowTokenShortage();
			}
		} catch (Exception e) {
			Debug.LogError("[유저 맵 게임 시작 에러] " + e);
		}
	}

	/// <summary>
	/// Clears the button's function name so the hidden panel's button sends nothing until a search
	/// or delete sets it again.
	/// </summary>
	private void FriendResultClose()
	{
		friendResultPanel.transform.Find("AddButton").GetComponent<UIButtonMessage>().functionName = string.Empty;
		friendResultPanel.SetActive(false);
	}

	/// <summary>
	/// Skips an empty search box and the literal placeholder text.
	/// </summary>
	private void FriendSearch()
	{
		if (!friendNickname.text.Equals(string.Empty) && !friendNickname.text.Equals("Friend Search...")) {
			mgr.FriendSearch(friendNickname.text);
		}
	}

	/// <summary>
	/// Sends whatever is in the search box at click time, not the nickname returned by the search.
	/// </summary>
	private void FriendAdd()
	{
		if (!friendNickname.text.Equals(string.Empty) && !friendNickname.text.Equals("Friend Search...")) {
			friendResultPanel.SetActive(false);
			mgr.FriendAdd(friendNickname.text);
		}
	}

	/// <summary>
	/// Reuses the search result panel as a delete confirmation: it sets the title, shows the
	/// friend's nickname, and points AddButton at FriendDelete with a localized "Delete" label.
	/// </summary>
	private void FriendDeleteButton(GameObject obj)
	{
		delFriendNick = obj.transform.parent.Find("Nickname").GetComponent<UILabel>().text;
		friendResultPanel.SetActive(true);

		if (mgr.langCode.Equals("Korean")) {
			message = "친구 삭제";
		} else {
			message = "Delete Friend";
		}
		friendResultPanel.transform.Find("TitleLabel").GetComponent<UILabel>().text = message;
		friendResultPanel.transform.Find("FriendNicknameLable").GetComponent<UILabel>().text = delFriendNick;
		friendResultPanel.transform.Find("AddButton").GetComponent<UIButtonMessage>().functionName = "FriendDelete";

		if (mgr.langCode.Equals("Korean")) {
			message = "삭제";
		} else {
			message = "Delete";
		}
		friendResultPanel.transform.Find("AddButton").Find("Label").GetComponent<UILabel>().text = message;
	}

	private void FriendDelete()
	{
		if (!delFriendNick.Equals(string.Empty)) {
			friendResultPanel.SetActive(false);
			mgr.FriendDelete(delFriendNick);
		}
	}

	/// <summary>
	/// Requests the friend's maps, whose reply TabListAction handles as type "fm".
	/// </summary>
	private void FriendMapList(GameObject obj)
	{
		mgr.FriendMapList(obj.transform.parent.Find("Nickname").GetComponent<UILabel>().text);
	}

	/// <summary>
	/// rst "Y" means already a friend, "N" means found and addable, and an empty string means no
	/// match. Any other value does nothing.
	/// </summary>
	public void FriendSearchAction(string result)
	{
		try {
			Dictionary<string, object> json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			string rst = (string) json["rst"];
			if (rst.Equals("Y")) {
				if (mgr.langCode.Equals("Korean")) {
					message = "이미 등록된 친구 입니다.\n(" + (string) json["nickname"] + ")";
				} else {
					message = "Already registered friends.\n(" + (string) json["nickname"] + ")";
				}
				ShowAlert(65f);
			} else if (rst.Equals("N")) {
				if (mgr.langCode.Equals("Korean")) {
					message = "추가";
				} else {
					message = "Add";
				}
				friendResultPanel.SetActive(true);
				friendResultPanel.transform.Find("TitleLabel").GetComponent<UILabel>().text = "Friend Search";
				// NGUI color markup shows the friend's map count in white after the nickname.
				friendResultPanel.transform.Find("FriendNicknameLable").GetComponent<UILabel>().text = (string) json["nickname"] + " [ffffff](" + (int) (long) json["cnt"] + ")[-]";
				friendResultPanel.transform.Find("AddButton").GetComponent<UIButtonMessage>().functionName = "FriendAdd";
				friendResultPanel.transform.Find("AddButton").Find("Label").GetComponent<UILabel>().text = message;
			} else if (rst.Equals(string.Empty)) {
				if (mgr.langCode.Equals("Korean")) {
					message = "친구가 없습니다.";
				} else {
					message = "No Friend.";
				}
				ShowAlert(90f);
			}
		} catch (Exception e) {
			Debug.LogError("[친구 찾기 에러] " + e);
		}
	}

	/// <summary>
	/// On "Y", the friend is appended locally and the view is rebuilt without a new download. The
	/// search box is cleared and the running friend count goes to the achievement check. "N" means
	/// the add failed and "C" means the friend limit was reached.
	/// </summary>
	public void FriendAddAction(string result)
	{
		try {
			Dictionary<string, object> json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			string rst = (string) json["rst"];
			if (rst.Equals("Y")) {
				Hashtable friendInfo = new Hashtable();
				friendInfo.Add("friendNickname", (string) json["nickname"]);
				friendInfo.Add("mapCnt", (int) (long) json["cnt"]);
				GameData.FriendTabList.Add(friendInfo);
				FriendListView(GameData.FriendTabList);
				friendNickname.text = string.Empty;

				if (mgr.langCode.Equals("Korean")) {
					message = "친구가 추가 되었습니다.\n(" + (string) json["nickname"] + ")";
				} else {
					message = "Add Friend completed.\n(" + (string) json["nickname"] + ")";
				}
				ShowAlert(65f);

				GameData.friendCnt++;
				mgr.TotalAchievementCheck("FriendCall", GameData.friendCnt.ToString());
			} else if (rst.Equals("N")) {
				if (mgr.langCode.Equals("Korean")) {
					message = "친구 추가가 실패하였습니다.";
				} else {
					message = "Failed to add friend.";
				}
				ShowAlert(65f);
			} else if (rst.Equals("C")) {
				if (mgr.langCode.Equals("Korean")) {
					message = "더 이상 친구를\n추가 할 수 없습니다.";
				} else {
					message = "You can not add \nany more friends.";
				}
				ShowAlert(65f);
			}
		} catch (Exception e) {
			Debug.LogError("[친구 추가 에러] " + e);
		}
	}

	/// <summary>
	/// delFriendNick is cleared before parsing, so it is reset even when the reply fails. Only the
	/// first matching entry is removed, and the view is rebuilt even when nothing matched.
	/// </summary>
	public void FriendDeleteAction(string result)
	{
		delFriendNick = string.Empty;
		try {
			Dictionary<string, object> json = MiniJSON.Json.Deserialize(result) as Dictionary<string, object>;
			string rst = (string) json["rst"];
			if (rst.Equals("Y")) {
				string nickname = (string) json["nickname"];
				for (int i = 0; i < GameData.FriendTabList.Count; i++) {
					Hashtable friendInfo = GameData.FriendTabList[i];
					if (nickname.Equals((string) friendInfo["friendNickname"])) {
						GameData.FriendTabList.RemoveAt(i);
						break;
					}
				}
				FriendListView(GameData.FriendTabList);

				if (mgr.langCode.Equals("Korean")) {
					message = "친구가 삭제되었습니다.";
				} else {
					message = "Friends have been deleted.";
				}
				ShowAlert(65f);
			}
		} catch (Exception e) {
			Debug.LogError("[친구 삭제 에러] " + e);
		}
	}

	/// <summary>
	/// Turns the popup selection into a level code and an image scale, picks the source list for
	/// currentTab, saves the selection for that tab, and passes the filtered rows to ListView.
	/// </summary>
	private void OnSelectionChange()
	{
		if (!tabFlag) {
			tabFlag = true;
			return;
		}

		List<Hashtable> filteredList = new List<Hashtable>();
		string level = string.Empty;
		string selection = popList.GetComponent<UIPopupList>().selection;
		Transform levelImage = popList.transform.Find("LevelImage");

		if (selection.Equals("Easy")) {
			levelImage.localScale = new Vector3(115f, 60f, 1f);
			level = "1";
		} else if (selection.Equals("Normal")) {
			levelImage.localScale = new Vector3(165f, 50f, 1f);
			level = "2";
		} else if (selection.Equals("Hard")) {
			levelImage.localScale = new Vector3(120f, 50f, 1f);
			level = "3";
		} else if (selection.Equals("Ultimate")) {
			levelImage.localScale = new Vector3(215f, 50f, 1f);
			level = "4";
		}

		string tabKey = null;
		List<Hashtable> sourceList = null;
		switch (currentTab) {
		case TabMode.New:
			tabKey = "New";
			sourceList = GameData.NewTabList;
			break;
		case TabMode.Popular:
			tabKey = "Popular";
			sourceList = GameData.PopularTabList;
			break;
		case TabMode.Difficult:
			tabKey = "Difficult";
			sourceList = GameData.DifficultTabList;
			break;
		case TabMode.Recent:
			tabKey = "Recent";
			sourceList = GameData.RecentTabList;
			break;
		case TabMode.Friend:
			tabKey = "Friend";
			sourceList = GameData.FriendMapTabList;
			break;
		}

		if (sourceList != null) {
			mgr.tabLevelTabel[tabKey] = selection;
			// "All" passes the GameData list itself rather than a copy, which is fine since
			// ListView only reads it.
			if (selection.Equals("All")) {
				levelImage.localScale = new Vector3(100f, 50f, 1f);
				filteredList = sourceList;
			} else {
				for (int i = 0; i < sourceList.Count; i++) {
					// For example, "Hard" sets level to "3", and only entries whose mapLevel is
					// "3" are kept.
					if (sourceList[i]["mapLevel"].ToString().Equals(level)) {
						filteredList.Add(sourceList[i]);
					}
				}
			}
		}

		// The count shows the number of rows after filtering, not the total for the tab.
		mapCountLabel.text = "(" + filteredList.Count + ")";
		// The level image uses a sprite named after the selection, for example "Hard".
		levelImage.GetComponent<UISprite>().spriteName = selection;
		ListView(filteredList);
	}
}
