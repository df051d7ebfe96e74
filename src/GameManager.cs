/*
 * Runs one maze round: Awake caches UI objects and prefabs, then Start launches StartGame.
 * StartGame parses the manager's map string into the mapInfo, tileObjs and trapObjs grids, picks
 * wall and road sprites from their neighbours, plays the countdown, creates the player and starts
 * the one input coroutine named by the PlayerPrefs key "controlMode". Drag, arrow-button and
 * tap-to-path input all end in TouchMove, which turns a delta into one of four directions,
 * ray-checks for a wall and calls Player.Move. CountTime counts down until isEnd; a timeout leads
 * to FailGameAction or, in single mode, to an ad offer worth ten more seconds. The Action methods
 * near the end parse JSON server replies for uploads, renames and records. isEnd and isPause are
 * read by every input loop, so setting isEnd stops them all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MiniJSON;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Found once in Awake; supplies map data, game mode, language and the server calls used
	/// throughout.
	/// </summary>
	Manager mgr;
	string stageNum;
	/// <summary>
	/// Reads and writes the local files makeMapInfo.dat and mapInfo.dat in SlotSelectClose and
	/// LocalSave.
	/// </summary>
	FileReadWrite fileMgr;

	/// <summary>
	/// Grid indexed [x, y]. Characters 'a' and above are walls ('a' brick, 'b' metal), '1' is ice
	/// and '0' is road. Characters below '0' mark end points and are stored shifted up by 15. Trap
	/// letters are never written here, so a trap cell keeps the character of the tile under it.
	/// </summary>
	public char[,] mapInfo; 
	/// <summary>
	/// One tile object per non-trap character, at the same [x, y] as mapInfo.
	/// </summary>
	public GameObject[,] tileObjs;
	/// <summary>
	/// Trap object per cell, or null. CalcComboCount and BreakWallAction look traps up here.
	/// </summary>
	public GameObject[,] trapObjs;
	/// <summary>
	/// Every Trap created by LoadMap; StartGame hides them all once the player is created.
	/// </summary>
	public List<Trap> trapList;

	/// <summary>
	/// Replaced in Awake by 16 - (tileCount / 2) * 32; with tileCount 20 that gives 16 - 320 =
	/// -304. The same holds for top.
	/// </summary>
	public int left = -496;
	public int top = -496;
	/// <summary>
	/// Spacing between cell centres in map-local units; LoadMap places cell (x, y) at (x * 32, y *
	/// 32).
	/// </summary>
	public int width = 16*2;

	public GameObject tile;
	public GameObject mapGroup;
	/// <summary>
	/// Set to 34 in Awake and applied to tiles, traps, the player and the bomb.
	/// </summary>
	public Vector3 tileScale;
	public int tileCount;
	/// <summary>
	/// Remaining seconds rounded to three decimals; LimitTime - calcTime is reported as the elapsed
	/// time on fail or upload.
	/// </summary>
	public float calcTime; //남은 시간 표시용
	
	/// <summary>
	/// Written only by Zoom, together with moveMapX and moveMapY.
	/// </summary>
	bool isZoom;
	int moveMapX;
	int moveMapY;
	
	public GameObject player;
	public Player playerScript;
	/// <summary>
	/// A single Bomb instance created in Awake and moved to the player's cell each time Bomb runs.
	/// </summary>
	GameObject bomb;
	
	/// <summary>
	/// Every input and timer loop runs while this is false, so setting it ends them all at their
	/// next frame.
	/// </summary>
	public bool isEnd;
	public bool isClear;
	/// <summary>
	/// Set by FailGameAction on its first run so that later calls return at once.
	/// </summary>
	bool isFail;
	public float clearTime;
	
	/// <summary>
	/// Chosen from mgr.mapSizeLevel in StartGame; also the divisor for the time bar.
	/// </summary>
	public float LimitTime;
	float remainTime;
	/// <summary>
	/// Ten-second budget counted down by ShowAdsCountTime after an ad.
	/// </summary>
	float showAdsRemainTime;
	UILabel timeLabel;
	UISprite setTileTmpSprite;
	UISlider timeBar;
	
	/// <summary>
	/// Set by Pause and cleared by Resume; the input coroutines skip their work while it is true.
	/// </summary>
	public bool isPause;
	GameObject pauseMenu;
	GameObject pauseMenuMake;
	
	GameObject startPoint;

	//슬롯관련
	GameObject slotSelectPanel;
	GameObject slotListPanel;
	GameObject slotListGrid;
	GameObject slotMap;
	GameObject slotEmpty;
	
	/// <summary>
	/// Shows mgr.mapName in single, tutorial and make modes.
	/// </summary>
	UILabel stageNameLabel;
	
	// 마지막 카운트
	public GameObject lastCountPanel;

	///////////////////////////////////////////
	//모바일 전용
	Touch touch;
	/// <summary>
	/// Finger count read each frame; InputTouch acts only on exactly one finger.
	/// </summary>
	int touchCount;
	/// <summary>
	/// Drag delta fed to TouchMove. In touch mode it is the finger's delta; MovePlayer and
	/// MovePathCor instead write a fixed ±400 along one axis.
	/// </summary>
	Vector2 touchDelta;
	/// <summary>
	/// Current unit direction (one axis ±1) or zero; TouchMoveCont and TouchMove move the player
	/// along it.
	/// </summary>
	Vector2 touchMoveDir;
	/// <summary>
	/// Name of the current direction ("left", "right", "up", "down"), used for animator triggers
	/// and the idle state.
	/// </summary>
	string touchDirStr;
	/// <summary>
	/// Y rotation of 180 applied to the player's "image" child when moving right; moving left sets
	/// the rotation back to zero.
	/// </summary>
	Vector3 rightDir;
	
	/// <summary>
	/// True only for drag control; MovePlayer ignores arrow buttons while it is set.
	/// </summary>
	public bool touchMode = true;
	/// <summary>
	/// Candidate direction name computed by TouchMove before it decides whether to switch.
	/// </summary>
	string newMoveStr;
	Vector2 newMoveDir;
	
	/// <summary>
	/// Set to 1 in StartGame and decremented by Bomb; InputTouch only bombs while it is above zero.
	/// </summary>
	public int bombCount;
	/// <summary>
	/// Blocks a second double-tap bomb for 0.5 seconds, see DoubleTabDelay.
	/// </summary>
	bool isDoubleTab;
	/// <summary>
	/// Hidden in Awake, shown by StartGame and hidden again by Bomb after one use.
	/// </summary>
	public GameObject bombBtn;
	
	//게임시작 카운트다운
	GameObject startGamePanel;
	//게임재시작 카운트다운
	GameObject restartGamePanel;
	/// <summary>
	/// Grid dimensions; LoadMap overrides the manager's values with 19, 25, 31 or 39 by size level
	/// in single, tutorial and user-map modes.
	/// </summary>
	public int mapWidth;
	public int mapHeight;
	/// <summary>
	/// Border objects that LoadMap places and stretches around the grid.
	/// </summary>
	GameObject leftWall;
	GameObject rightWall;
	GameObject topWall;
	GameObject bottomWall;
	
	GameObject bombEffect;
	
	//컷씬 팝업
	GameObject cut1;
	/// <summary>
	/// cut1 carries trap banners, cut2 combo banners, both slid in from off-screen.
	/// </summary>
	GameObject cut2;
	
	/// <summary>
	/// Start x is ±1100 and end x ±540; the y values are rewritten to 350 or -750 every time a
	/// banner is shown.
	/// </summary>
	Vector3 cut1StartPos;
	Vector3 cut1EndPos;
	Vector3 cut2StartPos;
	Vector3 cut2EndPos;
	/// <summary>
	/// Last cut name passed to ShowCut; null until the first call.
	/// </summary>
	string prevName;
	
	/// <summary>
	/// Gates drag and arrow input; BreakWall sets it back to true, calling TouchEnd when it had
	/// been false.
	/// </summary>
	public bool ableControl = true;
	/// <summary>
	/// While true, TouchMove negates the delta so every input moves the opposite way.
	/// </summary>
	public bool isReverse;
	public bool isTabMode;
	
	
	/// <summary>
	/// When true, each tap on the tap button lowers the player's stopTime by 0.13 down to
	/// stopMinTime.
	/// </summary>
	public bool stopReducible;
	public float stopMinTime;
	
	/// <summary>
	/// Found in CreatePlayer; gets the player and the trap and combo start and end notices.
	/// </summary>
	public Mark markScript; 
	
	GameObject comboImg;
	
	public GameObject tapBtn;
	public GameObject finger;
	bool isTap;
	/// <summary>
	/// Looked up again each time ShowTapBtn runs; TapBtnAction expects ShowTapBtn to have run
	/// first.
	/// </summary>
	UISprite tapBtnSprite;
	
	public GameObject tutoPanel;
	
	public GameObject pauseBtn;
	
	public GameObject bottomBack;
	/// <summary>
	/// Panel found in Awake under EndGame; shown when a single-mode timeout hits zero.
	/// </summary>
	public GameObject failShowAdsPanel;
	Transform clearTr;
	
	/// <summary>
	/// Local positions of the finger hint: up at y 150, pressed at y 125.
	/// </summary>
	Vector3 fingerUp;
	Vector3 fingerDown;
	
	/// <summary>
	/// Per-type trap counts rebuilt by LoadMap and shown as "X n" labels on bottomBack.
	/// </summary>
	public int cobwebCount;
	public int marshCount;
	public int pepperCount;
	public int fishCount;
	public int napalmCount;
	public int comboCount;
	
	public AudioSource lastCountSnd;
	public GameObject arrowGroup;
	/// <summary>
	/// Set when the five-second countdown starts so CountTime starts it once; ShowAdsCountTime
	/// clears it for the extra time.
	/// </summary>
	bool isLastCount;
	
	/// <summary>
	/// In-game music clip loaded in Awake; Pause and Resume leave the camera's audio alone while it
	/// plays this clip.
	/// </summary>
	AudioClip aClip;
	
	public AudioSource successSnd;
	public AudioSource failSnd;
	/// <summary>
	/// Set by TouchMoveCont when a wall lies directly ahead.
	/// </summary>
	public bool forwardBrick;
	/// <summary>
	/// When true, TouchMove makes no Move call; TouchEnd sets it and a direction check in TouchMove
	/// clears it.
	/// </summary>
	public bool isMoveEnd;
	
	//일시정지 시 배경음과 소리 일괄 일시정지
	public List<AudioSource> pauseAudioList;
	
	//튜토리얼 중복 방지
	bool tutoMove = false;
	/// <summary>
	/// tutoMove blocks Bomb during the movement steps of the tutorial, and tutoBomb blocks
	/// TouchMove until the bomb step is done.
	/// </summary>
	bool tutoBomb = false;
	/// <summary>
	/// Scratch string for the localized text shown by the tutorial and alert panels.
	/// </summary>
	string message;
	
	//조이스틱
	public string beforeDirStr;
	/// <summary>
	/// Name of the last arrow button pressed; InputJoy clears it on release.
	/// </summary>
	public GameObject joyObj;
	public Camera uiCam;
	public Sprite joyIdle;
	public Sprite joyLeft;
	public Sprite joyRight;
	public Sprite joyUp;
	public Sprite joyDown;
	/// <summary>
	/// Pressed arrows are tinted translucent green and released ones almost transparent white.
	/// </summary>
	Color arrowGreen;
	Color arrowBlack;
	
	//길찾기
	PathFind pathFind;
	/// <summary>
	/// Cells returned by pathFind.FindPath, consumed from the end: the last entry is the cell being
	/// left and the next one from the end is the next target.
	/// </summary>
	List<Vector2> myPath;
	Vector3 pathPos;
	/// <summary>
	/// Tutorial step counter advanced by TutoMoveEnd; steps 1 to 5 have text.
	/// </summary>
	int tutoMoveNum;
	public GameObject touchEffect;
	/// <summary>
	/// True while the ten seconds granted after an ad are running.
	/// </summary>
	public bool showAdsFlag;
	Ray pathRay;
	RaycastHit pathHit;
	
	/// <summary>
	/// Never read.
	/// </summary>
	int audioNum = 1;
	
	/// <summary>
	/// Awake caches every scene object by name before disabling it, because GameObject.Find only
	/// finds active objects; lookups after the SetActive(false) calls would return null.
	/// </summary>
	void Awake(){
		mgr = FindObjectOfType <Manager> ();
		// The manager's own AudioSource is switched off here; this scene plays its music through
		// the main camera.
		mgr.GetComponent<AudioSource>().enabled = false;
		
		pathFind = GetComponent<PathFind>();//길찾기 스크립트
		pathPos = Vector3.zero;//길찾기 좌표 초기화
		
		tileScale = new Vector3(34, 34, 1);
		// Replay reloads the scene without touching timeScale, and Pause sets it to 0, so it is
		// restored here.
		Time.timeScale = 1;
		// Only feeds the left and top values below; LoadMap's grid size comes from mapWidth and
		// mapHeight.
		tileCount = 20;
		
		aClip = Resources.Load("Sound/p1") as AudioClip;
		pauseAudioList = new List<AudioSource>();
		
		timeLabel = GameObject.Find("time").GetComponentInChildren<UILabel>();
		timeBar = GameObject.Find("timeBar").GetComponent<UISlider>();
		stageNameLabel = GameObject.Find("StageNum").GetComponentInChildren<UILabel>();
		
		pauseMenu = GameObject.Find("PauseMenu");
		pauseMenuMake = GameObject.Find("PauseMenuMake");
		startGamePanel = GameObject.Find("StartGame");
		// The child is hidden while its parent is still active; StartGame later shows it after the
		// numbers run out.
		startGamePanel.transform.Find("gameStart").gameObject.SetActive(false);
		startGamePanel.SetActive(false);
		
		restartGamePanel = GameObject.Find("RestartGame");
		restartGamePanel.transform.Find("gameStart").gameObject.SetActive(false);
		restartGamePanel.SetActive(false);
		
		lastCountPanel = GameObject.Find("LastCountPanel");
		lastCountPanel.SetActive(false);
		
		leftWall = GameObject.Find("leftWall");
		rightWall = GameObject.Find("rightWall");
		topWall = GameObject.Find("topWall");
		bottomWall = GameObject.Find("bottomWall");
		bottomBack = GameObject.Find("bottomBack");
		
		tutoPanel = GameObject.Find("Tutorial");
		pauseBtn = GameObject.Find("PauseBtn");
		tutoPanel.SetActive(false);
		
		// transform.Find works on inactive children, so FailShowAds can be reached under EndGame
		// this way.
		failShowAdsPanel = GameObject.Find("EndGame").transform.Find("FailShowAds").gameObject;
		bombBtn = GameObject.Find("BombBtn");
		bombBtn.SetActive(false);

		arrowGroup = GameObject.Find("ArrowGroup");
		arrowGroup.SetActive(false);
	
		
		pauseMenu.SetActive(false);
		pauseMenuMake.SetActive(false);

		slotSelectPanel = GameObject.Find("SlotSelectPanel");
		slotListPanel = GameObject.Find("SlotPanel");
		slotListGrid = GameObject.Find("slotGrid");
		slotMap = Resources.Load("Prefabs/slotMap") as GameObject;
		slotEmpty = Resources.Load("Prefabs/slotEmpty") as GameObject;
		slotSelectPanel.SetActive(false);
		slotListPanel.SetActive(false);
		
		clearTr = GameObject.Find("EndGame").transform.Find("Clear");
		
		// The same formula for both axes: 16 - 10 * 32 = -304 with tileCount 20.
		left = (int)(16-(tileCount/2f)*32);
		top = (int)(16-(tileCount/2f)*32);

		
		stageNum = mgr.stageNum;
		fileMgr = new FileReadWrite();
		tile = Resources.Load("Prefabs/gameTile") as GameObject;
		bombEffect = Resources.Load("Prefabs/bombEffect") as GameObject;
		
		// One bomb object is made now and reused each time Bomb runs.
		bomb = Instantiate(Resources.Load("Prefabs/Bomb")) as GameObject;
		bomb.SetActive(false);
		
		mapGroup = GameObject.Find("Map");
		
		comboImg = GameObject.Find("comboImg");
		comboImg.SetActive(false);
		
		rightDir = new Vector3(0, 180, 0);//플레이어가 오른쪽으로 갈 때 쓰일 각도

		tapBtn = GameObject.Find("tapBtn");
		tapBtn.SetActive(false);
		finger = GameObject.Find("finger");
		finger.SetActive(false);
		
		cut1 = GameObject.Find("Cut1");
		cut2 = GameObject.Find("Cut2");
		cut1.SetActive(false);
		cut2.SetActive(false);
		
		// Banners start beyond ±1100 and slide to ±540 on the same row.
		cut1StartPos = new Vector3(-1100, 350, -1);
		cut1EndPos = new Vector3(-540, 350, -1);
		cut2StartPos = new Vector3(1100, 350, -1);
		cut2EndPos = new Vector3(540, 350, -1);
		
		trapList = new List<Trap>();
		fingerUp = new Vector3(0, 150, 0);
		fingerDown = new Vector3(0, 125, 0);
		mgr.SetMuteCur();
		
		//조이스틱 방향키 색상 초기화
		arrowGreen = new Color(0.4f, 1f, 0f, 0.4f);
		// Alpha 0.4 marks the pressed arrow and alpha 0.1 the idle ones.
		arrowBlack = new Color(1f, 1f, 1f, 0.1f);
		
		//길찾기 터치 이펙트
		touchEffect = Instantiate(Resources.Load("Prefabs/touchEffect")) as GameObject;
		// Parented to the map so cell (x, y) can be marked at local (x * 32, y * 32).
		touchEffect.transform.parent = mapGroup.transform; 
		touchEffect.transform.localScale =  new Vector3(32, 32, 1);
		touchEffect.transform.localPosition = Vector3.zero;
		touchEffect.SetActive(false);
	}
	
	/// <summary>
	/// Places five tutoMoveEnd markers at cells (18,0), (18,6), (0,8), (18,8) and (10,10),
	/// multiplying each coordinate by 32. It forces drag control and turns on the movement-only
	/// tutorial flags.
	/// </summary>
	void SetTutoStart(){
		//일시정지 메뉴에서 튜토리얼 보기 버튼으로 진입 시 일시정지 메뉴가 도입부에 나와서 일시정지 버튼을 비활성화
		pauseBtn.GetComponent<BoxCollider>().enabled = false;
		
		GameObject tutoMoveEnd = Instantiate(Resources.Load("Prefabs/tutoMoveEnd")) as GameObject;
		tutoMoveEnd.transform.parent = mapGroup.transform;
		tutoMoveEnd.transform.localScale = new Vector3(32, 32, 1);
		tutoMoveEnd.transform.localPosition = new Vector3(18*32, 0 , 0);
		tutoMoveEnd = Instantiate(Resources.Load("Prefabs/tutoMoveEnd")) as GameObject;
		tutoMoveEnd.transform.parent = mapGroup.transform;
		tutoMoveEnd.transform.localScale = new Vector3(32, 32, 1);
		tutoMoveEnd.transform.localPosition = new Vector3(18*32, 6*32, 0);
		tutoMoveEnd = Instantiate(Resources.Load("Prefabs/tutoMoveEnd")) as GameObject;
		tutoMoveEnd.transform.parent = mapGroup.transform;
		tutoMoveEnd.transform.localScale = new Vector3(32, 32, 1);
		tutoMoveEnd.transform.localPosition = new Vector3(0, 8*32, 0);
		tutoMoveEnd = Instantiate(Resources.Load("Prefabs/tutoMoveEnd")) as GameObject;
		tutoMoveEnd.transform.parent = mapGroup.transform;
		tutoMoveEnd.transform.localScale = new Vector3(32, 32, 1);
		tutoMoveEnd.transform.localPosition = new Vector3(18*32, 8*32, 0);
		tutoMoveEnd = Instantiate(Resources.Load("Prefabs/tutoMoveEnd")) as GameObject;
		tutoMoveEnd.transform.parent = mapGroup.transform;
		tutoMoveEnd.transform.localScale = new Vector3(32, 32, 1);
		tutoMoveEnd.transform.localPosition = new Vector3(10*32, 10*32, 0);

		// The saved mode is overwritten here, so after the tutorial the player is left in the mode
		// the later steps select.
		PlayerPrefs.SetString("controlMode", "touch");
		tutoMove = true;
		tutoBomb = false;
	}
	
	/// <summary>
	/// Advances the tutorial one step and rewrites the panel's title and body. Step 2 switches to
	/// arrow buttons and step 3 to path control. Step 5 stops any path walk, returns to buttons and
	/// swaps tutoMove for tutoBomb so only the bomb can be used. From step 6 on both strings stay
	/// empty and the labels are cleared.
	/// </summary>
	public void TutoMoveEnd(){
		tutoMoveNum++;
		message = string.Empty;
		string tmpStr = string.Empty;
		switch(tutoMoveNum){
		case 1 :
			if(mgr.langCode.Equals("Korean")){
				message = "조작1 : 드래그 이동";
			}else{
				message = "Control 1 : Drag & Hold";
			}
			
			if(mgr.langCode.Equals("Korean")){
				tmpStr = "움직이는 중간에\n새로운 방향으로드래그하면\n방향이 바뀝니다";
			}else{
				tmpStr = "While moving,\ndrag to new direction\nto change direction";
			}
			break;
		case 2 :
			SetTouchMode(2);
			if(mgr.langCode.Equals("Korean")){
				message = "조작2 : 화살표 버튼";
			}else{
				message = "Control 2 : Arrow button";
			}

			if(mgr.langCode.Equals("Korean")){
				tmpStr = "화살표를 누르면 \n그 방향으로 이동합니다";
			}else{
				tmpStr = "Push arrow to move";
			}
			
			break;
		case 3 :
			SetTouchMode(3);
			// Ends the walk animation before path control starts, since no drag will end it.
			TouchEnd();
			if(mgr.langCode.Equals("Korean")){
				message = "조작3 : 클릭 이동";
			}else{
				message = "Control 3 : Click";
			}

			if(mgr.langCode.Equals("Korean")){
				tmpStr = "목표지점을 클릭하면\n그 곳으로 이동합니다\n길이 보이는 경우만 가능";
			}else{
				tmpStr = "if click the target spot,\nMove to target spot\nWhen you can see the way";
			}
			break;
		case 4 :
			if(mgr.langCode.Equals("Korean")){
				message = "조작변경하기";
			}else{
				message = "Change Control type";
			}

			if(mgr.langCode.Equals("Korean")){
				tmpStr = "일시정지->설정\n메인화면->설정";
			}else{
				tmpStr = "Pause->Setting\nMain->Setting";
			}
			
			break;

		case 5 :
			tutoMove = false;
			tutoBomb = true;
			// Stops the path walk by name before changing modes; the coroutine would otherwise
			// keep steering the player.
			StopCoroutine("MovePathCor");
			TouchEnd();
			SetTouchMode(2);
			if(mgr.langCode.Equals("Korean")){
				message = "2. 폭탄";
			}else{
				message = "2. Bomb";
			}

			if(mgr.langCode.Equals("Korean")){
				tmpStr = "폭탄 아이콘을 클릭\n\n* 폭탄을 이용하여\n벽을 부셔 길을 만드세요.";
			}else{
				tmpStr = "Double tab\n\n* Break Wall 4 ways";
			}
			
			break;

		}
		tutoPanel.transform.Find("tutoTitleLabel").GetComponent<UILabel>().text = message;
		tutoPanel.transform.Find("tutoLabel").GetComponent<UILabel>().text = tmpStr;

	}
	

	/// <summary>
	/// Only starts StartGame; all setup after Awake happens there so it can wait between steps.
	/// </summary>
	void Start(){
		StartCoroutine("StartGame");
	}
	
	void BombBtnClick(GameObject btn){
		Bomb();
	}

	
	/// <summary>
	/// Reuses an existing player object if there is one, puts it at cell (0,0) in front of the
	/// tiles (z -2), and wires it to this manager and to the Mark script.
	/// </summary>
	void CreatePlayer(){
		if(player == null){
			player = Instantiate(Resources.Load("Prefabs/Player")) as GameObject;
		}
		player.transform.parent = mapGroup.transform;
		player.transform.localScale = tileScale;
		player.transform.localPosition = new Vector3(0, 0, -2);
		playerScript = player.GetComponent<Player>();
		playerScript.gameMgr = this;
		playerScript.mgr = FindObjectOfType<Manager>();
		
		markScript = FindObjectOfType<Mark>();
		markScript.SetPlayer(player);		
	}
	
	/// <summary>
	/// Shows or hides the tap button and its finger hint; showing resets the button to its raised
	/// sprite.
	/// </summary>
	public void ShowTapBtn(bool isBtnShow){//탭 버튼 활성화 - 생선 먹을 때
		tapBtnSprite = tapBtn.GetComponent<UISprite>();
		if(isBtnShow){
			tapBtn.SetActive(true);
			tapBtnSprite.spriteName = "tap1";
			finger.SetActive(true);
			isTap = false;
		}else{
			finger.SetActive(false);
			tapBtn.SetActive(false);
		}
	}
	
	/// <summary>
	/// Restarts TapBtnAction by name, so a fast second tap cancels the 0.1-second release of the
	/// first one.
	/// </summary>
	public void TapBtnClick(){
		StopCoroutine("TapBtnAction");
		StartCoroutine("TapBtnAction");
	}
	
	/// <summary>
	/// Each tap toggles isTap and shortens stopTime. Pressed shows "tap0" with the finger down;
	/// after 0.1 seconds a still-pressed button springs back to "tap1" with the finger up.
	/// </summary>
	IEnumerator TapBtnAction(){
		isTap = !isTap;
		MinusStopTime();
		if(isTap){
			finger.transform.localPosition = fingerDown;
			tapBtnSprite.spriteName = "tap0";
		}else{
			finger.transform.localPosition = fingerUp;
			tapBtnSprite.spriteName = "tap1";
		}
		yield return new WaitForSeconds(0.1f);
		if(isTap){
			isTap = false;
			finger.transform.localPosition = fingerUp;
			tapBtnSprite.spriteName = "tap1";
		}
	}
	
	/// <summary>
	/// Cut coroutines are started and stopped by number ("ShowCutAction1" or "ShowCutAction2")
	/// with the cut image name as the argument.
	/// </summary>
	public void ShowCut(string cutName, int cutNum){
		
		// The first call finds no coroutine to stop; later calls stop the one running under the
		// same cut number, so its two-second timer starts over. prevName is shared by both
		// numbers.
		if(prevName != null){	
			StopCoroutine("ShowCutAction"+cutNum);
		}
		prevName = cutName;
		StartCoroutine("ShowCutAction"+cutNum, cutName);
	}
	
	/// <summary>
	/// Shows the tutorial panel for five seconds; callers stop and restart it so each new notice
	/// gets the full time.
	/// </summary>
	IEnumerator ShowTutoText(){
		tutoPanel.SetActive(true);
		yield return new WaitForSeconds(5f);
		tutoPanel.SetActive(false);
	}
	
	/// <summary>
	/// In tutorial mode it first writes localized trap help for marsh, pepper, fish, cobweb or
	/// napalm; the napalm case also hides the pause button. It then slides the cut1 banner in over
	/// 0.5 seconds and snaps it back off-screen after 2 seconds.
	/// </summary>
	IEnumerator ShowCutAction1(string cutName){//컷씬 이미지명만 넘겨주기
		if(mgr.gameMode.Equals(Manager.GameMode.TUTORIAL)){
			UILabel tutoTitleLabel = tutoPanel.transform.Find("tutoTitleLabel").GetComponent<UILabel>();
			UILabel tutoLabel = tutoPanel.transform.Find("tutoLabel").GetComponent<UILabel>();
			message = string.Empty;
			if(cutName.Equals("Cut_marsh")){
				StopCoroutine("ShowTutoText");
				StartCoroutine("ShowTutoText");
				if(mgr.langCode.Equals("Korean")){
					message = "늪";
				}else{
					message = "Marsh";
				}
				tutoTitleLabel.text = message;
				if(mgr.langCode.Equals("Korean")){
					message = "움직임이 느려집니다.";
				}else{
					message = "Move slowly";
				}
				tutoLabel.text = message;
			}else if(cutName.Equals("Cut_pepper")){
				StopCoroutine("ShowTutoText");
				StartCoroutine("ShowTutoText");
				if(mgr.langCode.Equals("Korean")){
					message = "후추가루";
				}else{
					message = "Pepper";
				}
				tutoTitleLabel.text = message;
				if(mgr.langCode.Equals("Korean")){
					message = "시야가 좁아집니다.";
				}else{
					message = "Narrow sight";
				}
				tutoLabel.text = message;
			}else if(cutName.Equals("Cut_fish")){
				StopCoroutine("ShowTutoText");
				StartCoroutine("ShowTutoText");
				tutoLabel.text = "<Fish>\n\nCat stop & eat fish\n\nTab to reduce time";
				if(mgr.langCode.Equals("Korean")){
					message = "생선";
				}else{
					message = "Fish";
				}
				tutoTitleLabel.text = message;
				if(mgr.langCode.Equals("Korean")){
					message = "고양이가 생선을 먹고\n\n터치하면 더 빨리 먹습니다.";
				}else{
					message = "Cat stop & eat fish\n\nTap to reduce time";
				}
				tutoLabel.text = message;
			}else if(cutName.Equals("Cut_cobweb")){
				StopCoroutine("ShowTutoText");
				StartCoroutine("ShowTutoText");
				if(mgr.langCode.Equals("Korean")){
					message = "거미줄";
				}else{
					message = "Cobweb";
				}
				tutoTitleLabel.text = message;
				if(mgr.langCode.Equals("Korean")){
					message = "뒤로 돌아갈 수 없습니다.";
				}else{
					message = "Can't go back";
				}
				tutoLabel.text = message;
			}else if(cutName.Equals("Cut_napalm")){
				if(mgr.langCode.Equals("Korean")){
					message = "네이팜";
				}else{
					message = "Napalm";
				}
				tutoTitleLabel.text = message;
				if(mgr.langCode.Equals("Korean")){
					message = "5칸의 불길이 번집니다.\n\n빨리 도망치세요!!";
				}else{
					message = "Make fire 5 cells\n\nRun away!";
				}
				tutoLabel.text = message;
				StopCoroutine("ShowTutoText");
				StartCoroutine("ShowTutoText");
				pauseBtn.SetActive(false);
			}
		}
		
		
		
		// Runs in every mode, not only the tutorial.
		markScript.ShowMarkTrapStart();
		cut1.SetActive(true);
		cut1.GetComponentInChildren<UISprite>().spriteName = cutName;

		// Player within 128 units (four cells) of the top row moves the banner to y -750. With
		// mapHeight 19 the limit is 19 * 32 - 128 = 480.
		if(player.transform.localPosition.y > mapHeight*32-128){
			cut1StartPos.y = -750;
			cut1EndPos.y = -750;
		}else{
			cut1StartPos.y = 350;
			cut1EndPos.y = 350;
		}
		
		cut1.transform.localPosition = cut1StartPos;
		iTween.MoveTo(cut1, iTween.Hash("position",cut1EndPos,"time", 0.5f, "islocal", true));
		yield return new WaitForSeconds(2.0f);
		// cut1 stays active; it is only moved back off-screen.
		cut1.transform.localPosition = cut1StartPos;
		
	}

	/// <summary>
	/// Shows the combo image with a one-second bounce to scale 500 and slides in cut2 using the cut
	/// name plus "2". After two seconds the image hides and the banner returns off-screen.
	/// </summary>
	IEnumerator ShowCutAction2(string cutName){
		cut2.SetActive(true);
		
		markScript.ShowMarkComboStart();
		comboImg.SetActive(true);
		comboImg.transform.localScale = Vector3.zero;
		iTween.ScaleTo(comboImg, iTween.Hash("scale",Vector3.one*500, "time",1.0f, "easetype",iTween.EaseType.easeOutBounce));
		cutName = cutName + "2";
		
		cut2.GetComponentInChildren<UISprite>().spriteName = cutName;
		
		// Same top-of-map check as ShowCutAction1.
		if(player.transform.localPosition.y > mapHeight*32-128){
			cut2StartPos.y = -750;
			cut2EndPos.y = -750;
		}else{
			cut2StartPos.y = 350;
			cut2EndPos.y = 350;
		}
		
		cut2.transform.localPosition = cut2StartPos;
		iTween.MoveTo(cut2, iTween.Hash("position",cut2EndPos,"time", 0.5f, "islocal", true));
		yield return new WaitForSeconds(2.0f);
		comboImg.SetActive(false);
		cut2.transform.localPosition = cut2StartPos;
		
	}
	
	/// <summary>
	/// Order matters here: the map must exist before napalm setup and sprite selection, and the
	/// player must exist before input starts, since the input coroutines use playerScript.
	/// </summary>
	IEnumerator StartGame(){
		
		GameObject.Find("EndGame").transform.Find("Fail").gameObject.SetActive(false);
		
		isEnd = false;
		isClear = false;
		
		//시간 설정
		if(mgr.mapSizeLevel == 1){
			LimitTime = 45;
		}else if(mgr.mapSizeLevel < 4){
			// Level 1 gives 45, level 2 gives 15 * 2 + 15 = 45, level 3 gives 60 and level 4 gives
			// 15 * 4 + 10 = 70 seconds. Other levels keep the previous LimitTime.
			LimitTime = 15 * mgr.mapSizeLevel + 15;
		}else if(mgr.mapSizeLevel == 4){
			LimitTime = 15 * mgr.mapSizeLevel + 10;
		}
		
		
		timeLabel.text = LimitTime.ToString();
		remainTime = LimitTime;
		
		bombCount = 1;
		// LoadMap fills the grids and SetTileAll then needs every cell's neighbours, so it must
		// run second.
		LoadMap();
		SetTileAll();
		
		//네이팜
		Napalm [] napalmList = FindObjectsOfType<Napalm>();
		// Napalm objects exist only after LoadMap, so they get their manager and colliders here.
		for(int i = 0; i < napalmList.Length; i ++){
			napalmList[i].mgr = this;
			napalmList[i].CreateCollider();
		}
		
		// The countdown shows 3, 2 and 1 for 0.81 seconds each, then the start sprite, and the
		// panel is destroyed one second later.
		yield return new WaitForSeconds(1.0f);
		startGamePanel.SetActive(true);
		Camera.main.audio.Play();
		yield return new WaitForSeconds(0.81f);
		startGamePanel.transform.Find("startCount").GetComponent<UISprite>().spriteName = "game_Start_Number_2";
		yield return new WaitForSeconds(0.81f);
		startGamePanel.transform.Find("startCount").GetComponent<UISprite>().spriteName = "game_Start_Number_1";
		yield return new WaitForSeconds(0.81f);
		startGamePanel.transform.Find("startCount").gameObject.SetActive(false);
		startGamePanel.transform.Find("gameStart").gameObject.SetActive(true);
		Destroy(startGamePanel, 1.0f);

		yield return new WaitForSeconds(0.2f);
		// Tutorial mode never starts CountTime, so it has no time limit.
		if(mgr.gameMode.Equals(Manager.GameMode.TUTORIAL)){	
			tutoPanel.SetActive(true);
			SetTutoStart();
		}else{
			StartCoroutine(CountTime());
		}
		
		MusicChange();
		
		bombBtn.SetActive(true);
		
		// startPoint was made by LoadMap for cell (0,0).
		startPoint.SetActive(false);
		
		// Zoom replaces LoadMap's fit-to-screen transform with a close-up before the player
		// appears.
		Zoom();
		
		CreatePlayer();
		
		mgr.SetMuteCur();
		
		bottomBack.SetActive(false);
		
		// Any value other than the three names starts no input loop. Each branch stops all three
		// by name first so only one runs.
		string controlMode = PlayerPrefs.GetString("controlMode");
		if(controlMode.Equals("touch")){
			touchMode = true;
			StopCoroutine("InputTouch");
			StopCoroutine("InputPath");
			StopCoroutine("InputJoy");
			StartCoroutine("InputTouch");
		}else if(controlMode.Equals("button")){
			touchMode = false;
			arrowGroup.SetActive(true);
			StopCoroutine("InputJoy");
			StopCoroutine("InputPath");
			StopCoroutine("InputTouch");
			StartCoroutine("InputJoy");
		}else if(controlMode.Equals("path")){
			touchMode = false;
			StopCoroutine("InputJoy");
			StopCoroutine("InputPath");
			StopCoroutine("InputTouch");
			StartCoroutine("InputPath");
		}
		
		// Traps start hidden; Trap.SetVisible decides later visibility.
		for(int i = 0; i < trapList.Count; i++){
			trapList[i].SetVisible(false);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Mode 1 is drag, 2 arrow buttons and 3 path. The choice is saved in PlayerPrefs because
	/// StartGame, ShowAdsCountTime, SetReverseAction and TouchMove read it back. Any running path
	/// walk and the touch marker are cleared first.
	/// </summary>
	public void SetTouchMode(int modeNum){//1이면 드래그 조작, 아니면 false..컨트롤러 끄고 켜기
		if(modeNum == 1){
			touchMode = true;
		}else{
			touchMode = false;
		}


		StopCoroutine("MovePathCor");
		touchEffect.SetActive(false);


		// Other mode numbers still save nothing and start no input loop, but touchMode has already
		// been set false.
		switch(modeNum){
		case 1:
			PlayerPrefs.SetString("controlMode", "touch");
			StopCoroutine("InputTouch");
			StopCoroutine("InputJoy");
			StopCoroutine("InputPath");
			StartCoroutine("InputTouch");
			arrowGroup.SetActive(false);
			break;
		case 2:
			PlayerPrefs.SetString("controlMode", "button");
			StopCoroutine("InputTouch");
			StopCoroutine("InputJoy");
			StopCoroutine("InputPath");
			StartCoroutine("InputJoy");
			arrowGroup.SetActive(true);
			break;
		case 3:
			PlayerPrefs.SetString("controlMode", "path");
			StopCoroutine("InputTouch");
			StopCoroutine("InputJoy");
			StopCoroutine("InputPath");
			StartCoroutine("InputPath");
			arrowGroup.SetActive(false);
			break;
		}
	}
	
	
	void ShowSetting(){
		mgr.ShowSetting(true);
	}
	
	/// <summary>
	/// Sets a fourfold zoom at a fixed offset and resets the pan counters.
	/// </summary>
	void Zoom() {
		isZoom = true;
		moveMapX = 0;
		moveMapY = 0;
		mapGroup.transform.localScale = Vector3.one * 4;
		mapGroup.transform.localPosition = new Vector3(-444, -864, 0);
	}
	
	/// <summary>
	/// Shows TimeOver_5 down to TimeOver_1, one second each, with the last-count sound.
	/// </summary>
	IEnumerator CountLastTime(){
		isLastCount = true;
		lastCountPanel.SetActive(true);
		lastCountSnd.Play();
		for(int i=5;i>0;i--){
			lastCountPanel.GetComponentInChildren<UISprite>().spriteName = "TimeOver_" + i;
			yield return new WaitForSeconds(1.0f);
		}
		lastCountPanel.SetActive(false);
	}
	
	/// <summary>
	/// Time.timeSinceLevelLoad runs on scaled time, so the clock freezes while Pause holds
	/// timeScale at 0.
	/// </summary>
	IEnumerator CountTime(){
		float prevTime = Time.timeSinceLevelLoad;
		calcTime = 0;
		while(!isEnd){
			// Subtracts real frame time: with remainTime 30 and a 0.016-second frame it becomes
			// 29.984.
			remainTime = remainTime - (Time.timeSinceLevelLoad - prevTime);
			// isLastCount keeps this from starting the countdown again on later frames.
			if(!isLastCount && remainTime <= 5){
				StartCoroutine("CountLastTime");
			}
			if(remainTime < 0){
				remainTime = 0;
			}
			// Fraction of the full limit, e.g. 22.5 of 45 fills half the bar.
			timeBar.sliderValue = remainTime / LimitTime;

			// Rounds to three decimals: 29.98432 becomes 29.984.
			calcTime = Mathf.Round(remainTime * 1000) / 1000f;
			
			timeLabel.text = calcTime.ToString(); 	

			if(remainTime <= 0){
				isEnd = true;
				break;
			}
			
			prevTime = Time.timeSinceLevelLoad;
			yield return null;
		}
		
		// Reached on timeout or when something else set isEnd. A clear sets isClear and nothing
		// happens here.
		if(!isClear){
			print("[타임아웃] " + remainTime  +" : "+ calcTime );
			
			if(mgr.gameMode.Equals(Manager.GameMode.SINGLE)){
				// calcTime is 0 only on a real timeout, and then single mode offers an ad first.
				// An earlier stop with time left goes straight to the fail screen.
				if(calcTime == 0){
					failShowAdsPanel.SetActive(true);
				}else{
					arrowGroup.SetActive(false);
					StartCoroutine(FailGameAction());
				}
				
			}else{
				arrowGroup.SetActive(false);
				StartCoroutine(FailGameAction());
			}
		}
	}
	
	/// <summary>
	/// The ad result is expected to arrive through ShowAdsFinish or ShowAdsCancel.
	/// </summary>
	public void ShowAdsOK(){
		failShowAdsPanel.SetActive(false);
		mgr.ShowUnityAds();
	}
	
	/// <summary>
	/// Declining the ad ends the round with the normal fail screen.
	/// </summary>
	public void ShowAdsCancel(){
		if(failShowAdsPanel.activeSelf){
			failShowAdsPanel.SetActive(false);
		}

		arrowGroup.SetActive(false);
		StartCoroutine(FailGameAction());
	}
	
	public void ShowAdsFinish(){
		StartCoroutine(ShowAdsCountTime());
	}
	
	
	
	/// <summary>
	/// Gives ten more seconds after an ad. It plays the restart countdown, restarts the input loop
	/// named by "controlMode", then runs the same timing loop as CountTime against
	/// showAdsRemainTime.
	/// </summary>
	IEnumerator ShowAdsCountTime(){
		calcTime = 0;
		showAdsRemainTime = 10;
		timeLabel.text = "10";
		
		yield return new WaitForSeconds(1.0f);
		restartGamePanel.SetActive(true);
		Camera.main.audio.Play();
		yield return new WaitForSeconds(0.81f);
		restartGamePanel.transform.Find("startCount").GetComponent<UISprite>().spriteName = "game_Start_Number_2";
		yield return new WaitForSeconds(0.81f);
		restartGamePanel.transform.Find("startCount").GetComponent<UISprite>().spriteName = "game_Start_Number_1";
		yield return new WaitForSeconds(0.81f);
		restartGamePanel.transform.Find("startCount").gameObject.SetActive(false);
		restartGamePanel.transform.Find("gameStart").gameObject.SetActive(true);
		Destroy(restartGamePanel, 1.0f);
		
		// The input loops exited when isEnd became true at the timeout, so they are started again
		// after it is cleared.
		yield return new WaitForSeconds(0.2f);
		
		showAdsFlag = true;
		isEnd = false;
		isLastCount = false;
		
		string controlMode = PlayerPrefs.GetString("controlMode");
		if(controlMode.Equals("touch")){
			touchMode = true;
			StopCoroutine("InputTouch");
			StopCoroutine("InputPath");
			StopCoroutine("InputJoy");
			StartCoroutine("InputTouch");
		}else if(controlMode.Equals("button")){
			touchMode = false;
			arrowGroup.SetActive(true);
			StopCoroutine("InputJoy");
			StopCoroutine("InputPath");
			StopCoroutine("InputTouch");
			StartCoroutine("InputJoy");
		}else if(controlMode.Equals("path")){
			touchMode = false;
			StopCoroutine("InputJoy");
			StopCoroutine("InputPath");
			StopCoroutine("InputTouch");
			StartCoroutine("InputPath");
		}
		
		float prevTime = Time.timeSinceLevelLoad;
		while(!isEnd){
			showAdsRemainTime = showAdsRemainTime - (Time.timeSinceLevelLoad - prevTime);
			if(!isLastCount && showAdsRemainTime <= 5){
				StartCoroutine("CountLastTime");
			}
			if(showAdsRemainTime < 0){
				showAdsRemainTime = 0;
			}
			// Divides by the original limit, so ten seconds on a 45-second map start the bar near
			// 0.22.
			timeBar.sliderValue = showAdsRemainTime / LimitTime;

			calcTime = Mathf.Round(showAdsRemainTime * 1000) / 1000f;
			
			timeLabel.text = calcTime.ToString(); 	
			
			if(showAdsRemainTime <= 0){
				isEnd = true;
				break;
			}
			
			prevTime = Time.timeSinceLevelLoad;
			yield return null;
		}
		
		// A second timeout fails at once; no further ad is offered from here.
		if(!isClear){
			print("[완전 끝] " + showAdsRemainTime  +" : "+ calcTime );
			showAdsFlag = false;
			arrowGroup.SetActive(false);
			StartCoroutine(FailGameAction());
		}
	}
	
	/// <summary>
	/// isDoubleTab is true for half a second, so one double tap cannot drop more than one bomb.
	/// </summary>
	IEnumerator DoubleTabDelay(){
		isDoubleTab = true;
		yield return new WaitForSeconds(0.5f);
		isDoubleTab = false;
	}
	
	
	/// <summary>
	/// On each press it casts a ray from the main camera; if it hits a MapTile, it asks PathFind
	/// for a route to that tile. A route shows a white marker and restarts MovePathCor; no route
	/// shows a red marker for one second and stops the player. Presses are ignored while paused or
	/// while the player is stopped.
	/// </summary>
	IEnumerator InputPath(){
		myPath = new List<Vector2>();
		while(!isEnd){
			if(!isPause){
				if(!playerScript.isStop){
					if(Input.GetMouseButtonDown(0)){
						pathRay = Camera.main.ScreenPointToRay(Input.mousePosition);//터치 지점으로 레이
						if (Physics.Raycast(pathRay,out pathHit) && pathHit.transform.CompareTag("MapTile")){
							Tile tmpTile = pathHit.transform.GetComponent<Tile>();
							// Clears the old route before replacing it, since MovePathCor may
							// still hold it.
							if(myPath != null){
								myPath.Clear();
							}
							myPath = pathFind.FindPath(tmpTile.x, tmpTile.y);
							if(myPath != null){
							
								StopCoroutine("TouchEffectOff");
								touchEffect.SetActive(true);
								touchEffect.transform.localPosition = new Vector3(tmpTile.x*32, tmpTile.y*32, -10);
								touchEffect.GetComponent<SpriteRenderer>().color = Color.white;
								StopCoroutine("MovePathCor");
								StartCoroutine("MovePathCor");
							}else{
								touchEffect.transform.localPosition = new Vector3(tmpTile.x*32, tmpTile.y*32, -10);
								touchEffect.GetComponent<SpriteRenderer>().color = Color.red;
								StopCoroutine("TouchEffectOff");
								StartCoroutine("TouchEffectOff");
								StopCoroutine("MovePathCor");
								TouchEnd();
							}
						}
					}
				}
			}
			yield return null;
		}
	}
	
	IEnumerator TouchEffectOff(){
		touchEffect.SetActive(true);
		yield return new WaitForSeconds(1);
		touchEffect.SetActive(false);
	}
	
	/// <summary>
	/// Steps along myPath one cell at a time. When there is no target yet or the player is within 5
	/// units of it, it pops the current cell and aims at the next one. It writes a ±400 delta
	/// toward that cell and calls TouchMove every frame to steer.
	/// </summary>
	IEnumerator MovePathCor(){
	
		Vector2 prevPos = Vector2.zero;
		Vector2 nextPos = Vector2.zero;
		Vector3 targetPos = Vector3.zero;
		
		while(!isEnd)
		{
			
			// A target is never Vector3.zero once set, because z is -1, so the zero test only
			// matches before the first step, even for cell (0,0).
			if(targetPos.Equals(Vector3.zero) || Vector3.Distance(player.transform.localPosition, targetPos) < 5){
				prevPos = myPath[myPath.Count-1];
				myPath.RemoveAt(myPath.Count-1);
				if(myPath.Count > 0){
					
					nextPos = myPath[myPath.Count-1];
					targetPos.x = nextPos.x*32f;
					targetPos.y = nextPos.y*32f;
					targetPos.z = -1f;
				
					// From cell (2,5) to (3,5) this gives (400, 0), which TouchMove turns into
					// "right". TouchMove keeps this value because it only reads the finger delta
					// in touch mode.
					touchDelta.x = (nextPos.x-prevPos.x)*400;
					touchDelta.y = (nextPos.y-prevPos.y)*400;
				}else{
		
					// A route holding only the current cell ends here on the first pass.
					break;
				}
			}
			TouchMove();
			
			yield return null;
		}

		touchEffect.SetActive(false);
		TouchEnd();
	}
	
	/// <summary>
	/// Moves the player with iTween to the last cell in myPath at speedAmount * 150 units per
	/// second; when the move ends, iTween calls MovePathEnd on this object.
	/// </summary>
	void MovePath(){
		pathPos.x = myPath[myPath.Count-1].x*32f;
		pathPos.y = myPath[myPath.Count-1].y*32f;
		pathPos.z = -1f;
		
		iTween.MoveTo (player,iTween.Hash("position",pathPos, "speed",playerScript.speedAmount*150f, "easetype",iTween.EaseType.linear, "oncomplete","MovePathEnd", "oncompletetarget",gameObject, "islocal", true));
	}
	
	/// <summary>
	/// Drops the reached cell and continues with MovePath until the list is empty.
	/// </summary>
	void MovePathEnd(){
		myPath.RemoveAt(myPath.Count-1);
		
		if(myPath.Count > 0){
			MovePath();
		}
	}
	
	/****************************   모바일 전용 ********************************/
	IEnumerator InputTouch(){
		// Acts on a single finger only. A double tap drops a bomb unless isTabMode is set;
		// otherwise drag steers, lifting stops, and a still finger keeps the current direction.
		while(!isEnd){
			if(!isPause){//일시정지 중에는 아무것도 못함
				touchCount = Input.touchCount;//터치한 손가락 개수
				if(touchCount == 1){//손가락 한 개로 터치하면
					touch = Input.GetTouch(0);//터치한 손가락
					if(touch.tapCount > 1){//터치 횟수가 2이상이면
						if(isTabMode){
							
						}else{
							// bombCount is checked here before Bomb runs.
							if(!isDoubleTab && bombCount > 0){
								Debug.Log("tab");
								StartCoroutine(DoubleTabDelay());
								Bomb();
							}
						}
						
						
					}else{
						if(ableControl){
							if(touch.phase.Equals(TouchPhase.Moved)){//드래그하면
								TouchMove();
							}else if(touch.phase.Equals(TouchPhase.Ended)){//손가락을 떼면
			
								TouchEnd();
								
							}else if(touch.phase.Equals(TouchPhase.Stationary)){//손가락이 멈춰 있어도 그대로 직진
								TouchMoveCont();
							}
						}
						
					}
				}
			}
			yield return null;
		}
	}
	
	
	/// <summary>
	/// Casts a ray from the UI camera at the first touch each frame; a hit on an object tagged
	/// "Joy" passes that object's name to MovePlayer as the direction. Lifting the finger stops the
	/// player and greys all four arrows.
	/// </summary>
	IEnumerator InputJoy(){
		beforeDirStr = null;
		while(!isEnd){
			if(!isPause){
				if(!playerScript.isStop){
					touchCount = Input.touchCount;
					if(touchCount > 0){
						touch = Input.GetTouch(0);
						if(ableControl){
							if(touch.phase == TouchPhase.Ended){
								TouchEnd();
								// Clearing the direction means a later stationary check cannot
								// resume the old move.
								touchMoveDir = Vector2.zero;
								beforeDirStr = null;
								arrowGroup.transform.Find("up").GetComponent<UISprite>().color = arrowBlack;
								arrowGroup.transform.Find("down").GetComponent<UISprite>().color = arrowBlack;
								arrowGroup.transform.Find("left").GetComponent<UISprite>().color = arrowBlack;
								arrowGroup.transform.Find("right").GetComponent<UISprite>().color = arrowBlack;
							}else{
								/**************** UI 버튼 레이 캐스트 ****************/
								Ray rayJoy = uiCam.ScreenPointToRay(touch.position);
								RaycastHit hitJoy;
								
								if(Physics.Raycast(rayJoy,out hitJoy, Mathf.Infinity)){
									if(hitJoy.transform.CompareTag("Joy")){
										MovePlayer(hitJoy.transform.name);
									}
								}
							}
						}
					}
				}
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Example: stopTime 1.0 and stopMinTime 0.5 give 0.87. If stopTime is already below
	/// stopMinTime, Clamp returns stopMinTime.
	/// </summary>
	void MinusStopTime(){
		if(stopReducible){
			float tmpStopTime = playerScript.stopTime - 0.13f;
			playerScript.stopTime = Mathf.Clamp(tmpStopTime, stopMinTime, playerScript.stopTime);
		}
	}
	
	/// <summary>
	/// Continues in touchMoveDir unless a MapTile collider on layer 8 lies within 0.1 world units
	/// ahead; then it sets forwardBrick and stops.
	/// </summary>
	public void TouchMoveCont(){//진행 중인 방향으로 계속 이동
		if(!touchMoveDir.Equals(Vector2.zero)){
			Ray2D ray = new Ray2D(new Vector2(player.transform.position.x, player.transform.position.y), touchMoveDir);//플레이어 쪽으로 레이
			RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 0.1f, 1<<8);
			if(hit.collider){
				if(hit.collider.CompareTag("MapTile")){//벽에 닿으면 멈춤
					forwardBrick = true;
					TouchEnd();
					return;
				}else{
					playerScript.Move(touchMoveDir, touchDirStr);	
				}
			}else{
				playerScript.Move(touchMoveDir, touchDirStr);	
			}
		}
	}
	
	/// <summary>
	/// Stops the walk animation only when there is a direction and the player is not stopped. It
	/// leaves touchMoveDir set, so a later stationary touch can resume through TouchMoveCont.
	/// </summary>
	public void TouchEnd(){
		if(touchDirStr != null && !playerScript.isStop){
			isMoveEnd = true;
			playerScript.ani.ResetTrigger("left");
			playerScript.ani.ResetTrigger("right");
			playerScript.ani.ResetTrigger("up");
			playerScript.ani.ResetTrigger("down");
			playerScript.footStepSnd.Stop();
			playerScript.ani.SetTrigger("idle_"+touchDirStr);
		}
	}
	
	/// <summary>
	/// Restarts the effect by name so a new trap hit starts the full duration again.
	/// </summary>
	public void SetReverse(float time){
		StopCoroutine("SetReverseAction");
		StartCoroutine("SetReverseAction", time);
	}
	
	/// <summary>
	/// Reverses controls for time seconds. Path mode cannot steer in reverse, so for the duration
	/// it swaps InputPath for InputJoy with the arrows shown. Afterwards arrows and InputJoy are
	/// removed unless button mode is saved, and InputPath is restarted in path mode.
	/// </summary>
	IEnumerator SetReverseAction(float time){
		isReverse = true;
		if(PlayerPrefs.GetString("controlMode").Equals("path")){
			StopCoroutine("MovePathCor");
			TouchEnd();
			StopCoroutine("InputPath");
			StartCoroutine("InputJoy");
			arrowGroup.SetActive(true);
		}
		yield return new WaitForSeconds(time);
		if(!PlayerPrefs.GetString("controlMode").Equals("button")){
			arrowGroup.SetActive(false);
			StopCoroutine("InputJoy");
		}
		if(PlayerPrefs.GetString("controlMode").Equals("path")){
			StopCoroutine("InputPath");
			StartCoroutine("InputPath");
		}
		markScript.ShowMarkTrapEnd();
		isReverse = false;
	}
	
	/// <summary>
	/// Turns the current move around; it expects touchDirStr to be one of the four names.
	/// </summary>
	public void ChangeMoveReverse(){
		touchMoveDir *= -1;
		if(touchDirStr.Equals("right")){
			touchDirStr = "left";
		}else if(touchDirStr.Equals("left")){
			touchDirStr = "right";
		}else if(touchDirStr.Equals("up")){
			touchDirStr = "down";
		}else if(touchDirStr.Equals("down")){
			touchDirStr = "up";
		}
	}
	
	/// <summary>
	/// Turns touchDelta into one of four directions and moves the player. The longer axis wins,
	/// with ties going to the y axis. A direction equal to the current one is checked for a wall
	/// within 0.08 units. A new direction needs a squared delta of at least 20 and a clear 0.12
	/// units before it replaces the old one.
	/// </summary>
	void TouchMove(){
		if(!tutoBomb){
			// Input can arrive before CreatePlayer has run at the end of StartGame.
			if(player != null){ //주인공이 없는 상태에서 터치되면 널 예외 발생
				// Only drag mode reads the finger; button and path modes arrive here with a delta
				// already written.
				if(PlayerPrefs.GetString("controlMode").Equals("touch")){
					touchDelta = touch.deltaPosition;
				}
				if(isReverse){
					touchDelta *= -1;
				}
				
				// Scales the delta to a 1080-wide screen: on a 720-wide screen (30, -5) becomes
				// (45, -7.5), which picks "right".
				touchDelta *= (1080f/Screen.width);
				//터치 방향을 현재의 상하좌우로 대체
				newMoveDir = Vector2.zero;
				if(Mathf.Abs(touchDelta.x) > Mathf.Abs(touchDelta.y)){//x축
					if(touchDelta.x >= 0){//우
						newMoveDir.x = 1;
						newMoveStr = "right";
					}else{//좌
						newMoveDir.x = -1;
						newMoveStr = "left";
					}
				}else{//x축 말고 y축
					if(touchDelta.y >= 0){//위
						newMoveDir.y = 1;
						newMoveStr = "up";
					}else{//아래
						newMoveDir.y = -1;
						newMoveStr = "down";
					}
				}
				
				//drag가 끊기더라도 한 방향으로 진행
				if(newMoveDir.Equals(touchMoveDir)){
					// Same direction: movement resumes unless a wall lies directly ahead. With no
					// collider hit, the current direction simply stays.
					isMoveEnd = false;
					Ray2D ray = new Ray2D(new Vector2(player.transform.position.x, player.transform.position.y), newMoveDir);//플레이어 쪽으로 레이
					RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 0.08f, 1<<8);
					if(hit.collider){
						if(hit.collider.CompareTag("MapTile")){//진행 방향이 벽이면 멈춤
							TouchEnd();
							return;
						}else{
							if(touchDirStr != null){
								playerScript.ani.ResetTrigger(touchDirStr);
							}
							touchMoveDir = newMoveDir;
							touchDirStr = newMoveStr;
						}
					}
				}else{
					/** 터치 중간에 다시 방향을 바꿔서 터치하면 그 방향으로 전환 **/
					if(touchDelta.sqrMagnitude >= 20){
						// Example: (45, -7.5) has a squared length of about 2081 and turns; (3, 2)
						// has 13 and is ignored, so small jitters cannot change direction.
						isMoveEnd = false;
						Ray2D ray = new Ray2D(new Vector2(player.transform.position.x, player.transform.position.y), newMoveDir);//플레이어 쪽으로 레이
						RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 0.12f, 1<<8);
						if(hit.collider){
							if(hit.collider.CompareTag("MapTile")){//새 방향이 벽이면 방향을 바꾸지 않음
							}else{
								if(touchDirStr != null){
									playerScript.ani.ResetTrigger(touchDirStr);
								}
								touchMoveDir = newMoveDir;
								touchDirStr = newMoveStr;
							}
						}else{
							if(touchDirStr != null){
								playerScript.ani.ResetTrigger(touchDirStr);
							}
							touchMoveDir = newMoveDir;
							touchDirStr = newMoveStr;
						}
					}
				}
				
				// Only left and right change the sprite's facing; up and down keep whichever way
				// it last faced.
				if(touchDirStr != null){
					if(touchDirStr.Equals("right")){
						player.transform.Find("image").localEulerAngles = rightDir;
					}else if(touchDirStr.Equals("left")){
						player.transform.Find("image").localEulerAngles = Vector3.zero;
					}
				}
				// A blocked turn still moves the player along the old direction.
				if(!isMoveEnd && !touchMoveDir.Equals(Vector2.zero) && playerScript != null){
					playerScript.Move(touchMoveDir, touchDirStr);
				}
			}
		}
	}
	
	/// <summary>
	/// Sums, over every trap, the nearby traps found to its right and above; looking only right and
	/// up keeps each pair from being counted twice.
	/// </summary>
	int CalcComboCount(){
		int tmpInt = 0;
		for(int i = 0; i < mapWidth; i++){
			for(int j = 0; j < mapHeight; j++){
				if(trapObjs[i,j] != null){
					tmpInt = tmpInt+CalcComboCountAtPos(i,j);
				}
			}
		}
		return tmpInt;
	}
	
	/// <summary>
	/// Same bounds test as CheckValidTilePos.
	/// </summary>
	bool isValidPos(int x, int y){
		if(x < 0 || x >= mapWidth || y < 0 || y >= mapHeight){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Looks up to two cells right and up to two cells up. Each direction adds at most one: it
	/// stops at the first trap or at a wall ('a' or above) and skips cells off the grid. Example:
	/// traps at (3,3) and (5,3) with road at (4,3) give 1; a wall at (4,3) gives 0.
	/// </summary>
	int CalcComboCountAtPos(int x, int y){
		int combo = 0;
		
		/* 오른쪽 검사 */ 
		for (int i = 1; i < 3 ;  i++) {
			
			int tmpX = x + i;
			int tmpY = y;
			if (isValidPos(tmpX, tmpY)){ //유효한 좌표
				if (mapInfo[tmpX, tmpY] >= 'a') { //타일
					break;
				} else {
					if (trapObjs[tmpX, tmpY] != null) { 
						combo++; //트랩 카운트 1증가
						break;
					}
				}
			}			
		}
		
		/* 위쪽 검사 */ 
		for (int i = 1; i < 3 ;  i++) {
			
			int tmpX = x;
			int tmpY = y + i;
			if (isValidPos(tmpX, tmpY)){ //유효한 좌표
				if (mapInfo[tmpX, tmpY] >= 'a') { //타일
					break;
				} else {
					if (trapObjs[tmpX, tmpY] != null) { 
						combo++; //트랩 카운트 1증가
						break;
					}
				}
			}					
		}		
		
		return combo;
	}
	
	

	/// <summary>
	/// Sizes the grids, then walks mapStr one character at a time. Each non-trap character fills
	/// the next cell in column order, so with mapHeight 19 index 20 is cell (1,1). An uppercase
	/// trap letter goes on the cell of the character before it and does not advance the index: "0D"
	/// puts a fish on cell (0,0).
	/// </summary>
	private void LoadMap()
	{
		UISprite tmpSprite = null;
		Vector3 tmpPos = Vector3.zero;
		
		string mapStr = string.Empty;
		mapWidth = mgr.mapWidth;
		mapHeight = mgr.mapHeight;
		
		napalmCount = 0;
		marshCount = 0;
		fishCount = 0;
		pepperCount = 0;
		cobwebCount = 0;
		comboCount = 0;

		// Single and tutorial maps take their size from mapSizeLevel and get the stage name; user
		// maps do the same but keep the current label.
		if(mgr.gameMode.Equals(Manager.GameMode.SINGLE) || mgr.gameMode.Equals(Manager.GameMode.TUTORIAL)){
			switch(mgr.mapSizeLevel){
			case 1:
				mapWidth = 19;
				mapHeight = 19;
				break;
			case 2:
				mapWidth = 25;
				mapHeight = 25;
				break;
			case 3:
				mapWidth = 31;
				mapHeight = 31;
				break;
			case 4:
				mapWidth = 39;
				mapHeight = 39;
				break;
			}
			
			// Scales the grid to fill 1024 units: width 19 gives a scale of 1024 / 608 ≈ 1.684 and
			// an x offset of -512 + 16 * (32 / 19) ≈ -485.
			mapGroup.transform.localPosition = new Vector3(-512+16*(32f/mapWidth), -512+16*(32f/mapWidth),0);
			mapGroup.transform.localScale = new Vector3(1024f/(32.0f*mapWidth), 1024f/(32.0f*mapHeight), 1);
			
			
			mapStr = mgr.mapStr;
			stageNameLabel.text = mgr.mapName;
		}else if(mgr.gameMode.Equals(Manager.GameMode.USERMAP)){
		
			switch(mgr.mapSizeLevel){
			case 1:
				mapWidth = 19;
				mapHeight = 19;
				break;
			case 2:
				mapWidth = 25;
				mapHeight = 25;
				break;
			case 3:
				mapWidth = 31;
				mapHeight = 31;
				break;
			case 4:
				mapWidth = 39;
				mapHeight = 39;
				break;
			}
			
			mapGroup.transform.localPosition = new Vector3(-512+16*(32f/mapWidth), -512+16*(32f/mapWidth),0);
			mapGroup.transform.localScale = new Vector3(1024f/(32.0f*mapWidth), 1024f/(32.0f*mapHeight), 1);
			
			mapStr = mgr.mapStr;
		}else if(mgr.gameMode.Equals(Manager.GameMode.MAKE)){
			// Make mode keeps the manager's own dimensions and a fixed offset.
			mapGroup.transform.localPosition = new Vector3(-494, -494 ,0);
			mapGroup.transform.localScale = new Vector3(1024f/(32.0f*mapWidth), 1024f/(32.0f*mapHeight), 1);//타일 크기 변경
			stageNameLabel.text = mgr.mapName;
			mapStr = mgr.mapStr;
		}

		
		// MazeUtil gets the width as its tile count.
		MazeUtil.tileCount = mapWidth;
		mapInfo = new char[mapWidth, mapHeight]; //맵 문자 배열 동적 생성
		tileObjs = new GameObject[mapWidth, mapHeight];
		trapObjs = new GameObject[mapWidth, mapHeight];
		
		GameObject tmpTrap;
		
		
		// The string is not length-checked; its characters decide how many cells get filled.
		char[] ar = mapStr.ToCharArray();
		int x = 0;
		int y = 0;
		
		char inputChar;
		
		
		int index = 0;
		
		for (int i = 0 ; i < ar.Length; i ++) {
			
			inputChar = ar[i];
			
			// D loads the fish prefab, C marsh, E black, B cobweb and A napalm; other uppercase
			// letters create nothing but are still consumed.
			if (inputChar >= 'A' && inputChar <= 'Z') { //트랩 문자
				
				// index - 1 points back at the tile just placed, because tiles advance index and
				// traps do not.
				x = (index-1)/mapHeight;
				y = (index-1)%mapHeight;
				tmpPos.x = x*width;
				tmpPos.y = y*width;

				tmpTrap = null;

				if (inputChar.Equals('D')) { //생선
					tmpTrap = Instantiate (Resources.Load ("Prefabs/fish")) as GameObject;
					tmpTrap.transform.parent = mapGroup.transform;
					tmpTrap.transform.localScale = tileScale;
					tmpTrap.transform.localPosition = tmpPos;
					fishCount++;
				} else if (inputChar.Equals('C')) { //진흙
					tmpTrap = Instantiate (Resources.Load ("Prefabs/marsh")) as GameObject;
					tmpTrap.transform.parent = mapGroup.transform;
					tmpTrap.transform.localScale = tileScale;
					tmpTrap.transform.localPosition = tmpPos;
					marshCount++;
				} else if (inputChar.Equals('E')) { //후추
					tmpTrap = Instantiate (Resources.Load ("Prefabs/black")) as GameObject;
					tmpTrap.transform.parent = mapGroup.transform;
					tmpTrap.transform.localScale = tileScale;
					tmpTrap.transform.localPosition = tmpPos;
					pepperCount++;
				} else if (inputChar.Equals('B')) { //거미줄
					tmpTrap = Instantiate (Resources.Load ("Prefabs/cobweb")) as GameObject;
					tmpTrap.transform.parent = mapGroup.transform;
					tmpTrap.transform.localScale = tileScale;
					tmpTrap.transform.localPosition = tmpPos;
					cobwebCount++;
				} else if (inputChar.Equals('A')) { //네이팜
					tmpTrap = Instantiate (Resources.Load ("Prefabs/napalm")) as GameObject;
					tmpTrap.transform.parent = mapGroup.transform;
					tmpTrap.transform.localScale = tileScale;
					tmpTrap.transform.localPosition = tmpPos;
					napalmCount++;
				}
				
				// Each trap learns its cell and this manager and is recorded in both trapList and
				// trapObjs.
				if(tmpTrap != null){
					tmpTrap.GetComponent<Trap>().x = x;
					tmpTrap.GetComponent<Trap>().y = y;
					tmpTrap.GetComponent<Trap>().gameMgr = this;
					trapList.Add(tmpTrap.GetComponent<Trap>());
					trapObjs[x,y] = tmpTrap;
				}
			} else{ //일반 문자
				// Column-major: x is index / mapHeight and y is index % mapHeight.
				x = index/mapHeight;
				y = index%mapHeight;
				
				// An invisible touch box with its own Tile coordinates is placed on every cell.
				GameObject touchBox = Instantiate (Resources.Load("Prefabs/touchBox")) as GameObject;
				touchBox.transform.parent = mapGroup.transform;
				touchBox.transform.localScale = Vector3.one;
				
				tileObjs[x, y] = Instantiate (tile) as GameObject;
				tileObjs[x,y].transform.parent = mapGroup.transform;
				tileObjs[x, y].transform.localScale = tileScale;
				mapInfo[x, y] = inputChar;
				Tile tmpTile = tileObjs[x, y].GetComponent<Tile>();
				tmpTile.x = x;
				tmpTile.y = y;
				tmpPos.x = x*width;
				tmpPos.y = y*width;

				touchBox.GetComponent<Tile>().x = x;
				touchBox.GetComponent<Tile>().y = y;
				
				// Walls get an active CircleCollider2D.
				if(inputChar >= 'a'){
					tileObjs[x,y].GetComponent<CircleCollider2D>().enabled = true;
					
				}else if(inputChar < '0'){//outline
					
					// Characters below '0' also get an endPoint marker on their cell.
					tmpTrap = Instantiate (Resources.Load("Prefabs/endPoint")) as GameObject;
					tmpTrap.transform.parent = mapGroup.transform;
					tmpTrap.transform.localScale = tileScale;
					tmpTrap.transform.localPosition = tmpPos;
				}
				
				// Ice goes to layer 2, which Unity names Ignore Raycast, so the layer-8 ray checks
				// in TouchMove do not see it. Its trigger collider has radius 0.3.
				if(inputChar.Equals('1')){
					tileObjs[x, y].tag = "IceTile";
					tileObjs[x, y].layer = 2;
					tileObjs[x,y].AddComponent<IceRoad>();
					tileObjs[x,y].GetComponent<CircleCollider2D>().enabled = true;
					tileObjs[x,y].GetComponent<CircleCollider2D>().isTrigger = true;
					tileObjs[x,y].GetComponent<CircleCollider2D>().radius = 0.3f;
				}
				
				// The start marker sits on cell (0,0), where CreatePlayer places the player.
				if(x == 0 && y == 0){
					startPoint =  Instantiate (Resources.Load ("Prefabs/startPoint")) as GameObject;
					startPoint.transform.parent = mapGroup.transform;
					startPoint.transform.localScale = tileScale;
					startPoint.transform.localPosition = tmpPos;
				}
				
				tileObjs[x, y].transform.localPosition = tmpPos;
				touchBox.transform.localPosition = tmpPos;
				tmpSprite = tileObjs[x, y].GetComponentInChildren<UISprite>();
				// The sprite set here is only a first pick; SetTileAll replaces it for walls and
				// for characters below 'A'.
				if (inputChar > '9' && inputChar < 'a') {
					tmpSprite.spriteName = "road";
				}else if (inputChar < '0') {
										
					// The shifted character is also what mapInfo keeps.
					tmpSprite.spriteName = TypeToName((char)(inputChar+15));
					mapInfo[x, y] = (char)(inputChar+15);
					
				}else{
					tmpSprite.spriteName = TypeToName(inputChar);
				}	
				// Only tile characters advance index.
				index++;
			}
		}
		// Each border is two cells thick and stands one and a half cells outside the grid; on a 19
		// by 19 map the left one is centred at (-48, 288) and is 608 units long.
		leftWall.transform.localPosition = new Vector3(-48, mapHeight*16-16, 0);
		leftWall.transform.localScale = new Vector3(32*2, 32*mapWidth, 1);
		rightWall.transform.localPosition = new Vector3(mapWidth*32+16, mapHeight*16-16, 0);
		rightWall.transform.localScale = new Vector3(32*2, 32*mapWidth, 1);
		topWall.transform.localPosition = new Vector3(mapWidth*16-16, mapHeight*32+16, 0);
		topWall.transform.localScale = new Vector3(32*mapHeight, 32*2, 1);
		bottomWall.transform.localPosition = new Vector3(mapHeight*16-16, -48, 0);
		bottomWall.transform.localScale = new Vector3(32*mapHeight, 32*2, 1);
		
		// Trap counts come from this load, and the combo count needs trapObjs complete, so these
		// labels come last.
		bottomBack.transform.Find("CobwebCount").GetComponent<UILabel>().text = "X "+cobwebCount.ToString();
		bottomBack.transform.Find("MarshCount").GetComponent<UILabel>().text = "X "+marshCount.ToString();
		bottomBack.transform.Find("PepperCount").GetComponent<UILabel>().text = "X "+pepperCount.ToString();
		bottomBack.transform.Find("FishCount").GetComponent<UILabel>().text = "X "+fishCount.ToString();
		bottomBack.transform.Find("NapalmCount").GetComponent<UILabel>().text = "X "+napalmCount.ToString();
		bottomBack.transform.Find("ComboCount").GetComponent<UILabel>().text = "X "+CalcComboCount().ToString();
	}

	/// <summary>
	/// Runs after LoadMap, once every cell of mapInfo is filled, because each tile reads its four
	/// neighbours.
	/// </summary>
	void SetTileAll () { //맵 첫 구성 시 모두 셋팅하기
		for (int i = 0 ; i < mapWidth ; i ++) {
			for (int j = 0 ; j < mapHeight ; j ++) {
				SetTile (i, j);		
			}
		}
	}

	/// <summary>
	/// Builds a sprite name and rotation from the four neighbours that share this tile's character.
	/// For walls, cells off the grid count as matching; for roads they do not. The name is a prefix
	/// ("brick", "metalWall", "iceRoad", or empty), the neighbour count, and "_1" for corners or
	/// "_2" for straights.
	/// </summary>
	void SetTile (int x, int y) {

		setTileTmpSprite = tileObjs [x, y].GetComponentInChildren<UISprite> ();
		char tileType = mapInfo[x,y];
		string str = string.Empty;
		bool isLeft = false;
		bool isRight = false;
		bool isDown = false;
		bool isUp = false;
		int count = 0;
		float rot = 0;

		//형태별로 나누기 = 사방길, I, L, U, 십(x)
		if (tileType >= 'a') { //벽
			// Other wall characters keep an empty prefix.
			if (tileType.Equals('a')) { //벽돌
				str = "brick";
			} else if (tileType.Equals('b')) { //철벽
				str = "metalWall";
			}
			
			// Off-grid counts as a match, so edge walls join up with the border.
			if(CheckValidTilePos(x-1, y)){
				if(mapInfo[x-1, y].Equals(tileType)){
					isLeft = true;//왼쪽 타일 확인
					count++;
				}
			}else{
				isLeft = true;
				count++;
			}
			if(CheckValidTilePos(x+1, y)){
				if(mapInfo[x+1, y].Equals(tileType)){
					isRight = true;//오른쪽 타일 확인
					count++;
				}
			}else{
				isRight = true;
				count++;
			}
			if(CheckValidTilePos(x, y-1)){
				if(mapInfo[x, y-1].Equals(tileType)){
					isDown = true;//아래쪽 타일 확인
					count++;
				}
			}else{
				isDown = true;
				count++;
			}
			if(CheckValidTilePos(x, y+1)){
				if(mapInfo[x, y+1].Equals(tileType)){
					isUp = true;//위쪽 타일 확인
					count++;
				}
			}else{
				isUp = true;
				count++;
			}
			
			// Example: brick at (0,0) with brick at (1,0) and road at (0,1) has left, down and
			// right matching, giving "brick3" with the missing top turned to -90 degrees.
			str += count;
						
			// A dead end points away from its one neighbour: left -90, right 90, up 180, down 0.
			switch(count){ //주변 타일 갯수
			case 1: //막힌던길
				if(isLeft){ //직선으로 막힘
					rot = -90;
				}else if(isRight){ //직선으로 막힘 
					rot = 90;
				}else if(isUp){ //직선으로 막힘
					rot = 180;
				}
				break;
			
			// Left and right give a straight rotated 90 and up and down a straight at 0. Corners
			// are left-up 180, left-down -90, right-up 90 and right-down 0.
			case 2: //ㄱ,ㄴ,ㅡ,l
				if(isLeft){
						if(isRight)
						{ // - 
							str += "_2";
							rot = 90;
						}
						else
						{ //ㄴ,ㄱ
							str += "_1";
							if(isUp){ 
								rot = 180;
							}else if(isDown){
								rot = -90;
							}
						}
					}else if(isRight)
						{
							str += "_1";
							if(isUp){ 
								rot = 90;
							}else if(isDown){
								rot = 0;
							}
					}else if(isUp)
						{
							str += "_2";
					}else if(isDown)
						{
							str += "_2";
					}
				break;
			
			// Three neighbours rotate by the missing side: down 90, right 180, up -90, left 0.
			// Zero or four neighbours use rotation 0 and no suffix.
			case 3: //F
				if(!isDown){
					rot = 90;
				}else if(!isRight){
					rot = 180;
				}else if(!isUp){
					rot = -90;
				}
				break;
			}
			setTileTmpSprite.spriteName = str;
			setTileTmpSprite.transform.localEulerAngles = new Vector3(0, 0, rot);
			
		} else if (tileType < 'A') { //길
			// Characters other than '1' have an empty prefix, so the name is just the count and
			// suffix.
			if (tileType.Equals('1')) { //빙판
				str = "iceRoad";
			} 
			
			// Off-grid does not count as a match for roads.
			if(CheckValidTilePos(x-1, y)){
				if(mapInfo[x-1, y].Equals(tileType)){
					isLeft = true;//왼쪽 타일 확인
					count++;
				}
			}
			
			if(CheckValidTilePos(x+1, y)){
				if(mapInfo[x+1, y].Equals(tileType)){
					isRight = true;//오른쪽 타일 확인
					count++;
				}
			}
						
			if(CheckValidTilePos(x, y-1)){
				if(mapInfo[x, y-1].Equals(tileType)){
					isDown = true;//아래쪽 타일 확인
					count++;
				}
			}
			
			if(CheckValidTilePos(x, y+1)){
				if(mapInfo[x, y+1].Equals(tileType)){
					isUp = true;//위쪽 타일 확인
					count++;
				}
			}
			// Same count, suffix and rotation rules as the wall branch.
			str += count;
			
			switch(count){ //주변 타일 갯수
			case 1: //막힌던길
				if(isLeft){ //직선으로 막힘
					rot = -90;
				}else if(isRight){ //직선으로 막힘 
					rot = 90;
				}else if(isUp){ //직선으로 막힘
					rot = 180;
				}
				break;
			
			case 2: //ㄱ,ㄴ,ㅡ,l
				if(isLeft){
						if(isRight)
						{ // - 
							str += "_2";
							rot = 90;
						}
						else
						{ //ㄴ,ㄱ
							str += "_1";
							if(isUp){ 
								rot = 180;
							}else if(isDown){
								rot = -90;
							}
						}
					}else if(isRight)
						{
							str += "_1";
							if(isUp){ 
								rot = 90;
							}else if(isDown){
								rot = 0;
							}	
					}else if(isUp)
						{
							str += "_2";
					}else if(isDown)
						{
							str += "_2";
					}
				break;
			
			case 3: //F
				if(!isDown){
					rot = 90;
				}else if(!isRight){
					rot = 180;
				}else if(!isUp){
					rot = -90;
				}
				break;
			}
			setTileTmpSprite.spriteName = str;
			setTileTmpSprite.transform.localEulerAngles = new Vector3(0, 0, rot);
		}
	}
	
	/// <summary>
	/// Sets a given sprite for type 'a' only, counting in-grid matching neighbours. Here a lone
	/// left neighbour gives 90 and a lone right neighbour -90, and the right-up corner gives -90.
	/// Any other type gets an empty name and rotation 0.
	/// </summary>
	void SetTile (UISprite tileSprite, int x, int y, char type)
	{
		
		string str = string.Empty;
		bool isLeft = false;
		bool isRight = false;
		bool isDown = false;
		bool isUp = false;
		int count = 0;
		float rot = 0;

		if (type.Equals('a')) {

			if(CheckValidTilePos(x-1,y) && mapInfo [x - 1, y].Equals (type)){
				isLeft = true; //왼쪽 타일 확인
				count++;
			}
			if(CheckValidTilePos(x+1,y) && mapInfo [x + 1 , y].Equals (type)){
				isRight = true; //오른쪽 타일 확인
				count++;
			}
			if(CheckValidTilePos(x,y-1) && mapInfo [x, y - 1].Equals (type)){
				isDown = true; //아래쪽 타일 확인
				count++;
			}
			if(CheckValidTilePos(x,y+1) && mapInfo [x, y + 1].Equals (type)){
				isUp = true; //위쪽 타일 확인
				count++;
			}
			str = "brick" + count;
			switch(count){ //주변 타일 갯수
			case 1: //막힌던길
				if(isLeft){ //직선으로 막힘
					rot = 90;
				}else if(isRight){ //직선으로 막힘 
					rot = -90;
				}else if(isUp){ //직선으로 막힘
					rot = 180;
				}
				break;
			
			case 2: //ㄱ,ㄴ,ㅡ,l
				if(isLeft){
						if(isRight){ // -
							str += "_2";
							rot = 90;
						}else{ //ㄴ,ㄱ
							str += "_1";
							if(isUp){ 
								rot = 180;
							}else if(isDown){
								rot = -90;
							}
						}
					}else if(isRight){
						str += "_1";
						if(isUp){ 
							rot = -90;
						}else if(isDown){
							rot = 0;
						}
					}else if(isUp){
						str += "_2";
					}else if(isDown){
						str += "_2";
					}
				break;
			
			case 3: //F
				if(!isDown){
					rot = 90;
				}else if(!isRight){
					rot = 180;
				}else if(!isUp){
					rot = -90;
				}
				break;
			}
			
		}
		tileSprite.spriteName = str;
		tileSprite.transform.localEulerAngles = new Vector3(0, 0, rot);
	}
	
	/// <summary>
	/// First sprite for a tile or trap character; characters without a case return null.
	/// </summary>
	string TypeToName(char tileType)
	{
		
		if (tileType.Equals ('a')) {
			return "brick2_2";
		} else if (tileType.Equals ('0')) {
			return "road";
		} else if (tileType.Equals ('A')) {
			return "bomb";
		} else if (tileType.Equals ('B')) {
			return "spider";
		} else if (tileType.Equals ('C')) {
			return "cloud";
		} else if (tileType.Equals ('D')) {
			return "fish";
		} else if (tileType.Equals ('E')) {
			return "pepper";
		}

		return null;	
	}
	
	
	/***** 가상 조이스틱 버튼 눌림 처리 *****/
	public void MovePlayer(string paramName){
		// Arrow-button input: tints the pressed arrow green, writes a delta of 400 along its axis
		// (e.g. "left" gives (-400, 0)) and lets TouchMove do the turning and wall checks.
		if (!isEnd) {
			if(!touchMode){//버튼으로 조작하는 조건 체크 
				if(ableControl){
					arrowGroup.transform.Find("up").GetComponent<UISprite>().color = arrowBlack;
					arrowGroup.transform.Find("down").GetComponent<UISprite>().color = arrowBlack;
					arrowGroup.transform.Find("left").GetComponent<UISprite>().color = arrowBlack;
					arrowGroup.transform.Find("right").GetComponent<UISprite>().color = arrowBlack;
					arrowGroup.transform.Find(paramName).GetComponent<UISprite>().color = arrowGreen;
					
					beforeDirStr = paramName;
					switch(paramName){
					case "up" :
						touchDelta.x = 0f;
						touchDelta.y = 400f;
						break;
					case "down" :
						touchDelta.x = 0f;
						touchDelta.y = -400f;
						break;
					case "left" :
						touchDelta.x = -400f;
						touchDelta.y = 0f;
						break;
					case "right":
						touchDelta.x = 400f;
						touchDelta.y = 0f;
						break;
					}
					TouchMove();
				}
			}
		}
	}
	
	/// <summary>
	/// Like TouchEnd but also clears touchMoveDir, so movement will not resume; the button name is
	/// not used.
	/// </summary>
	public void MoveEndPlayer(string paramName){
		if(touchDirStr != null && !playerScript.isStop){
			touchMoveDir = Vector2.zero;
			playerScript.ani.ResetTrigger("left");
			playerScript.ani.ResetTrigger("right");
			playerScript.ani.ResetTrigger("up");
			playerScript.ani.ResetTrigger("down");
			playerScript.footStepSnd.Stop();
			playerScript.ani.SetTrigger("idle_"+touchDirStr);
		}
	}               
	
	/// <summary>
	/// Drops the single bomb on the cell nearest the player. Example: position (100, 70) divides to
	/// (3.125, 2.1875), rounds to (3, 2) and sets the bomb at (96, 64). The button is hidden after
	/// use, and the bomb tutorial step ends so TouchMove works again.
	/// </summary>
	void Bomb(){
		
		if(!tutoMove){
			if(player != null){
				// Bomb itself does not check bombCount; the double-tap path checks before calling.
				bombCount--;
				Vector3 tmpPos = player.transform.localPosition / 32;
				Vector3 bombPos = Vector3.zero;
				bombPos.x = (Mathf.RoundToInt(tmpPos.x)) * 32;
				bombPos.y = (Mathf.RoundToInt(tmpPos.y)) * 32;
				
				bomb.transform.parent = mapGroup.transform;
				bomb.transform.localPosition = bombPos;
				bomb.transform.localScale = tileScale;
				StartCoroutine(BreakWall(Mathf.RoundToInt(tmpPos.x), Mathf.RoundToInt(tmpPos.y)));
				
				// GameObject.Find only finds the button while it is active.
				GameObject.Find("BombBtn").SetActive(false);
				
				if(tutoBomb){
					tutoBomb = false;
				}
			}
		}
		
	}
	
	/// <summary>
	/// After 0.05 seconds it breaks the four orthogonal neighbours of the bomb cell, each one after
	/// a bounds check. It then gives control back, and if the bomb cell itself is ice it breaks
	/// that too.
	/// </summary>
	IEnumerator BreakWall(int bombX, int bombY){
		playerScript.BombSound();
		yield return new WaitForSeconds(0.05f);
		bomb.SetActive(true);
		int[] dirValue = new int[]{-1,1};
		
		for(int i = 0; i < 2; i++){
			int tmpX = bombX + dirValue[i];
			int tmpY = bombY;
			
			if(CheckValidTilePos(tmpX, tmpY)){
				BreakWallAction(tmpX, tmpY);
			}
			
			tmpX = bombX;
			tmpY = bombY + dirValue[i];
			
			if(CheckValidTilePos(tmpX, tmpY)){
				BreakWallAction(tmpX, tmpY);
			}
		}
		
		// Restores control, stopping the walk animation first, when input had been disabled.
		if(!ableControl){
			TouchEnd();
			ableControl = true;
		}
		
		if (mapInfo[bombX, bombY] == '1') {
			BreakWallAction(bombX, bombY);
		}
		bomb.SetActive(false);
	}
	
	/// <summary>
	/// Brick ('a') and ice ('1') become road '0' with a 0.3-second effect, a disabled collider and
	/// the road sprite; metal walls stay. A cobweb on the cell is destroyed whatever the tile;
	/// other traps stay.
	/// </summary>
	void BreakWallAction(int tmpX, int tmpY){
		if(mapInfo[tmpX, tmpY] == 'a'){
			mapInfo[tmpX, tmpY] = '0';
			GameObject bombEffectObj = Instantiate(bombEffect) as GameObject;
			bombEffectObj.transform.parent = mapGroup.transform;
			bombEffectObj.transform.localScale = new Vector3(20, 20, 1);
			bombEffectObj.transform.localPosition = new Vector3(tmpX*32, tmpY*32, -1);
			Destroy(bombEffectObj, 0.3f);
			
			tileObjs[tmpX,tmpY].GetComponent<CircleCollider2D>().enabled = false;
			tileObjs[tmpX, tmpY].GetComponentInChildren<UISprite>().spriteName = "road";
		}else if (mapInfo[tmpX, tmpY] == '1') { //빙판
			mapInfo[tmpX, tmpY] = '0';
			GameObject bombEffectObj = Instantiate(bombEffect) as GameObject;
			bombEffectObj.transform.parent = mapGroup.transform;
			bombEffectObj.transform.localScale = new Vector3(20, 20, 1);
			bombEffectObj.transform.localPosition = new Vector3(tmpX*32, tmpY*32, -1);
			Destroy(bombEffectObj, 0.3f);
			
			tileObjs[tmpX,tmpY].GetComponent<CircleCollider2D>().enabled = false;
			tileObjs[tmpX, tmpY].GetComponentInChildren<UISprite>().spriteName = "road";
		}
		
		if(trapObjs[tmpX, tmpY] != null){ //거미줄 부순 경우에만 트랩 삭제
			Trap trapScript = trapObjs[tmpX, tmpY].GetComponent<Trap>();
			if(trapScript.trapType.Equals(Trap.TrapType.COBWEB)){
				Destroy(trapScript.gameObject);
			}
		}
	}
	
	/// <summary>
	/// True for 0 ≤ x ≤ mapWidth - 1 and 0 ≤ y ≤ mapHeight - 1.
	/// </summary>
	bool CheckValidTilePos(int x, int y){ //x범위는 0 ~ mapWidth-1 
		
		if(x < 0 || x > mapWidth-1 || y < 0 || y > mapHeight-1){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Public entry point for ending the round as a loss.
	/// </summary>
	public void FailGame(){
		StartCoroutine(FailGameAction());
	}	
	
	/// <summary>
	/// Fail screen. In a user map it reports the elapsed time to the server with "N" and plays no
	/// fail sound here. It shows replay buttons for the mode. It runs once: a fail that has ended
	/// the game also ends the clock loop, whose not-cleared check then finds it done.
	/// </summary>
	IEnumerator FailGameAction() {
		// Returns before anything else if the fail screen has already run this round.
		if(isFail){
			yield break;
		}
		isFail = true;
		
		arrowGroup.SetActive(false);
		pauseBtn.SetActive(false);
			
		// Stops the countdown sound and panel, then stops the walk animation.
		StopCountLastTime();
		TouchEnd();
		// The camera audio is turned down rather than stopped.
		Camera.main.audio.volume = 0.2f;
		
		if(mgr.gameMode.Equals(Manager.GameMode.USERMAP)){
			// Example: LimitTime 45 with calcTime 12.5 reports 32.5.
			mgr.UserMapRecord(mgr.mapSeq.ToString(), LimitTime - calcTime, "N");
		}else{
			failSnd.Play();
		}
		
		// Setting isEnd stops the input and timer loops at their next frame.
		isEnd = true;
		isClear = false;
		GameObject obj = GameObject.Find("EndGame").transform.Find("Fail").gameObject;
		obj.SetActive(true);
		
		// User maps get the multi replay button and every other mode the single one.
		if(mgr.gameMode.Equals(Manager.GameMode.USERMAP)){		
			obj.transform.Find("Buttons").Find("SingleReplayButton").gameObject.SetActive(false);
			obj.transform.Find("Buttons").Find("MultiReplayButton").gameObject.SetActive(true);
		}else{
			obj.transform.Find("Buttons").Find("SingleReplayButton").gameObject.SetActive(true);
			obj.transform.Find("Buttons").Find("MultiReplayButton").gameObject.SetActive(false);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Resets timeScale because it can be called from the paused menu, then calls the manager's
	/// TokenTime with 0 and, in tutorial mode, marks the tutorial cleared before loading Main.
	/// </summary>
	void GoMain() {
		Time.timeScale = 1;
		
		StartCoroutine(mgr.TokenTime(0));
		
		if(mgr.gameMode.Equals(Manager.GameMode.TUTORIAL)){
			mgr.TutorialClear("single");
		}
		
		Application.LoadLevel("Main");
	}

	/// <summary>
	/// Freezes play: it may show a full-screen ad, pauses every other playing AudioSource and
	/// remembers it for Resume, opens the menu for the mode and sets timeScale to 0. Zero timeScale
	/// stops CountTime and every WaitForSeconds.
	/// </summary>
	public void Pause() {
		if(!GameData.purchaseFlag){
			mgr.FullAdShow();
		}
		
		// The camera audio is paused only when it is not playing the in-game clip.
		if(!Camera.main.audio.clip.Equals(aClip)){
			Camera.main.audio.Pause();
		}
		
		AudioSource [] audioSrc = FindObjectsOfType<AudioSource>();
		
		// The list is rebuilt on every pause, so Resume restarts only sources playing at this
		// pause.
		pauseAudioList.Clear();
		
		for(int i = 0; i < audioSrc.Length; i++){
			if(audioSrc[i].isPlaying){
				// Sources tagged MainCamera are left to the check above.
				if(!audioSrc[i].CompareTag("MainCamera")){
					audioSrc[i].Pause();
					pauseAudioList.Add(audioSrc[i]);
				}
			}
		}
		// Make mode has its own menu; for other modes the replay buttons are set by mode, and
		// tutorial mode changes neither.
		if(mgr.gameMode.Equals(Manager.GameMode.MAKE)){
			pauseMenuMake.SetActive(true);
		}else{
			pauseMenu.SetActive(true);
			
			if(mgr.gameMode.Equals(Manager.GameMode.USERMAP)){
				pauseMenu.transform.Find("SingleReplayButton").gameObject.SetActive(false);
				pauseMenu.transform.Find("MultiReplayButton").gameObject.SetActive(true);
			}else if(mgr.gameMode.Equals(Manager.GameMode.SINGLE)){
				pauseMenu.transform.Find("SingleReplayButton").gameObject.SetActive(true);
				pauseMenu.transform.Find("MultiReplayButton").gameObject.SetActive(false);
			}
		}
		isPause = true;
		Time.timeScale = 0;
	}
	
	/// <summary>
	/// Undoes Pause in the same order: music, remembered sources, menus, then timeScale.
	/// </summary>
	void Resume() {
		if(!Camera.main.audio.clip.Equals(aClip)){
			Camera.main.audio.Play();
		}
		for(int i = 0; i < pauseAudioList.Count; i++){
			pauseAudioList[i].Play();
		}
		pauseMenuMake.SetActive(false);
		pauseMenu.SetActive(false);
		isPause = false;
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// Reloads the play scene with the manager's current map; Awake restores timeScale.
	/// </summary>
	void Replay() {
		Application.LoadLevel("Play");
	}

	/// <summary>
	/// Shows a localized alert for one second of scaled time.
	/// </summary>
	IEnumerator PathFail(){
		if(mgr.langCode.Equals("Korean")){
			message = "이동 불가";
		}else{
			message = "Can't move";
		}		
		mgr.alertPanel.SetActive(true);
		mgr.alertPanel.transform.Find("Label").localScale= new Vector3(90, 90, 1);
		mgr.alertPanel.transform.Find("Label").GetComponent<UILabel>().text = message;
		yield return new WaitForSeconds(1f);
		mgr.alertPanel.SetActive(false);
	}
	

	/// <summary>
	/// Needs at least one token; otherwise it only shows the shortage alert.
	/// </summary>
	void MultiReplay() {
		
		if(GameData.tokenCnt > 0){
			mgr.gameMode = Manager.GameMode.USERMAP;
			mgr.CustomPlay(mgr.mapSeq.ToString(), "y", "userMapReplay");
		}else{
			if(mgr.langCode.Equals("Korean")){
				message = "토큰이 부족합니다.";
			}else{
				message = "Token Shortage.";
			}		
			mgr.alertPanel.SetActive(true);
			mgr.alertPanel.transform.Find("Label").localScale= new Vector3(90, 90, 1);
			mgr.alertPanel.transform.Find("Label").GetComponent<UILabel>().text = message;
		}
	}
	
	//사용자맵 게임시작 시 요청
	public void CustomPlayAction(string result){
		// Handles the JSON reply to a user-map start. "token" "Y" stores "map_code" and reloads
		// the play scene, but only when the code is at least GameData.mapCodeLength long. "N"
		// shows the shortage alert. Missing keys or wrong types end up in the catch and are only
		// logged.
		try{
			Dictionary<string, object> json = Json.Deserialize(result) as Dictionary<string, object>;
			
			string token = (string)json["token"];
			
			if(token.Equals("Y")){
				string mapCode = (string)json["map_code"];
				
				if(mapCode.Length >= GameData.mapCodeLength){
					mgr.mapStr = mapCode;
					
					Application.LoadLevel("Play");
				}
				
			}else if(token.Equals("N")){
				if(mgr.langCode.Equals("Korean")){
					message = "토큰이 부족합니다.";
				}else{
					message = "Token Shortage.";
				}
				mgr.alertPanel.SetActive(true);
				mgr.alertPanel.transform.Find("Label").localScale= new Vector3(90, 90, 1);
				mgr.alertPanel.transform.Find("Label").GetComponent<UILabel>().text = message;
			}
			
		}catch(System.Exception e){
			Debug.LogError("[유저 맵 게임 시작 에러] " + e);
		}
	}
	
	/// <summary>
	/// Moves to the next single stage: its number also becomes the map name. Size level follows the
	/// hundreds, so stage 101 is level 2, and stages above 400 get level 0. The map string comes
	/// from GameData.SingleData at index number - 1.
	/// </summary>
	void NextStage() {
		mgr.stageNum = (int.Parse(mgr.stageNum) + 1).ToString();
		mgr.mapName = mgr.stageNum;
		int mapSize = 0;
		int intStageNum = int.Parse(mgr.stageNum);
		
		if(intStageNum <= 100){
			mapSize = 1;
		}else if(intStageNum <= 200){
			mapSize = 2;
		}else if(intStageNum <= 300){
			mapSize = 3;
		}else if(intStageNum <= 400){
			mapSize = 4;
		}
		
		mgr.mapSizeLevel = mapSize;
		mgr.gameMode = Manager.GameMode.SINGLE;
		// Example: finishing stage "100" loads stage 101 from SingleData[100].
		mgr.mapStr = GameData.SingleData[intStageNum-1];
		Application.LoadLevel("Play");
	}
	
	/// <summary>
	/// Like MoveEndPlayer but needs ableControl and uses the given button name for the idle
	/// trigger.
	/// </summary>
	public void StopPlayer(string btnName){
		if(touchDirStr != null && ableControl && !playerScript.isStop){
			touchMoveDir = Vector2.zero;
			playerScript.ani.ResetTrigger("left");
			playerScript.ani.ResetTrigger("right");
			playerScript.ani.ResetTrigger("up");
			playerScript.ani.ResetTrigger("down");
			playerScript.footStepSnd.Stop();
			playerScript.ani.SetTrigger("idle_"+btnName);
		}
	}
	
	/// <summary>
	/// Called after a test clear in make mode. A new map (mapSeq -1) uploads straight away with the
	/// level read from the width. An existing map opens the slot picker when its content changed
	/// and slots exist, or renames it when only the name changed.
	/// </summary>
	public void UploadMap() {
		if(mgr.mapSeq == -1){//새로 만들기
			
			string mapLevel = null;
			switch(mapWidth){
			case 19:
				mapLevel = "1";
				break;
			case 25:
				mapLevel = "2";
				break;
			case 31:
				mapLevel = "3";
				break;
			case 39:
				mapLevel = "4";
				break;
			}

			// The last argument is the elapsed test time, LimitTime - calcTime.
			mgr.MapUpload(mgr.mapName, mapLevel, mgr.mapStr, mgr.mapSlotNum, "-1", LimitTime - calcTime);
		}else{
			//이어 만들기
			if(GameData.MapSlotList.Count > 0 && !mgr.editMapStr.Equals(mgr.mapStr)){
				// A changed map with an empty slot list falls through to the branch below and
				// uploads nothing.
				SetSlotSelectList();
			}else{
				if(mgr.editMapStr.Equals(mgr.mapStr)){ //수정된 이미 만들어진 맵을 테스트 클리어
					if(!mgr.editMapName.Equals(mgr.mapName) && !mgr.editMapName.Equals(string.Empty)){
						mgr.MapNameUpdate(mgr.mapSeq.ToString(), mgr.mapName);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Fills the slot grid with one row per entry in GameData.MapSlotList. An empty mapLevel means
	/// an empty slot prefab; otherwise a map slot with its level image and name. Each row calls
	/// "SlotUpload" when pressed and is named by its slot number.
	/// </summary>
	void SetSlotSelectList(){
		
		GameObject.Find("EndGame").transform.Find("TestClear").gameObject.SetActive(false);
		
		slotSelectPanel.SetActive(true);
		slotListPanel.SetActive(true);
			
		string tmpLevel;
		for(int i = 0; i < GameData.MapSlotList.Count; i++){
			Hashtable tmpTable = GameData.MapSlotList[i];
			
			string slotNum = tmpTable["slotNum"].ToString();
			string mapSeq = tmpTable["mapSeq"].ToString();
			string mapLevel = tmpTable["mapLevel"].ToString();
			string mapName = tmpTable["mapName"].ToString();
			
			GameObject tmpSlotMap = null;
			
			if(mapLevel.Equals("1")){
				tmpLevel = "Easy";
			}else if(mapLevel.Equals("2")){
				tmpLevel = "Normal";
			}else if(mapLevel.Equals("3")){
				tmpLevel = "Hard";
			}else if(mapLevel.Equals("4")){
				tmpLevel = "Ultimate";
			}else{
				tmpLevel = null;
			}
			
			// mapSeq is only parsed for filled slots, since empty ones hold no number.
			if(mapLevel.Equals(string.Empty)){
				tmpSlotMap = Instantiate(slotEmpty) as GameObject;
			}else{
				tmpSlotMap = Instantiate(slotMap) as GameObject;
				UISprite levelSprite = tmpSlotMap.transform.Find("slotMapLevelObj").Find("slotMapLevel").GetComponent<UISprite>();
				levelSprite.name = tmpLevel;
				levelSprite.spriteName = tmpLevel;
				levelSprite.MakePixelPerfect();
				
				UILabel nameLabel = tmpSlotMap.transform.Find("slotMapName").GetComponent<UILabel>();
				nameLabel.text = mapName;
			}
			
			MapSlot tmpSlotMapScript = tmpSlotMap.GetComponent<MapSlot>();
			tmpSlotMapScript.slotNum = slotNum;
			tmpSlotMapScript.level = mapLevel;
			tmpSlotMapScript.mapName = mapName;
			if(!mapLevel.Equals(string.Empty)){
				tmpSlotMapScript.mapSeq = int.Parse(mapSeq);
			}
			
			tmpSlotMap.transform.parent = slotListGrid.transform;
			tmpSlotMap.transform.localScale =  Vector3.one;
			tmpSlotMap.transform.localPosition = Vector3.zero;
			tmpSlotMap.GetComponent<UIButtonMessage>().functionName = "SlotUpload";
			tmpSlotMap.name = slotNum;
			// The slot the map came from is drawn with the check sprite.
			if(slotNum.Equals(mgr.mapSlotNum)){
				if(mapLevel.Equals(string.Empty)){
					tmpSlotMap.transform.Find("slotMapLevel").GetComponent<UISprite>().spriteName = "Slot_Select_Check";
				}else{
					tmpSlotMap.transform.Find("slotBack").GetComponent<UISprite>().spriteName = "Slot_Select_Scroll_Check";
				}
			}
		}
		slotListGrid.GetComponent<UIGrid>().repositionNow = true;
		
		// Fewer than seven slots fit without scrolling, so dragging is enabled only from seven up.
		if(GameData.mapSlotCnt < 7){
			slotListPanel.GetComponent<UIDraggablePanel>().enabled = false;
		}else{
			slotListPanel.GetComponent<UIDraggablePanel>().enabled = true;
		}
	}
	
	/// <summary>
	/// Destroys the slot rows, hides the picker, reloads the make-mode state from makeMapInfo.dat
	/// and shows the test-clear screen again.
	/// </summary>
	void SlotSelectClose(){
		int slotChildCnt = slotListGrid.transform.GetChildCount();
		for(int i = 0; i < slotChildCnt; i++){
			Destroy(slotListGrid.transform.GetChild(i).gameObject);
		}
		slotSelectPanel.SetActive(false);
		slotListPanel.SetActive(false);
		
		//저장된 맵 만들기 정보 복원
		List<string> strList =  fileMgr.ReadStringFromFile("makeMapInfo.dat");
		if(strList != null){
			for(int i = 0; i < strList.Count; i++){
				if(!strList[i].Equals(string.Empty)){		
					string [] tmpStrArr = strList[i].Split(new char[] {'/'});
					// Each line must have exactly five '/'-separated fields: slot, sequence, name,
					// size level and map string. Later valid lines overwrite earlier ones.
					if(tmpStrArr.Length == 5){
						mgr.mapSlotNum = tmpStrArr[0];
						mgr.mapSeq = int.Parse(tmpStrArr[1]);
						mgr.mapName = tmpStrArr[2];
						mgr.mapSizeLevel = int.Parse(tmpStrArr[3]);
						mgr.mapStr = tmpStrArr[4];
					}
				}
			}
		}
		
		GameObject.Find("EndGame").transform.Find("TestClear").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Uploads into the chosen slot, passing the existing sequence number instead of "-1".
	/// </summary>
	void SlotSelectUpload(){
		slotSelectPanel.SetActive(false);
		slotListPanel.SetActive(false);
		
		string mapLevel = null;
		switch(mapWidth){
		case 19:
			mapLevel = "1";
			break;
		case 25:
			mapLevel = "2";
			break;
		case 31:
			mapLevel = "3";
			break;
		case 39:
			mapLevel = "4";
			break;
		}
		mgr.MapUpload(mgr.mapName, mapLevel, mgr.mapStr, mgr.mapSlotNum, mgr.mapSeq.ToString(), LimitTime - calcTime);
	}
	
	
	/// <summary>
	/// Handles the JSON reply to an upload. "Y" charges the returned joule cost, stores the new
	/// sequence, level and name in the matching slot, bumps the map counts and returns to Main. "J"
	/// and other values report errors through the manager.
	/// </summary>
	public void MapUploadAction(string result){
		mgr = FindObjectOfType<Manager>();
		try{
			Dictionary<string, object> json = Json.Deserialize(result) as Dictionary<string, object>;
			
			// The key is read exactly as spelled here.
			string success = (string)json["succes"];
			if(success.Equals("Y")){//맵 슬롯 번호 반영
				// MiniJSON returns whole numbers as long, hence the double cast.
				int mapSeq = (int)(long)json["mapSeq"];
				int costJoule = (int)(long)json["costJoule"];
				GameData.joule -= costJoule;
				
				//맵 슬롯 리스트 변경
				for(int i = 0; i < GameData.MapSlotList.Count; i++){
					Hashtable tmpHash = GameData.MapSlotList[i];
					if(tmpHash["slotNum"].ToString().Equals(mgr.mapSlotNum)){
						tmpHash["mapSeq"] = mapSeq.ToString();
						tmpHash["mapLevel"] = mgr.mapSizeLevel;
						tmpHash["mapName"] = mgr.mapName;
						break;
					}
				}
				
				GameData.totalMyMapCnt++;
				
				mgr.TotalAchievementCheck("MapMake", GameData.totalMyMapCnt.ToString());
				
				GameData.myMapCnt++;
				GoMain();
			}else if(success.Equals("J")){
				mgr.ErrorHandel("[Joule Shortage]");
			}else{
				mgr.ErrorHandel("[Upload Fail]");
			}
			
		}catch(System.Exception e){
			Debug.LogError("[맵 업로드 에러] " + e);
		}
	}
	
	/// <summary>
	/// A non-empty "rst" is the new name: it is written to the slot whose mapSeq equals "seq", the
	/// edit markers are cleared and the game returns to Main. An empty "rst" does nothing.
	/// </summary>
	public void MapNameAction(string result){
		try{
			Dictionary<string, object> json = Json.Deserialize(result) as Dictionary<string, object>;
			string rst = (string)json["rst"];
			
			int mapSeq = 0;
			if(!rst.Equals(string.Empty)){
				mapSeq = int.Parse((string)json["seq"]);
				List<Hashtable> mapSlotList = GameData.MapSlotList;
				for(int i = 0; i < mapSlotList.Count; i++){
					Hashtable tmpTable = mapSlotList[i];
					string mapSeqStr = tmpTable["mapSeq"].ToString();
					if(mapSeqStr.Equals(mapSeq.ToString())){
						GameData.MapSlotList[i]["mapName"] = rst;
						break;
					}
				}
				
				mgr.editMapStr = string.Empty;
				mgr.editMapName = string.Empty;
				GoMain();
			}
		}catch(System.Exception e){
			Debug.LogError("[맵 업로드 에러] " + e);
		}
	}
	
	/// <summary>
	/// Handles a user-map record reply. A non-empty "rst" carries the reward, "G" marks a new best,
	/// and on a clear it shows the clear screen and counts the clear. An empty "rst" plays the fail
	/// sound.
	/// </summary>
	public void MapRecordAction(string result){
		try{
			Dictionary<string, object> json = Json.Deserialize(result) as Dictionary<string, object>;
			
			string rst = (string)json["rst"];
			int reward = 0;
			bool isNewRecord = false;
			
			if(!rst.Equals(string.Empty)){
				reward = (int)(long)json["reward"];
				if(rst.Equals("G")){ //1등
					isNewRecord = true;
				}
				
				mgr.rewardJoule = reward;
				if(isClear){
					StartCoroutine(ShowClear(isNewRecord, false));
					GameData.mapClearCnt++;
					mgr.TotalAchievementCheck("CustomMapClear", GameData.mapClearCnt.ToString());
				}
			}else{
				failSnd.Play();
			}
		}catch(System.Exception e){
			Debug.LogError("[맵 기록 에러] " + e);
		}
	}
	
	/// <summary>
	/// Handles a single-stage record reply. On "Y" it saves the reward and updates the local record
	/// list, then on a clear shows the clear screen with stars; otherwise it plays the fail sound.
	/// </summary>
	public void SingleRecordAction(string result){
		try{
			Dictionary<string, object> json = Json.Deserialize(result) as Dictionary<string, object>;
			
			string rst = (string)json["rst"];
			int reward = 0;
			
			Hashtable tmpTable;
			string recordTime;
			bool isFirstRecord = true;
			
			if(rst.Equals("Y")){
				int listCnt = GameData.SingleRecordList.Count;
				
				reward = (int)(long)json["reward"];
				mgr.rewardJoule = reward;
				// A matching stage is replaced only when the stored time is not better; the time
				// is kept with three decimals, so 12.3456 becomes "12.346".
				for(int i = 0; i < GameData.SingleRecordList.Count; i++){
					tmpTable = GameData.SingleRecordList[i];
					string stageNum = (string)tmpTable["stageNum"];
					//싱글 모드 신기록
					if(mgr.stageNum.Equals(stageNum)){
						isFirstRecord = false;
						
						if(float.Parse((string)tmpTable["recordTime"]) >= mgr.clearTime){
							recordTime = string.Format("{0:0.000}", mgr.clearTime );
							GameData.SingleRecordList[i]["recordTime"] = recordTime;
							break;
						}
					}
				}
				
				// No entry for this stage yet, so one is added.
				if(isFirstRecord){
					//첫 기록
					recordTime = string.Format("{0:0.000}",mgr.clearTime );
					tmpTable = new Hashtable();
					tmpTable.Add("stageNum", mgr.stageNum);
					tmpTable.Add("recordTime", recordTime);
					
					Debug.Log("[### 싱글 기록] " + mgr.stageNum+ " : " + recordTime);
					GameData.SingleRecordList.Add(tmpTable);
				}
				
				// listCnt is the count before any add: with four records, clearing stage 5 passes
				// and replaying stage 2 does not.
				if(listCnt <= int.Parse(mgr.stageNum)){
					//1씩 상승할 때만 업적 반영.
					mgr.TotalAchievementCheck("SingleNum", mgr.stageNum);
				}
				
			}
			if(isClear){
				StartCoroutine(ShowClear(false, true));
			}else{
				failSnd.Play();
			}
		}catch(System.Exception e){
			Debug.LogError("[맵 기록 에러] " + e);
		}
	}
	
	
	//게임 종료시
	public void StopCountLastTime(){
		// Called by FailGameAction; stops the panel, sound and countdown coroutine together.
		lastCountPanel.SetActive(false);
		lastCountSnd.Stop();
		StopCoroutine("CountLastTime");
	}
	
	/// <summary>
	/// Shows the clear panel: a spinning new-record badge or the plain one, stars for single
	/// stages, and the clear time and reward. After one second it shows the buttons unless the
	/// manager reports a grade-up.
	/// </summary>
	public IEnumerator ShowClear(bool isNewRecord, bool isSingle) {
		pauseBtn.SetActive(false);
		clearTr.gameObject.SetActive(true);
		
		successSnd.Play();
		if (isNewRecord) {
			clearTr.Find("newRecordClear").gameObject.SetActive(true);
			// Spins once every 10 seconds, looping; the else branch resets the rotation for a
			// later normal clear.
			iTween.RotateBy(clearTr.Find("newRecordClear").Find("Sprite").gameObject, iTween.Hash("z", 1, "time", 10, "easeType", iTween.EaseType.linear, "loopType", iTween.LoopType.loop));
			clearTr.Find("normalClear").gameObject.SetActive(false);
		} else {
			//회전 초기화			
			clearTr.Find("newRecordClear").Find("Sprite").localRotation = Quaternion.Euler(Vector3.zero);
			clearTr.Find("newRecordClear").gameObject.SetActive(false);
			clearTr.Find("normalClear").gameObject.SetActive(true);
		}
		
		if(isSingle){
			clearTr.Find("stars").gameObject.SetActive(true);
			
			// MazeUtil decides the star count from size level and clear time.
			int starCount = MazeUtil.CalcStarCount(mgr.mapSizeLevel, mgr.clearTime);
			StartCoroutine(StarAni(starCount));
		}
		clearTr.Find("clearTime").Find("clearTimeLabel").GetComponent<UILabel>().text = mgr.clearTimeStr;
		clearTr.Find("rewardJoule").Find("rewardJLabel").GetComponent<UILabel>().text = mgr.rewardJoule.ToString();
		yield return new WaitForSeconds(1.0f);
		if (mgr.CheckGradeUp(mgr.rewardJoule)) {			
		} else {
			ShowClearBtn();
		}
	}
	
	/// <summary>
	/// Stars are children named "1", "2" and so on; each pops from scale 1500 to 150 over 0.5
	/// seconds, 0.2 seconds apart.
	/// </summary>
	IEnumerator StarAni (int starCount) {
		for(int i = 0; i < starCount; i++){
			Transform tmpStar = clearTr.Find("stars").Find((i+1).ToString());
			tmpStar.gameObject.SetActive(true);
			tmpStar.localScale = Vector3.one * 1500f;
			iTween.ScaleTo(tmpStar.gameObject, Vector3.one *150, 0.5f);
			yield return new WaitForSeconds(0.2f);
		}
		yield return null;
	}
	
	/// <summary>
	/// Single mode shows single buttons and, after stage 3 or 100, the review panel while
	/// GameData.review is 0; other modes show the multi buttons.
	/// </summary>
	public void ShowClearBtn() {
		if (mgr.gameMode.Equals(Manager.GameMode.SINGLE)) {
			clearTr.Find("SingleButtons").gameObject.SetActive(true);
			if(mgr.stageNum.Equals("3")||mgr.stageNum.Equals("100")){
				if(GameData.review == 0){
					mgr.reviewPanel.SetActive(true);
				}
			}
		} else {
			clearTr.Find("MultiButtons").gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Stores "name/mapStr" in mapInfo.dat. Contains is a substring test, so every line containing
	/// the name is overwritten: saving "Map" also replaces a line "Map2/...". Empty lines are
	/// dropped on rewrite, and a missing file gets the single entry.
	/// </summary>
	public void LocalSave () {
		StringBuilder sb = new StringBuilder();
		sb.Append(mgr.mapName);
		sb.Append("/");
		sb.Append(mgr.mapStr);
		bool isDup = false;
		List<string> strList =  fileMgr.ReadStringFromFile("mapInfo.dat");
		if(strList!=null) {
			for(int i = 0; i < strList.Count; i ++) {
				if(strList[i].Contains(mgr.mapName)) {
					strList[i] = sb.ToString();//파일에 같은 이름의 배열을 수정한다. 이미 사용되고 있는지 체크
					isDup = true;
				}
			}

			if(!isDup) {
				strList.Add (sb.ToString());
			}
			sb = new StringBuilder();
			for(int i = 0; i < strList.Count; i ++) {
				if(strList[i] != string.Empty){
					sb.AppendLine(strList[i]);
				}
			}
			
			fileMgr.WriteStringToFile (sb.ToString(), "mapInfo.dat", false);
		} else {
			fileMgr.WriteStringToFile(sb.ToString(), "mapInfo.dat", false);	               
		}
	}
	
	/// <summary>
	/// Resets timeScale, calls the manager's TokenTime with 0 and loads the map editor.
	/// </summary>
	void GoMake() {
		Time.timeScale = 1;
		StartCoroutine(mgr.TokenTime(0));
		Application.LoadLevel("Make");
	}
	
	/// <summary>
	/// Switches the camera audio to the looping in-game clip, which Pause and Resume then leave
	/// playing.
	/// </summary>
	void MusicChange(){
		Camera.main.audio.clip = aClip;
		Camera.main.audio.loop = true;
		Camera.main.audio.Play();
	}
	
	/// <summary>
	/// Stops time and disables the pause button while help is open.
	/// </summary>
	void OpenTutorial(){
		tutoPanel.SetActive(true);
		pauseBtn.GetComponent<BoxCollider>().enabled = false;
		Time.timeScale = 0;
	}
	
	void CloseTutorial(){
		tutoPanel.SetActive(false);
		pauseBtn.GetComponent<BoxCollider>().enabled = true;
		// Help opened from the pause menu leaves the game paused until Resume.
		Time.timeScale = isPause ? 0 : 1;
	}
	
	/// <summary>
	/// Clears the manager's stage and map fields so nothing carries over, then returns to Main.
	/// </summary>
	void GoMakeTutorial() {
		Time.timeScale = 1;
		
		mgr.stageNum = string.Empty;
		mgr.mapName = string.Empty;
		mgr.mapSizeLevel = 0;
		mgr.mapStr = string.Empty;
		
		StartCoroutine(mgr.TokenTime(0));
		Application.LoadLevel("Main");
	}
}
