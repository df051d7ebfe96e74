/*
 * Keeps one Manager alive across scene loads. Awake discards any duplicate, and Start logs in so
 * that LoginAction fills GameData and, on a first run, loads the tutorial. Each request method
 * builds a string dictionary, and Request runs the POST as a coroutine on this object. The reply
 * text then goes to a callback that finds the scene's GameManager, CustomManager or MakeSelectMgr
 * with FindObjectOfType and drops the reply when that object is absent. Public fields such as
 * gameMode, mapStr, mapSeq and clearTimeStr carry the chosen map and results from one scene to the
 * next.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using GoogleMobileAds.Api;

/// <summary>
/// The persistent object named "Manager" that every scene finds. It logs in at start and fills
/// GameData, keeps the state passed between scenes, sends the requests to the server and hands
/// each reply to the callback of the scene object that asked. Its panels (alert, review, grade up,
/// setting) are children of its own object.
/// </summary>
public class Manager : MonoBehaviour {
	
	/// <summary>
	/// LoginAction sets TUTORIAL when the server reports tutoNum 0. The field lives on the
	/// persistent object, so its value survives scene loads.
	/// </summary>
	public enum GameMode {SINGLE, MAKE, USERMAP, TUTORIAL}
	
	public GameMode gameMode;
	public string stageNum = string.Empty;		// 싱글 스테이지 번호
	public string mapName = string.Empty;
	public string mapStr = string.Empty;
	public int mapSizeLevel;					// 1~4 (19, 25, 31, 39)
	public int mapSeq = -1;						// 서버의 맵 번호, -1 없음
	public string mapSlotNum = string.Empty;
	public int mapWidth;
	public int mapHeight;
	public string editMapStr = string.Empty;	// 편집 시작 시의 맵
	public string editMapName = string.Empty;	// 편집 시작 시의 이름
	public float clearTime;
	public string clearTimeStr = string.Empty;
	public int rewardJoule;
	public int mapCost;
	public string langCode;						// "Korean" or "English"
	public Stack<string> sceneStack = new Stack<string>();
	
	public GameObject alertPanel;
	public GameObject reviewPanel;
	GameObject gradeUpPanel;
	GameObject settingPanel;
	
	public Hashtable tabLevelTabel;				// 탭별 레벨 필터
	
	/// <summary>
	/// RequestCor sends this as "uid" with every request, overwriting any "uid" key a caller put in
	/// the dictionary.
	/// </summary>
	string uid;									// 기기 아이디
	string adUnitId = "ca-app-pub-0000000000000000/0000000000";	// 전면 광고
	string adsZoneId = "rewardedVideoZone";						// 보상형 광고
	/// <summary>
	/// TotalAchievementCheck treats each goal as its own achievement id, kind + "_" + goal.
	/// </summary>
	int[] achievementGoals = new int[]{1, 10, 50, 100};
	
	void Awake() {
		// 메인 씬에 다시 들어와 생긴 두 번째 매니저는 버리고, 남은 매니저가 메인의 라벨을 채운다
		if(FindObjectsOfType<Manager>().Length > 1){
			DestroyImmediate(gameObject);
			FindObjectOfType<Manager>().LabelUpdate();
			return;
		}
		// Only the first instance gets here. Surviving scene loads also keeps its request
		// coroutines running when a scene changes.
		DontDestroyOnLoad(gameObject);
		
		uid = SystemInfo.deviceUniqueIdentifier;
		
		// Any system language other than Korean gets English. RequestCor compares against "Korean"
		// to pick the error text.
		if(Application.systemLanguage == SystemLanguage.Korean){
			langCode = "Korean";
		}else{
			langCode = "English";
		}
		
		// One filter per tab, all starting at "All". These keys are tab names, not the one-letter
		// codes that TabListDownload sends.
		tabLevelTabel = new Hashtable();
		tabLevelTabel.Add("New", "All");
		tabLevelTabel.Add("Popular", "All");
		tabLevelTabel.Add("Difficult", "All");
		tabLevelTabel.Add("Recent", "All");
		tabLevelTabel.Add("Friend", "All");
		
		// The panels must be children with exactly these names. Otherwise Find returns null, the
		// .gameObject access throws, and the rest of Awake is skipped.
		alertPanel = transform.Find("AlertPanel").gameObject;
		reviewPanel = transform.Find("ReviewPanel").gameObject;
		gradeUpPanel = transform.Find("GradeUpPanel").gameObject;
		settingPanel = transform.Find("SettingPanel").gameObject;
		// All four start hidden. ErrorHandel, CheckGradeUp and ShowSetting later turn on the
		// alert, grade-up and setting panels.
		alertPanel.SetActive(false);
		reviewPanel.SetActive(false);
		gradeUpPanel.SetActive(false);
		settingPanel.SetActive(false);
	}
	
	void Start() {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		// Runs once per session and only on the first Manager. The empty dictionary still gets the
		// uid from RequestCor.
		Request("/login", dic, LoginAction);
	}
	
	/***************************************************
	*
	* 서버 통신
	*
	* ************************************************/
	void Request(string path, Dictionary<string, string> dic, System.Action<string> callback) {
		// 씬이 바뀌어도 응답을 받도록 매니저에서 돌린다
		StartCoroutine(RequestCor(path, dic, callback));
	}
	
	IEnumerator RequestCor(string path, Dictionary<string, string> dic, System.Action<string> callback) {
		// This writes into the caller's own dictionary object.
		dic["uid"] = uid;
		WWW www = new NetworkManager().POST(path, dic);
		yield return www;
		
		// On a failed request, the localized alert is shown and the callback is skipped, so the
		// scene's Action method never hears of the failure.
		if(!string.IsNullOrEmpty(www.error)){
			Debug.LogError("[통신 에러] " + path + " : " + www.error);
			if(langCode.Equals("Korean")){
				ErrorHandel("네트워크 오류");
			}else{
				ErrorHandel("Network Error");
			}
			yield break;
		}
		// The callback runs on the main thread inside this coroutine. An exception there ends the
		// coroutine; LoginAction is the one callback here that catches its own.
		callback(www.text);
	}
	
	// 로그인 - GameData 채우기
	void LoginAction(string result) {
		// A missing key, a wrong type or unparseable text throws into the catch, which only logs.
		// GameData may then be partly refilled, for example the stage maps loaded but the counters
		// still from before.
		try{
			Dictionary<string, object> json = Json.Deserialize(result) as Dictionary<string, object>;
			
			// Each list is cleared before it is refilled, so a repeated login does not duplicate
			// entries.
			GameData.SingleData.Clear();
			foreach(object map in (IList)json["single"]){
				GameData.SingleData.Add((string)map);
			}
			
			GameData.SingleRecordList.Clear();
			foreach(IDictionary item in (IList)json["record"]){
				Hashtable tmpTable = new Hashtable();
				// Values are kept as text through ToString, so a number from the server becomes a
				// string like "3".
				tmpTable.Add("stageNum", item["stageNum"].ToString());
				tmpTable.Add("recordTime", item["recordTime"].ToString());
				GameData.SingleRecordList.Add(tmpTable);
			}
			
			GameData.MapSlotList.Clear();
			foreach(IDictionary item in (IList)json["slot"]){
				Hashtable tmpTable = new Hashtable();
				tmpTable.Add("slotNum", item["slotNum"].ToString());
				tmpTable.Add("mapSeq", item["mapSeq"].ToString());
				tmpTable.Add("mapLevel", item["mapLevel"].ToString());
				tmpTable.Add("mapName", item["mapName"].ToString());
				GameData.MapSlotList.Add(tmpTable);
			}
			
			// MiniJSON parses whole JSON numbers as boxed long values. Each one is unboxed to long
			// first and then narrowed, because a direct (int) cast of the boxed value throws
			// InvalidCastException.
			GameData.tokenCnt = (int)(long)json["token"];
			GameData.joule = (int)(long)json["joule"];
			GameData.totalJoule = (int)(long)json["totalJoule"];
			GameData.mapSlotCnt = (int)(long)json["mapSlotCnt"];
			GameData.myMapCnt = (int)(long)json["myMapCnt"];
			GameData.totalMyMapCnt = (int)(long)json["totalMyMapCnt"];
			GameData.mapClearCnt = (int)(long)json["mapClearCnt"];
			GameData.friendCnt = (int)(long)json["friendCnt"];
			GameData.tutoNum = (int)(long)json["tutoNum"];
			GameData.review = (int)(long)json["review"];
			// Only the exact string "Y" sets the flag. "N", a number or null gives false.
			GameData.purchaseFlag = "Y".Equals(json["purchase"]);
			
			LabelUpdate();
			
			// 처음이면 튜토리얼부터
			if(GameData.tutoNum == 0){
				gameMode = GameMode.TUTORIAL;
				mapName = "Tutorial";
				mapSizeLevel = 1;
				mapStr = (string)json["tutorial"];
				Application.LoadLevel("Play");
			}
		}catch(System.Exception e){
			Debug.LogError("[로그인 에러] " + e);
		}
	}
	
	// 싱글 기록
	public void SingleRecord(string stageNum, float time) {
		// Display text keeps three decimals: 12.3456 becomes "12.346". The server instead gets
		// whole milliseconds from TimeToMs.
		clearTimeStr = string.Format("{0:0.000}", time);
		
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("stageNum", stageNum);
		dic.Add("time", TimeToMs(time));
		Request("/singleRecord", dic, delegate(string result) {
			GameManager gameMgr = FindObjectOfType<GameManager>();
			// The reply reaches SingleRecordAction only if a GameManager exists when it arrives;
			// after a scene change it is dropped.
			if(gameMgr != null) gameMgr.SingleRecordAction(result);
		});
	}
	
	// 사용자 맵 기록 (clear "Y" 클리어, "N" 실패)
	public void UserMapRecord(string seq, float time, string clear) {
		// Only a clear updates clearTimeStr. A fail ("N") still sends the time but keeps the
		// previous string.
		if(clear.Equals("Y")){
			clearTimeStr = string.Format("{0:0.000}", time);
		}
		
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("seq", seq);
		dic.Add("time", TimeToMs(time));
		dic.Add("clear", clear);
		Request("/userMapRecord", dic, delegate(string result) {
			GameManager gameMgr = FindObjectOfType<GameManager>();
			if(gameMgr != null) gameMgr.MapRecordAction(result);
		});
	}
	
	// 맵 업로드 (seq "-1" 새 맵, 아니면 그 맵을 바꿈)
	public void MapUpload(string name, string level, string mapStr, string slotNum, string seq, float time) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("name", name);
		dic.Add("level", level);
		dic.Add("map", mapStr);
		dic.Add("slotNum", slotNum);
		dic.Add("seq", seq);
		dic.Add("time", TimeToMs(time));
		Request("/mapUpload", dic, delegate(string result) {
			GameManager gameMgr = FindObjectOfType<GameManager>();
			if(gameMgr != null) gameMgr.MapUploadAction(result);
		});
	}
	
	public void MapNameUpdate(string seq, string name) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("seq", seq);
		dic.Add("name", name);
		Request("/mapNameUpdate", dic, delegate(string result) {
			GameManager gameMgr = FindObjectOfType<GameManager>();
			if(gameMgr != null) gameMgr.MapNameAction(result);
		});
	}
	
	// 맵 받기 (use "y" 토큰 사용)
	public void CustomPlay(string seq, string use, string mode) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("seq", seq);
		dic.Add("use", use);
		Request("/customPlay", dic, delegate(string result) {
			// Every customPlay reply first updates tokens if it carries tokenCnt. Then mode picks
			// the receiver: myMapPlay and myMapEdit go to MakeSelectMgr as "play" or "edit",
			// userMapPlay goes to CustomManager, and userMapReplay goes to GameManager. Any other
			// mode only updates tokens.
			TokenFromReply(result);
			if(mode.Equals("myMapPlay") || mode.Equals("myMapEdit")){
				MakeSelectMgr makeSelMgr = FindObjectOfType<MakeSelectMgr>();
				if(makeSelMgr != null) makeSelMgr.MyMapPlayEditAction(result, mode.Equals("myMapPlay") ? "play" : "edit");
			}else if(mode.Equals("userMapPlay")){
				CustomManager customMgr = FindObjectOfType<CustomManager>();
				if(customMgr != null) customMgr.CustomPlayAction(result);
			}else if(mode.Equals("userMapReplay")){
				GameManager gameMgr = FindObjectOfType<GameManager>();
				if(gameMgr != null) gameMgr.CustomPlayAction(result);
			}
		});
	}
	
	// 사용자 맵 랭킹
	public void MapRankList(string seq) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("seq", seq);
		Request("/mapRankList", dic, delegate(string result) {
			CustomManager customMgr = FindObjectOfType<CustomManager>();
			if(customMgr != null) customMgr.RankViewAction(result);
		});
	}
	
	// 내 맵 정보와 랭킹
	public void MapRankInfo(string seq) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("seq", seq);
		Request("/mapRankInfo", dic, delegate(string result) {
			MakeSelectMgr makeSelMgr = FindObjectOfType<MakeSelectMgr>();
			if(makeSelMgr != null) makeSelMgr.MyMapInfoAction(result);
		});
	}
	
	// 탭 리스트 (n 신규, p 인기, d 어려운, r 최근, f 친구)
	public void TabListDownload(string type) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("type", type);
		// Tab lists and a friend's map list both end in TabListReply, so
		// CustomManager.TabListAction receives both kinds of reply.
		Request("/tabList", dic, TabListReply);
	}
	
	public void FriendMapList(string nickname) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("nickname", nickname);
		Request("/friendMapList", dic, TabListReply);
	}
	
	void TabListReply(string result) {
		CustomManager customMgr = FindObjectOfType<CustomManager>();
		if(customMgr != null) customMgr.TabListAction(result);
	}
	
	public void FriendSearch(string nickname) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("nickname", nickname);
		Request("/friendSearch", dic, delegate(string result) {
			CustomManager customMgr = FindObjectOfType<CustomManager>();
			if(customMgr != null) customMgr.FriendSearchAction(result);
		});
	}
	
	public void FriendAdd(string nickname) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("nickname", nickname);
		Request("/friendAdd", dic, delegate(string result) {
			CustomManager customMgr = FindObjectOfType<CustomManager>();
			if(customMgr != null) customMgr.FriendAddAction(result);
		});
	}
	
	public void FriendDelete(string nickname) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("nickname", nickname);
		Request("/friendDelete", dic, delegate(string result) {
			CustomManager customMgr = FindObjectOfType<CustomManager>();
			if(customMgr != null) customMgr.FriendDeleteAction(result);
		});
	}
	
	// 구매 영수증 검증
	public void GetVerify(string itemId, Dictionary<string, string> payload) {
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("itemId", itemId);
		// The payload dictionary is nested as a JSON string, since Request carries only string
		// values.
		dic.Add("payload", Json.Serialize(payload));
		Request("/getVerify", dic, delegate(string result) {
			MakeSelectMgr makeSelMgr = FindObjectOfType<MakeSelectMgr>();
			if(makeSelMgr != null) makeSelMgr.ShopVerifyAction(result);
		});
	}
	
	// 튜토리얼 완료 (kind "single" -> 1, "make" -> 2)
	public void TutorialClear(string kind) {
		// tutoNum only moves forward: "single" lifts 0 to 1, and "make" lifts 0 or 1 to 2. A lower
		// or repeated kind leaves it unchanged, while the request is still sent and its reply
		// ignored.
		if(kind.Equals("single") && GameData.tutoNum < 1){
			GameData.tutoNum = 1;
		}else if(kind.Equals("make") && GameData.tutoNum < 2){
			GameData.tutoNum = 2;
		}
		
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("kind", kind);
		Request("/tutorialClear", dic, delegate(string result) {});
	}
	
	// 토큰 갱신. 부른 씬 오브젝트는 곧 사라지므로 요청은 매니저에서 돌린다
	public IEnumerator TokenTime(int delay) {
		// The returned coroutine only starts TokenRefresh on this Manager and then ends. The wait
		// and the request belong to the Manager, so they continue after the calling scene object
		// is destroyed.
		StartCoroutine(TokenRefresh(delay));
		yield break;
	}
	
	IEnumerator TokenRefresh(int delay) {
		// delay is in seconds; 0 or less sends the request at once.
		if(delay > 0){
			yield return new WaitForSeconds(delay);
		}
		Dictionary<string, string> dic = new Dictionary<string, string>();
		// Yielding on RequestCor makes this coroutine end only after TokenFromReply has handled
		// the reply.
		yield return StartCoroutine(RequestCor("/tokenInfo", dic, TokenFromReply));
	}
	
	// 응답에 토큰 수가 있으면 반영
	void TokenFromReply(string result) {
		// Text that is not a JSON object, or a reply without tokenCnt, changes nothing. A tokenCnt
		// that is not a whole number makes the cast throw.
		Dictionary<string, object> json = Json.Deserialize(result) as Dictionary<string, object>;
		if(json != null && json.ContainsKey("tokenCnt")){
			GameData.tokenCnt = (int)(long)json["tokenCnt"];
			TokenLabel();
		}
	}
	
	string TimeToMs(float time) {
		// Converts seconds to rounded whole milliseconds as text: 12.3456 becomes 12345.6, which
		// becomes "12346".
		return Mathf.RoundToInt(time * 1000).ToString();
	}
	
	/***************************************************
	*
	* 라벨, 패널
	*
	* ************************************************/
	public void TokenLabel() {
		SetLabel("TokenLabel", GameData.tokenCnt.ToString());
	}
	
	public void LabelUpdate() {
		TokenLabel();
		SetLabel("JouleLabel", GameData.joule.ToString());
		SetLabel("GradeLabel", MazeUtil.XpToGrade(GameData.totalJoule));
	}
	
	void SetLabel(string objName, string text) {
		// Labels are found by object name in the loaded scene, and a scene without that name is
		// skipped.
		GameObject obj = GameObject.Find(objName);
		if(obj != null){
			obj.GetComponent<UILabel>().text = text;
		}
	}
	
	// 저장된 음소거 설정(PlayerPrefs "mute" 1)을 소리에 적용
	public void SetMuteCur() {
		// A missing preference counts as 0, which means sound on. Only the AudioSources that exist
		// right now are changed.
		bool isMute = PlayerPrefs.GetInt("mute", 0) == 1;
		AudioSource[] audioSrc = FindObjectsOfType<AudioSource>();
		for(int i = 0; i < audioSrc.Length; i++){
			audioSrc[i].mute = isMute;
		}
	}
	
	public void ShowSetting(bool isShow) {
		settingPanel.SetActive(isShow);
	}
	
	void SettingOpen() {
		ShowSetting(true);
	}
	
	void SettingClose() {
		ShowSetting(false);
	}
	
	// 설정 패널의 조작 방식: 버튼 이름(touch, button, path)을 저장한다. 플레이 중이면 SetTouchMode가 저장하고 바로 적용
	void SettingControl(GameObject btn) {
		GameManager gameMgr = FindObjectOfType<GameManager>();
		if(gameMgr != null){
			// The button name maps to 1, 2 or 3 in the order touch, button, path. A name not in
			// the list gives IndexOf -1, so 0 is passed. Outside play, the name string itself is
			// stored under "controlMode".
			gameMgr.SetTouchMode(System.Array.IndexOf(new string[]{"touch", "button", "path"}, btn.name) + 1);
		}else{
			PlayerPrefs.SetString("controlMode", btn.name);
		}
	}
	
	// 설정 패널의 소리 켜기(SoundOn)/끄기(SoundOff)
	void SettingSound(GameObject btn) {
		// Any button other than SoundOff turns sound on.
		PlayerPrefs.SetInt("mute", btn.name.Equals("SoundOff") ? 1 : 0);
		SetMuteCur();
	}
	
	public void ErrorHandel(string text) {
		alertPanel.SetActive(true);
		// Fills the panel's child "Label". The panel stays open until AlertClose.
		alertPanel.transform.Find("Label").GetComponent<UILabel>().text = text;
	}
	
	void AlertClose() {
		alertPanel.SetActive(false);
	}
	
	void ReviewClose() {
		// Marks the review as seen only in GameData; nothing is sent to the server here.
		GameData.review = 1;
		reviewPanel.SetActive(false);
	}
	
	// 보상을 더하고 계급이 오르면 계급 상승 창을 띄움
	public bool CheckGradeUp(int reward) {
		// The grade is read before and after adding the reward to both the spendable and the total
		// joule. Both grades are strings, so != compares their text. If they differ, the panel
		// shows the new grade and the method returns true.
		string beforeGrade = MazeUtil.XpToGrade(GameData.totalJoule);
		GameData.joule += reward;
		GameData.totalJoule += reward;
		string afterGrade = MazeUtil.XpToGrade(GameData.totalJoule);
		LabelUpdate();
		
		if(beforeGrade != afterGrade){
			gradeUpPanel.SetActive(true);
			gradeUpPanel.transform.Find("NewGradeLabel").GetComponent<UILabel>().text = afterGrade;
			return true;
		}
		return false;
	}
	
	void GradeUpClose() {
		gradeUpPanel.SetActive(false);
		// Once the panel closes, GameManager shows its clear button if a game scene is loaded.
		GameManager gameMgr = FindObjectOfType<GameManager>();
		if(gameMgr != null) gameMgr.ShowClearBtn();
	}
	
	// 업적 (kind : SingleNum, MapMake, CustomMapClear, FriendCall, MapSlot)
	public void TotalAchievementCheck(string kind, string count) {
		int cnt = int.Parse(count);
		for(int i = 0; i < achievementGoals.Length; i++){
			// Progress is a percentage capped at 100. For example, a count of 7 reports 100, 70,
			// 14 and 7 for goals 1, 10, 50 and 100 (7*100/50 = 14). A count that is not an integer
			// makes int.Parse throw first.
			double progress = Mathf.Min(100f, cnt * 100f / achievementGoals[i]);
			Social.ReportProgress(kind + "_" + achievementGoals[i], progress, delegate(bool success) {
				Debug.Log("[업적] " + kind + " : " + success);
			});
		}
	}
	
	/***************************************************
	*
	* 광고
	*
	* ************************************************/
	public void FullAdShow() {
		// A player who has bought (purchaseFlag) never gets an interstitial.
		if(GameData.purchaseFlag){
			return;
		}
		InterstitialAd interstitial = new InterstitialAd(adUnitId);
		interstitial.LoadAd(new AdRequest.Builder().Build());
		// Show runs only if IsLoaded is already true right after the load request.
		if(interstitial.IsLoaded()){
			interstitial.Show();
		}
	}
	
	public void ShowUnityAds() {
		ShowOptions options = new ShowOptions();
		// ShowUnityAdsResult receives the outcome through resultCallback.
		options.resultCallback = ShowUnityAdsResult;
		Advertisement.Show(adsZoneId, options);
	}
	
	// 끝까지 보면 10초 재도전, 아니면 실패 처리
	void ShowUnityAdsResult(ShowResult result) {
		GameManager gameMgr = FindObjectOfType<GameManager>();
		// Without a GameManager the result is dropped. Finished goes to ShowAdsFinish, and Skipped
		// or Failed goes to ShowAdsCancel.
		if(gameMgr == null){
			return;
		}
		if(result == ShowResult.Finished){
			gameMgr.ShowAdsFinish();
		}else{
			gameMgr.ShowAdsCancel();
		}
	}
}
