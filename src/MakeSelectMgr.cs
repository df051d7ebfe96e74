/*
 * Drives the map slot selection screen: it lists the player's map slots, shows a chosen map's
 * details and ranking, starts playing or editing it, and sells extra slots through the Soomla
 * store. Start looks up the scene objects and prefabs and hides the popups. It then builds the
 * slot grid from GameData.MapSlotList, fills the shop labels, and shows the resume button when
 * makeMapInfo.dat holds a saved map. Picking a slot goes through MyMapInfo, which stores the
 * selection on the Manager; MyMapInfoAction and MyMapPlayEditAction turn JSON result strings into
 * panel contents or scene loads. A purchase runs from ButtonClick through OnMarketPurchase to
 * Manager.GetVerify, and ShopVerifyAction adds the bought slots to GameData and to the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;
using Soomla.Store;

public class MakeSelectMgr : MonoBehaviour {
    // 사용하는 프리펩/오브젝트들
    Manager mgr;                        // 매니저
    GameObject slotGrid;                // 맵 슬롯 리스트 그리드
    FileReadWrite fileMgr;               // 파일 저장/읽기 클래스
    GameObject slotMap;                 // 맵 슬롯
    GameObject slotEmpty;               // 맵 빈 슬롯
    GameObject invenPanel;              // 리스트 Panel
    GameObject slotPanel;               // 맵 슬롯 panel
    GameObject popupPanel;              // 팝업 창 - 인앱 결제
    GameObject alertPanel;              // 인앱-처리중 알림 창
    GameObject mapList;                 // 맵 데이터 정보 (상품정보들)
    GameObject mapInfoPanel;            // 맵 상세 정보 팝업
    GameObject rankPanel;               // 랭크 팝업
    GameObject rankButtonsObj;          // 랭크 리스트 상단 버튼들
    GameObject rankListGridObj;         // 랭크 리스트 그리드
    GameObject rankLabelPrefab;         // 랭크 리스트 라벨 프리펩
    GameObject recentSaveBtn;           // 최근 저장 맵 종료버튼
    GameObject shopBtnObj;               // 샵 오픈 버튼 -- 슬롯 개수
    UILabel myRankLabel;                // 내 맵 기록 - 랭킹
    UILabel myRankTime;                 // 내 맵 기록 - 클리어 타임
    UILabel playCntLabel;               // 맵 정보 - 게임 플레이 수
    UILabel clearCntLabel;              // 맵 정보 - 클리어 수
    UILabel madeDateLabel;              // 맵 정보 - 만든 날짜
    UILabel totalJouleLabel;            // 맵 정보 - 토탈 조울
    UISprite mapGradeImage;             // 맵 정보 - 맵 등급
    // 임시로 사용하는 변수
    List<System.Collections.Hashtable> mapInfoList;            // 맵 슬롯 정보
    /// <summary>
    /// Scratch text shared by several methods; each one sets it just before showing it in a label
    /// or alert.
    /// </summary>
    string message;                     // 출력되는 메시지 - 일반 메시지, 동기화 에러, 결제검증 에러 등등

    /// <summary>
    /// Every GameObject.Find lookup runs before any panel is deactivated, because Find only returns
    /// active objects. The builders called at the end rely on the references gathered here.
    /// </summary>
    void Start() {

        // 매니저
        mgr = FindObjectOfType<Manager>();
        mgr.TokenLabel();
        alertPanel = mgr.alertPanel;
        // Sends the token group's button messages to the Manager object instead of this one.
        GameObject.Find("TokenGroup").GetComponent<UIButtonMessage>().target = GameObject.Find("Manager");

        // object
        slotGrid = GameObject.Find("slotGrid");

        // file
        fileMgr = new FileReadWrite();

        // prefab
        slotMap = Resources.Load("Prefabs/slotMap") as GameObject;
        slotEmpty = Resources.Load("Prefabs/slotEmpty") as GameObject;
        rankLabelPrefab = Resources.Load("Prefabs/RankLabel") as GameObject;

        invenPanel = GameObject.Find("InvenPanel");
        slotPanel = GameObject.Find("SlotPanel");
        popupPanel = GameObject.Find("PopupPanel");

        mapList = GameObject.Find("MapList");
        mapInfoPanel = GameObject.Find("MapInfoPanel");
        rankPanel = GameObject.Find("RankPanel");
        rankListGridObj = GameObject.Find("RankGrid");
        rankButtonsObj = GameObject.Find("RankButtonGroup");
        recentSaveBtn = GameObject.Find("RecentSaveButton");
        shopBtnObj = GameObject.Find("ShopButton");

        myRankLabel = GameObject.Find("MyRankLabel").GetComponent<UILabel>();
        myRankTime = GameObject.Find("MyRankTime").GetComponent<UILabel>();
        playCntLabel = GameObject.Find("PlayCount").GetComponent<UILabel>();
        clearCntLabel = GameObject.Find("ClearCount").GetComponent<UILabel>();
        madeDateLabel = GameObject.Find("MadeDateLabel").GetComponent<UILabel>();
        totalJouleLabel = GameObject.Find("TotalJouleLabel").GetComponent<UILabel>();
        mapGradeImage = GameObject.Find("MapGradeImage").GetComponent<UISprite>();

        // These panels are hidden only after being found, since an inactive panel can no longer be
        // looked up by name.
        popupPanel.SetActive(false);
        mapInfoPanel.SetActive(false);
        rankPanel.SetActive(false);
        
        SetSlotList();
        SetShopBtn();
        SetRecentSaveBtn();

        mgr.LabelUpdate();
    }
    void GoMain() {
        // The current scene name is pushed onto the Manager's scene stack before Main is loaded.
        mgr.sceneStack.Push(Application.loadedLevelName);
        Application.LoadLevel("Main");
    }
    // 맵 슬롯 리스트에 슬롯 붙이기
    void SetSlotList() {
        // This is the same list object as GameData.MapSlotList, so slots added by AddMapSlot show
        // up here too.
        mapInfoList = GameData.MapSlotList;                     // 맵 슬롯 정보 가져옴

        for (int i = 0; i < mapInfoList.Count; i++) {
            System.Collections.Hashtable tmpSlot = mapInfoList[i];                      // 맵 슬롯 정보 하나씩 가져옴
            // Every entry needs all four keys, each read as a string; an empty mapLevel marks an
            // empty slot.
            string slotNum = tmpSlot["slotNum"].ToString();                             // 슬롯 번호
            string mapSeq = tmpSlot["mapSeq"].ToString();                               // 맵 순서 - DB
            string mapLevel = tmpSlot["mapLevel"].ToString();                           // 맵 크기
            string mapName = tmpSlot["mapName"].ToString();                             // 맵 이름

            GameObject slotObj = null;                                                  // 생성할 슬롯

            // The empty-slot prefab gets no level sprite or name label.
            if (mapLevel.Equals(string.Empty)) {                                        // 기록이 없는 슬롯(비었을때)
                slotObj = Instantiate(slotEmpty) as GameObject;                         // 프리펩 가져오기
            }
            else {                                                                      // 기록이 있는 슬롯(비지 않음)
                slotObj = Instantiate(slotMap) as GameObject;                           // 프리펩 가져오기

                UISprite levelSpObj = slotObj.transform.Find("slotMapLevelObj").Find("slotMapLevel").GetComponent<UISprite>();      // 레벨 스프라이트 정보 컴포넌트 가져오기
                
                // LevelToName returns null for any level other than "1" to "4".
                levelSpObj.name = LevelToName(mapLevel);                                // 맵 레벨
                levelSpObj.spriteName = LevelToName(mapLevel);                          // 스프라이트 이름 결정
                levelSpObj.MakePixelPerfect();                                          // 스프라이트 모양대로 표시

                UILabel nameObj = slotObj.transform.Find("slotMapName").GetComponent<UILabel>();
                nameObj.text = mapName;
            }
            // 공통 부분
            MapSlot tmpMapSlot = slotObj.GetComponent<MapSlot>();               // 슬롯 컴포넌트 가져옴
            tmpMapSlot.slotNum = slotNum;                                       // 슬롯 번호 설정
            tmpMapSlot.level = mapLevel;                                        // 맵 크기 설정
            tmpMapSlot.mapName = mapName;                                       // 맵 이름 설정
            // mapSeq is parsed only for filled slots, since an empty slot stores an empty string
            // that int.Parse would reject.
            if (!mapLevel.Equals(string.Empty)) {                               // 기록이 있을 경우 DB 순번도 설정
                tmpMapSlot.mapSeq = int.Parse(mapSeq);                          // DB 순번 설정
            }

            slotObj.transform.parent = slotGrid.transform;                      // 리스트 그리드에 프리펩 붙이기
            slotObj.transform.localScale = Vector3.one;                         // 반드시 그리드 붙이고 스케일 하기 - 안그러면 맵 슬롯 크기가 달라짐
            slotObj.transform.localPosition = new Vector3(0, 0, -1);
            // The slot object is named by its slot number, for example "3".
            slotObj.name = slotNum;

        }

        // Shows used over total slots; 4 maps in 10 slots reads "4/10".
        shopBtnObj.transform.Find("Label").GetComponent<UILabel>().text = GameData.myMapCnt + "/" + GameData.mapSlotCnt;

        slotGrid.GetComponent<UIGrid>().repositionNow = true;                   // 그리드 새로고침

        // Dragging depends on the slot total, so it is rechecked after every rebuild.
        DraggableControl();
    }
    /// <summary>
    /// A line counts as a saved map only if splitting on '/' gives exactly five fields: slot,
    /// sequence, name, size level and map string. A name containing '/' yields more fields and is
    /// not counted. A null file or one with no such line hides the button.
    /// </summary>
    void SetRecentSaveBtn() {
        bool hasSavedMap = false;
        List<string> saveData = fileMgr.ReadStringFromFile("makeMapInfo.dat");
        if(saveData != null) {
            for(int i = 0; i < saveData.Count; i ++) {                              // 파일 한줄씩 가져옴
                if(!saveData[i].Equals(string.Empty)) {                             // 비었는지 체크
                    string[] info = saveData[i].Split('/');                         // 한줄을 정보단위로 배열에 담음
                    if(info.Length == 5) {
                        hasSavedMap = true;
                    }
                }
            }
        }
        if (hasSavedMap) {
            recentSaveBtn.SetActive(true);
        }
        else {
            recentSaveBtn.SetActive(false);
        }
    }
    /// <summary>
    /// Runs the same scan as SetRecentSaveBtn, but copies the fields into the Manager. The loop
    /// does not stop at a match, so with several valid lines the last one wins. Fields 1 and 3 go
    /// through int.Parse and throw if they are not numeric.
    /// </summary>
    void OpenRecentSaveBtn() {
        bool hasSavedMap = false;
        List<string> saveData = fileMgr.ReadStringFromFile("makeMapInfo.dat");
        if(saveData != null) {
            for(int i = 0; i < saveData.Count; i ++) {                              // 파일 한줄씩 가져옴
                if(!saveData[i].Equals(string.Empty)) {                             // 비었는지 체크
                    string[] info = saveData[i].Split('/');                         // 한줄을 정보단위로 배열에 담음
                    if(info.Length == 5) {
                        // 저장된 정보를 매니저에 설정
                        hasSavedMap = true;
                        mgr.mapSlotNum = info[0];
                        mgr.mapSeq = int.Parse(info[1]);
                        mgr.mapName = info[2];
                        mgr.mapSizeLevel = int.Parse(info[3]);
                        mgr.mapStr = info[4];
                    }
                }
            }
        }
        // Make then opens in MAKE mode with the saved slot, sequence, name, size level and map
        // string already set on the Manager.
        if(hasSavedMap) { // 파일에 저장된 정보가 있는지 체크
            mgr.gameMode = Manager.GameMode.MAKE;
            mgr.sceneStack.Push(Application.loadedLevelName);
            Application.LoadLevel("Make");
        }
        else {
            // With nothing valid saved, the check reruns so that the button is hidden.
            SetRecentSaveBtn();
        }
    }
    // 슬롯 추가
    public void AddMapSlot(int cnt) {
        mapInfoList = GameData.MapSlotList;
        System.Collections.Hashtable tmpSlot;
        // Count is captured first because the loop appends to this same list, raising Count on
        // each pass.
        int beforeSlot = mapInfoList.Count;
        for(int i = (beforeSlot + 1); i <= (beforeSlot + cnt); i ++) {
            // Uses the same four keys SetSlotList reads, all empty, so a later rebuild shows these
            // as empty slots.
            tmpSlot = new System.Collections.Hashtable();
            tmpSlot.Add("slotNum", i.ToString());
            tmpSlot.Add("mapSeq", string.Empty);
            tmpSlot.Add("mapName", string.Empty);
            tmpSlot.Add("mapLevel", string.Empty);
            GameData.MapSlotList.Add(tmpSlot);

            GameObject slotObj = null;                                                  // 생성할 슬롯

            slotObj = Instantiate(slotEmpty) as GameObject;                             // 프리펩 가져오기
            MapSlot tmpMapSlot = slotObj.GetComponent<MapSlot>();                       // 슬롯 컴포넌트 가져옴
            tmpMapSlot.slotNum = i.ToString();                                          // 슬롯 번호 설정
            
            slotObj.transform.parent = slotGrid.transform;                              // 리스트 그리드에 프리펩 붙이기
            slotObj.transform.localScale = Vector3.one;                                 // 반드시 그리드 붙이고 스케일 하기 - 안그러면 맵 슬롯 크기가 달라짐
            slotObj.name = i.ToString();
        }
        slotGrid.GetComponent<UIGrid>().repositionNow = true;                   // 그리드 새로고침
        DraggableControl();
    }
    /***************************************************
    *
    * 맵 슬롯 눌렀을 시 - 맵 정보 & 랭크리스트 & 기록
    *
    * ************************************************/
    public void MyMapInfo(string slotNum, int seq, string mapName, string mapLevel) {
        string tmpLevel = string.Empty;
        mgr.mapSlotNum = slotNum;
        mgr.mapSeq = seq;
        mgr.mapName = mapName;
        mgr.mapSizeLevel = int.Parse(mapLevel);
        mgr.MapRankInfo(mgr.mapSeq.ToString() );
		
        // Size levels 1 to 4 map to sprite names; any other value leaves the name empty.
        switch (mgr.mapSizeLevel) {
			case 1:
				tmpLevel = "Easy";
                break;
			case 2:
				tmpLevel = "Normal";
                break;
			case 3:
				tmpLevel = "Hard";
                break;
			case 4:
				tmpLevel = "Ultimate";
                break;
        }
        
        rankButtonsObj.transform.Find("RankMapLevel").GetComponent<UISprite>().spriteName = tmpLevel;
        // MakePixelPerfect resizes the sprite to its source image size.
        rankButtonsObj.transform.Find("RankMapLevel").GetComponent<UISprite>().MakePixelPerfect(); 
        rankButtonsObj.transform.Find("RankMapName").GetComponent<UILabel>().text = mgr.mapName;
    }
    /// <summary>
    /// The JSON has "info", "my" and "all" sections, each either an empty string or a list;
    /// MiniJSON returns whole numbers as long, hence the (int)(long) casts. A missing section makes
    /// data[...] null and the Equals call throw. The error is then logged and the panels are not
    /// switched, since switching is the last step inside the try.
    /// </summary>
    public void MyMapInfoAction(string result) {
        try {
            IDictionary data = Json.Deserialize(result) as IDictionary;
            message = string.Empty;
            
            // 맵정보(플레이 수, 클리어 수, 등급, 만든 날짜, 토탈 조울)
            if(!data["info"].Equals(string.Empty) ) {
                IList infoList = (IList)data["info"];

                // With several entries, each overwrites the same labels and the last one is shown.
                foreach(IDictionary item in infoList) {
                    // 만든 날짜 변경
                    DateTime t = Convert.ToDateTime((string)item["make_date"]);
                    string tmpDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", t);

                    playCntLabel.text = ((int)((long)item["play_cnt"])).ToString();
                    clearCntLabel.text = ((int)((long)item["clear_cnt"])).ToString();
                    // The grade sprite name is the grade value followed by "_Rank".
                    mapGradeImage.spriteName = item["grade"].ToString() + "_Rank";
                    // 만든 날짜
                    if(mgr.langCode.Equals("Korean")) {
                        // Square-bracket hex tags are NGUI colour markup, and [-] ends the colour.
                        message = "[ffff00][만든 날짜]               [-]\n" + tmpDate;
                    }
                    else {
                        message = "[ffff00][Made Date]               [-]\n" + tmpDate;
                    }
                    madeDateLabel.text = message;
                    totalJouleLabel.text = ((int)((long)item["total_joule"])).ToString();
                }
            }
            // 내 기록 (내 기록이 있을 수도 있고 없을 수도 있음 - 내 기록이 없다면 문구 출력)
            if(!data["my"].Equals(string.Empty) ) {
                IList myRank = (IList)data["my"];
                foreach(IDictionary item in myRank) {
                    // A null time means the player has no record on this map, so a notice replaces
                    // the rank.
                    if((string)item["time"] != null) {
                        // time is milliseconds held as a string: "12345" becomes 12.345 and prints
                        // as "12.345s".
                        string tmpTime = string.Format("{0:0.000s}", ((int.Parse((string)item["time"]) * 0.001)));
                        myRankLabel.text = item["rank"].ToString();
                        myRankTime.text = tmpTime;
                    }
                    else {
                        if(mgr.langCode.Equals("Korean")) {
                            message = "내 기록이 없습니다.";
                        }
                        else {
                            message = "There is no record.";
                        }
                        myRankLabel.text = message;
                        myRankTime.text = string.Empty;
                    }
                }
            }
            // 랭킹 기록
            if(!data["all"].Equals(string.Empty) ) {
                IList rankList = (IList)data["all"]; 
                foreach(IDictionary item in rankList) {
                    string tmpTime = string.Format("{0:0.000s}", ((int.Parse((string)item["time"]) * 0.001)));
                    
                    // 프리펩을 붙이는데 라벨 순으로 채우기
                    GameObject obj = Instantiate(rankLabelPrefab, rankListGridObj.transform.position, Quaternion.identity) as GameObject;
                    obj.transform.parent = rankListGridObj.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.Find("Nickname").GetComponent<UILabel>().text = (string)item["nickname"];
                    obj.transform.Find("ClearTime").GetComponent<UILabel>().text = tmpTime;
                    int tmpRankNum = (int)(long)item["rank"];
                    // Ranks above 3 show their number as text, so 7 shows "7"; ranks 1 to 3 hide
                    // the number and use the sprites "Rank_1" to "Rank_3".
                    if(tmpRankNum > 3) {
                        obj.transform.Find("RankNum").gameObject.SetActive(true);
                        obj.transform.Find("RankNum").GetComponent<UILabel>().text = tmpRankNum.ToString();
                        obj.transform.Find("RankSprite").gameObject.SetActive(false);
                    }
                    else{
                        obj.transform.Find("RankNum").gameObject.SetActive(false);
                        obj.transform.Find("RankSprite").GetComponent<UISprite>().spriteName = "Rank_" + tmpRankNum.ToString();
                    }

                }
                rankListGridObj.GetComponent<UIGrid>().repositionNow = true;
            }
            // The slot list is swapped for the info and rank panels; SlotListView swaps them back.
            invenPanel.SetActive(false);
            slotPanel.SetActive(false);
            mapInfoPanel.SetActive(true);
            rankPanel.SetActive(true);

        }
        catch(Exception e) {
            Debug.LogError("[랭킹 리스트 에러] " + e);
        }
    }
    /// <summary>
    /// Clears the Manager's selection, using -1 as the sequence, and removes the rank rows so the
    /// next MyMapInfoAction does not append to old ones.
    /// </summary>
    public void SlotListView() {
        mgr.mapSeq = -1;
        mgr.mapName = string.Empty;
        mgr.mapStr = string.Empty;
        mgr.mapSlotNum = string.Empty;
        // The child count is read once. Unity's Destroy takes effect at the end of the frame, so
        // the children stay in place and GetChild(j) keeps walking the original list.
        for(int i = rankListGridObj.transform.GetChildCount(), j = 0; j < i; j++) {
            Destroy(rankListGridObj.transform.GetChild(j).gameObject);
        }
        invenPanel.SetActive(true);
        slotPanel.SetActive(true);
        mapInfoPanel.SetActive(false);
        rankPanel.SetActive(false);
    }
    /// <summary>
    /// Acts only when token is "Y" and map_code is at least GameData.mapCodeLength characters long;
    /// a shorter code, or a mode other than "play" or "edit", does nothing. A token of "N" shows
    /// the token-shortage alert instead.
    /// </summary>
    public void MyMapPlayEditAction(string result, string mode) {
        try {
            Dictionary<string, object> rData = Json.Deserialize(result) as Dictionary<string, object>;
            string token = (string)rData["token"];
            if( token.Equals("Y")) {
                string mapCode = (string)rData["map_code"];
                if(mapCode.Length >= GameData.mapCodeLength) {
                    mgr.mapStr = mapCode;
                    // Play loads the Play scene in USERMAP mode without pushing onto the scene
                    // stack, while edit pushes the current scene before loading Make.
                    if(mode.Equals("play")) {
                        mgr.gameMode = Manager.GameMode.USERMAP;
                        Application.LoadLevel("Play");
                    } else if(mode.Equals("edit")) {
                        mgr.editMapName = mgr.mapName;      // 편집화면에서 사용하기 위해 맵 정보 저장해둠
                        mgr.editMapStr = mgr.mapStr;        // 편집화면에서 사용하기 위해 맵 정보 저장해둠
                        mgr.gameMode = Manager.GameMode.MAKE;
                        mgr.sceneStack.Push(Application.loadedLevelName);
                        Application.LoadLevel("Make");
                    }
                    
                }
            }
            else if( token.Equals("N")) {
                if(mgr.langCode.Equals("Korean")) {
                    message = "토큰이 부족합니다.";
                }
                else {
                    message = "Token Shortage";
                }
                alertPanel.SetActive(true);
                // The alert label is scaled to 90 for this message.
                alertPanel.transform.Find("Label").localScale = new Vector3(90, 90, 1);
                alertPanel.transform.Find("Label").GetComponent<UILabel>().text = message;             // 문구
            }
        }
        catch(Exception e) {
            Debug.LogError("[유저 맵 게임 시작 에러] " + e);
        }
    }
    /// <summary>
    /// The button's name picks the action. Play checks the local token count before asking the
    /// Manager and sends "y"; Edit sends "n" with no token check. Both use the sequence stored by
    /// MyMapInfo.
    /// </summary>
    void PlayEditButton(GameObject button) {
        
        if(button.name.Equals("PlayButton")) {
            if(GameData.tokenCnt > 0) {
                mgr.CustomPlay(mgr.mapSeq.ToString(), "y", "myMapPlay");
            }
            else {
                if(mgr.langCode.Equals("Korean")) {
                    message = "토큰이 부족합니다.";
                }
                else {
                    message = "Token Shortage";
                }
                alertPanel.SetActive(true);
                alertPanel.transform.Find("Label").localScale = new Vector3(90, 90, 1);
                alertPanel.transform.Find("Label").GetComponent<UILabel>().text = message;             // 문구
            }
        }
        else if(button.name.Equals("EditButton")) {
            mgr.CustomPlay(mgr.mapSeq.ToString(), "n", "myMapEdit");
        }
    }
    /// <summary>
    /// Dragging is off below 10 total slots, so 9 slots stay fixed and 10 can scroll. It reads
    /// GameData.mapSlotCnt, not the list size.
    /// </summary>
    void DraggableControl() {
        if(GameData.mapSlotCnt < 10) {
            slotPanel.GetComponent<UIDraggablePanel>().enabled = false;
        }
        else {
            slotPanel.GetComponent<UIDraggablePanel>().enabled = true;
        }
    }
    // 맵 크기 숫자를 맵 이름으로 바꿔준다.
    string LevelToName(string tmpLevel) {
        if (tmpLevel.Equals("1")) {
			return "Easy";
        }
        else if (tmpLevel.Equals("2")) {
			return "Normal";
        }
        else if (tmpLevel.Equals("3")) {
			return "Hard";
        }
        else if (tmpLevel.Equals("4")) {
			return "Ultimate";
        }
        return null;
    }
    
    /// <summary>
    /// The store is initialised with ShopAsset only if not done already, because StoreInfo.Goods is
    /// read right after. Each label shows "x" plus the first word of the good's name, so "10 Map
    /// Slot" shows "x10"; goods with other names are ignored.
    /// </summary>
    void SetShopBtn() {
        if(!SoomlaStore.Initialized) {
            SoomlaStore.Initialize(new ShopAsset() );
        }

        Transform threeBtn = mapList.transform.Find("ThreeItem");
        Transform tenBtn = mapList.transform.Find("TenItem");
        Transform fiftyBtn = mapList.transform.Find("FiftyItem");
        Transform hundredBtn = mapList.transform.Find("HundredItem");

        foreach(VirtualGood vg in StoreInfo.Goods) {
            string[] nameSplit = vg.Name.Split(' ');
            if(vg.Name.Equals("3 Map Slot")) {
                threeBtn.Find("Label").GetComponent<UILabel>().text = "x" + nameSplit[0];
            } else if(vg.Name.Equals("10 Map Slot")) {
                tenBtn.Find("Label").GetComponent<UILabel>().text = "x" + nameSplit[0];
            } else if(vg.Name.Equals("50 Map Slot")) {
                fiftyBtn.Find("Label").GetComponent<UILabel>().text = "x" + nameSplit[0];
            } else if(vg.Name.Equals("100 Map Slot")) {
                hundredBtn.Find("Label").GetComponent<UILabel>().text = "x" + nameSplit[0];
            }
        }
    }
    /// <summary>
    /// The parent object's name picks the product id, and an unknown parent leaves the id empty so
    /// nothing is bought. purchaseOfFlag blocks new purchases while one is awaiting verification.
    /// </summary>
    void ButtonClick(GameObject Button) {
        string tmpItemId = string.Empty;
		if(Button.transform.parent.name.Equals("ThreeItem")) {
            tmpItemId = "map_slot_3";
        } else if(Button.transform.parent.name.Equals("TenItem")) {
            tmpItemId = "map_slot_10";
        } else if(Button.transform.parent.name.Equals("FiftyItem")) {
            tmpItemId = "map_slot_50";
        } else if(Button.transform.parent.name.Equals("HundredItem")) {
            tmpItemId = "map_slot_100";
        }
        if(!tmpItemId.Equals(string.Empty) && !GameData.purchaseOfFlag) {
			Debug.Log ("[### item id]" + tmpItemId);
            try {
                // Exceptions from the store are logged, not rethrown.
                StoreInventory.BuyItem(tmpItemId);
            } catch(Exception ex) {
				Debug.Log("SOOMLA/UNITY : " + ex.Message);
            }
        }
    }
    /// <summary>
    /// Starts the billing service in the background and listens for completed purchases; PupupClose
    /// undoes both steps and also clears purchaseOfFlag.
    /// </summary>
    void PupupOpen() {
        popupPanel.SetActive(true);
        SoomlaStore.StartIabServiceInBg();
        StoreEvents.OnMarketPurchase += OnMarketPurchase;
    }
    void PupupClose() {
        popupPanel.SetActive(false);
        GameData.purchaseOfFlag = false;
        SoomlaStore.StopIabServiceInBg();
        StoreEvents.OnMarketPurchase -= OnMarketPurchase;
    }
    /// <summary>
    /// Sets purchaseOfFlag so ButtonClick ignores further buys, then passes the item id and payload
    /// to the Manager for verification.
    /// </summary>
    public void OnMarketPurchase(PurchasableVirtualItem pvi, string purchaseToken, Dictionary<string, string> payload) {
        Debug.Log("### [OnMarketPurchase]");
        GameData.purchaseOfFlag = true;
        mgr.GetVerify(pvi.ItemId, payload);
    }
    /*
        - rst 설명 -
        fail : 구글 네트워크 검증 실패 시 fail, orderId 힘께 출력
        Exist : 주문번호가 이미 사용된 주문번호인 경우
        Wrong : 영수증에 기기 정보와 데이터 정보가 같지 않다면
        map : 구매가 검증하고 완료된 상태
    */
    // 샵 구매 확인 처리
    public void ShopVerifyAction(string result) {        
        int itemCount;
        // pvMessage starts as the English success text and is replaced according to the result.
        string pvMessage = "Purchase Completed.";              // 출력 메시지
        string testOrderMessage = string.Empty;
        // Cleared before the try, so a parse failure cannot leave buying blocked; the popup is
        // closed and the alert shown before the result is read.
        GameData.purchaseOfFlag = false;                                                // 구매처리 확인 종료
        try {
            PupupClose();
            alertPanel.SetActive(true);
            Dictionary<string, object> dict = Json.Deserialize(result) as Dictionary<string, object>;
            // dict must hold "rst"; "fail" also needs "orderId" and "map" needs "cnt".
            string tmpRst = (string)dict["rst"];                                 // 결과 - 상태코드에 따른 분류
            if (tmpRst.Equals("fail")) {
                testOrderMessage = (string)dict["orderId"];
                // The label scale depends on the result (60 for fail, 70 for Exist, 80 for map);
                // Wrong keeps whatever scale the label had.
                alertPanel.transform.Find("Label").localScale = new Vector3(60, 60, 1);
                if(mgr.langCode.Equals("Korean")) {
                    pvMessage = "상품 등록데 실패하였습니다.\n[00ff00][주문 번호][-]\n[ff0000]" + testOrderMessage + "[-]";
                }
                else {
                    pvMessage = "Product Registration failed.\n[00ff00][Order ID][-]\n[ff0000]" + testOrderMessage + "[-]";
                }
            }
            else if (tmpRst.Equals("Exist")) {
                alertPanel.transform.Find("Label").localScale = new Vector3(70, 70, 1);
                if(mgr.langCode.Equals("Korean")) {
                    pvMessage = "주문번호가 이미\n사용된 번호입니다.";
                }
                else {
                    pvMessage = "The order ID has already\nbeen processed.";
                }
            }
            else if (tmpRst.Equals("Wrong")) {
                if(mgr.langCode.Equals("Korean")) {
                    pvMessage = "검증 결과가 다릅니다.";
                }
                else {
                    pvMessage = "Invalid Receipt.";
                }
            }
            else if (tmpRst.Equals("map")) {
                // purchaseFlag is a separate flag from purchaseOfFlag and is set only on a
                // verified purchase.
                GameData.purchaseFlag = true;
                
                itemCount = (int)(long)dict["cnt"];                                                     // 구입한 물건 개수
                alertPanel.transform.Find("Label").localScale = new Vector3(80, 80, 1);
                if(mgr.langCode.Equals("Korean")) {
                    pvMessage = "구매완료 하였습니다.";
                }
                else {
                    pvMessage = "Purchase Completed.";
                }
                // The counter is raised first, so AddMapSlot's DraggableControl sees the new count.
                // AddMapSlot counts from the list, not from mapSlotCnt.
                GameData.mapSlotCnt += itemCount;
                AddMapSlot(itemCount);
                // The achievement check gets the new total; 10 slots plus a 3-slot purchase
                // reports "13".
                int tmpSlotCnt = GameData.mapSlotCnt;
                mgr.TotalAchievementCheck("MapSlot", tmpSlotCnt.ToString());
            }
            alertPanel.transform.Find("Label").GetComponent<UILabel>().text = pvMessage;            // 문구
            // Runs for every result, so the used/total label always matches GameData.
            shopBtnObj.transform.Find("Label").GetComponent<UILabel>().text = GameData.myMapCnt + "/" + GameData.mapSlotCnt;
        }
        catch(Exception e) {
            Debug.LogError("[구글 영수증 검증 에러] " + e);
        }
        
    }

}    // class end
