/*
 * Runs an in-game editor for a square maze grid. Each cell is one character in mapInfo, a trap
 * letter in trapInfo, and a GameObject in tileObjs or trapObjs, laid out 32 units apart under the
 * "Map" object. Start finds the scene objects, then either rebuilds the map held by Manager or
 * opens size selection; every build goes through SetNewMap, which sizes the arrays, parses or
 * generates the map string and resets the joule budget. Edits arrive through SetTile, which
 * charges or refunds currentJ and re-runs CalcComboCount. TestMap then validates with CheckMap,
 * serializes the grid into Manager and loads the Play scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class MakeManager : MonoBehaviour {

	private NetworkManager netMgr;

	Dictionary<string, string> dic;

	GameObject tile;
	GameObject trapTile;

	/// <summary>
	/// Tiles are scaled to 33 while being placed every 32 units (the width field).
	/// </summary>
	Vector3 tileScale = new Vector3(33, 33, 1);

	/// <summary>
	/// Indexed [x, y] with one object per cell; SetNewMap reuses the overlapping part of this array
	/// when the map is resized.
	/// </summary>
	GameObject[,] tileObjs;

	GameObject[,] trapObjs;

	/// <summary>
	/// One character per cell. Values at or above 'a' stop combo scans and cannot hold the exit,
	/// the start cell must stay below 'A', and an exit read from a string is kept here shifted up
	/// by 15.
	/// </summary>
	char[,] mapInfo;

	/// <summary>
	/// '0' means no trap on the cell; any other value is the trap letter placed there.
	/// </summary>
	char[,] trapInfo;

	// x좌표 시작
	private int left = -496;
	// y좌표 시작 
	private int top = -496;
	// 타일의 폭
	private int width = 32;

	/// <summary>
	/// Used only to compute left and top in Start.
	/// </summary>
	int tileCount;

	// 움직일 좌표를 저장할 Vector3
	private Vector3 tmpPos = Vector3.zero;

	GameObject mapGroup;

	GameObject endPoint;
	GameObject startPoint;

	/// <summary>
	/// -1 means no exit has been placed, which CheckMap reports as error 2.
	/// </summary>
	private int endPointX = -1;
	private int endPointY = -1;

	/// <summary>
	/// Set from a button name by MazeUtil.NameToChar. SetTile treats values below '0' as the exit
	/// marker, 'A'..'Z' as traps and everything else as a tile, where tiles at or above 'a' cannot
	/// cover a trapped cell.
	/// </summary>
	char currentTileType;

	/// <summary>
	/// True lets TouchInput pan and pinch the view; false lets Update paint tiles under the
	/// pointer.
	/// </summary>
	bool isTouchMode = true;
	bool isZoom = false;

	/// <summary>
	/// Cleared for one frame by TouchDelay, so ModeSelect and SetTileType ignore calls for the rest
	/// of that frame.
	/// </summary>
	bool touchOk = true;

	/// <summary>
	/// Count of pan steps taken by MoveMap while zoomed, kept between 0 and the side length divided
	/// by moveMapAmount.
	/// </summary>
	int moveMapX = 0;
	int moveMapY = 0;

	int mapWidth = 0;
	int mapHeight = 0;

	/// <summary>
	/// Scale at which the whole side fits the 1024-unit view; pinch zoom never goes below it.
	/// </summary>
	float widthRatio;
	float heightRatio;

	Transform selectedTile;

	Transform line;

	Ray ray;
	RaycastHit hit;

	FileReadWrite fileMgr;

	UILabel stageNumLabel;

	Manager mgr;

	GameObject tileTypeSelect;
	GameObject tileTypeList;
	GameObject currentTileTypeList;

	public int moveMapAmount;

	public int zoomMapAmount;

	public float zoomRatio;

	private float firstXRatio;
	private float firstYRatio;

	Transform mapScale;

	int touchCount;

	Touch touch1;
	Touch touch2;

	UILabel modeBtnLabel;

	MakeRandomMap makeRandomMap;

	/// <summary>
	/// SetNewMap clears this before it assigns popList.selection. If that assignment raises
	/// OnSelectionChange, the cleared flag keeps the callback from building a second, blank map;
	/// PopListClick sets the flag again for real user picks.
	/// </summary>
	bool sizeSelButtonClick = true;

	GameObject makeMapSelect;

	GameObject alert;

	/// <summary>
	/// Start replaces this value through SetMaxJ.
	/// </summary>
	public int maxJ = 5000;

	/// <summary>
	/// Remaining budget. Every cell and trap subtracts its MazeUtil.CharToJ cost, and the cost
	/// shown is maxJ - currentJ.
	/// </summary>
	public int currentJ;

	// 가로
	public int currentWidth;
	// 세로
	public int currentHeight;

	UIPopupList popList;

	UILabel jHaveLabel;
	UILabel jLimitLabel;
	UILabel jCostLabel;
	
	Transform camTr;

	GameObject tutoPanel;

	GameObject helpPanel;

	/// <summary>
	/// Filled by OpenTutorial so that CloseTutorial can turn the same colliders back on.
	/// </summary>
	BoxCollider[] btnColls;

	/// <summary>
	/// Remembers the last tile-type button so its "selBlack" highlight can be hidden when another
	/// one is picked.
	/// </summary>
	Transform beforeSelTileType;

	private void Start () {
		netMgr = new NetworkManager ();

		dic = new Dictionary<string, string> ();
		mgr = FindObjectOfType<Manager> ();
		// Turns on the AudioSource that sits on the Manager object.
		mgr.gameObject.GetComponent<AudioSource> ().enabled = true;

		tileScale = new Vector3 (33, 33, 1);
		
		// 19*19
		tileCount = 19;

		// With tileCount 19 this gives 16 - 304 = -288 for both left and top.
		left = (int) (16 - tileCount * 0.5f * 32);
		top = (int) (16 - tileCount * 0.5f * 32);

		mapGroup = GameObject.Find("Map");

		endPoint = GameObject.Find ("endPointTile");

		tileTypeSelect = GameObject.Find("TileTypeSelect");
		tileTypeList = GameObject.Find("TileTypeList");

		makeRandomMap = FindObjectOfType<MakeRandomMap> ();

		makeMapSelect = GameObject.Find ("MakeMapSelect");
		// Each panel is looked up with GameObject.Find before it is deactivated, because Find
		// returns only active objects.
		makeMapSelect.SetActive (false);

		tileTypeList.SetActive(false);

		mapGroup.transform.localScale = Vector3.one;
		// 5. 맵 스케일 초기화
		mapScale = GameObject.Find("MapScale").transform;
		line = GameObject.Find("Line").transform;

		// 6. 스테이지 숫자 라벨
		stageNumLabel = GameObject.Find("StageNum").GetComponentInChildren<UILabel>();

		// 7. 파일 관리자
		fileMgr = new FileReadWrite();

		modeBtnLabel = GameObject.Find ("ModeBtn").GetComponentInChildren<UILabel>();

		// 사이즈 팝 리스트
		popList = GameObject.Find("LevelPopList").GetComponent<UIPopupList> ();
		

		// 8.기본적인 프리팹들 불러오기
		tile = (Resources.Load("Prefabs/Tile") as GameObject);
		trapTile = (Resources.Load("Prefabs/TrapTile") as GameObject);

		tutoPanel = GameObject.Find ("Tutorial");
		tutoPanel.SetActive (false);

		helpPanel = GameObject.Find ("Help");
		helpPanel.SetActive (false);

		// The start marker is created once, parented to Map and hidden; SetNewMap shows it at cell
		// (0,0).
		startPoint = Instantiate (Resources.Load ("Prefabs/startPoint")) as GameObject;
		startPoint.transform.parent = mapGroup.transform;
		startPoint.transform.localScale = tileScale;
		startPoint.SetActive (false);

		jHaveLabel = GameObject.Find ("JHaveLabel").GetComponent<UILabel> ();
		jLimitLabel = GameObject.Find ("JLimitLabel").GetComponent<UILabel> ();
		jCostLabel = GameObject.Find ("JCostLabel").GetComponent<UILabel> ();

		jHaveLabel.text = GameData.joule.ToString ();

		alert = GameObject.Find ("Alert");
		alert.SetActive (false);

		camTr = Camera.main.transform;

		comboBoxList = new List<GameObject> ();

		// Pre-builds 10 hidden combo boxes. SetComboLine grows this pool when a map has more
		// combos than that.
		for (int i=0 ; i<10 ; i++) {
			GameObject comboLine = Instantiate(Resources.Load("Prefabs/comboLine")) as GameObject;
			comboLine.transform.parent = mapGroup.transform;
			comboBoxList.Add(comboLine);
			comboLine.SetActive(false);
		}

		// 움직이는 횟수
		moveMapAmount = 4;
		// 여러개의 칸을 전부 한화면에 받아들였을 때의 칸수
		zoomMapAmount = 20;

		// maxJ has to be set before currentJ is reset from it, and SetNewMap resets currentJ again
		// anyway.
		SetMaxJ ();
		currentJ = maxJ;
		// 맵 크기 레벨을 선택하는 파트
		if (mgr.mapSizeLevel > 0) {
			// A positive mapSizeLevel in Manager, as TestMap stores it, rebuilds that map from
			// mgr.mapStr. Otherwise the size selection panel waits for MakeRandomLevel.
			int curMapSize = MapLevelToInt(mgr.mapSizeLevel);
			SetNewMap (curMapSize, curMapSize, false, mgr.mapStr);
			StartCoroutine ("TouchInput");
			stageNumLabel.text = mgr.mapName;
			
			// 처음 진입한 이후
		} else {
			MakeMapShow();
		}

		// A tutoNum of 1 forces tutorial mode, which opens the tutorial panel just below.
		if (GameData.tutoNum == 1) {
			mgr.gameMode = Manager.GameMode.TUTORIAL;
		}

		
		if (mgr.gameMode.Equals (Manager.GameMode.TUTORIAL)) {
			OpenTutorial();
		}

		stageNumLabel.text = mgr.mapName;
	}

	/// <summary>
	/// Maps the grade text to a budget cap. For example grade 5 gives 1300, grade 12 gives 2200 and
	/// any grade of 31 or more gives 5000. The breaks at 4, 11 and 21 match the grades at which
	/// AbleMapSize unlocks Normal, Hard and Ultimate.
	/// </summary>
	void SetMaxJ() {
		string rank = MazeUtil.XpToGrade(GameData.totalJoule);

		if (rank.Contains("c")) {
			// When the grade text contains 'c', its final character is dropped before int.Parse.
			rank = rank.Remove(rank.Length-1);
		} 

		int grade = int.Parse(rank);

			
		if (grade < 4) {
			maxJ = 1000;
		} else if (grade < 7) {
			maxJ = 1300;
		} else if (grade < 11) {
			maxJ = 1800;
		} else if (grade < 16) {
			maxJ = 2200;
		} else if (grade < 21) {
			maxJ = 2700;
		} else if (grade < 26) {
			maxJ = 3300;
		} else if (grade < 31) {
			maxJ = 4000;
		} else {
			maxJ = 5000;
		}
	
	}

	/// <summary>
	/// Disables every BoxCollider that FindObjectsOfType returns, so only the tutorial's closeBtn,
	/// re-enabled right after, takes input.
	/// </summary>
	void OpenTutorial() {
		tutoPanel.SetActive(true);
		btnColls = FindObjectsOfType<BoxCollider>();
		for (int i=0 ; i<btnColls.Length ; i++) {
			btnColls[i].enabled = false;
		}
		tutoPanel.transform.Find("box").Find("closeBtn").GetComponent<BoxCollider>().enabled = true;
	}	

	/// <summary>
	/// Re-enables the colliders saved by OpenTutorial, except the Normal, Hard and Ultimate size
	/// buttons, which stay disabled and grey. The game mode then returns to MAKE.
	/// </summary>
	void CloseTutorial() {

		mgr.TutorialClear("make");
		tutoPanel.SetActive(false);
		if (btnColls != null) {
			for (int i=0 ; i<btnColls.Length ; i++) {
				if (btnColls[i].name.Equals("Normal") ||
				    btnColls[i].name.Equals("Hard") ||
				    btnColls[i].name.Equals("Ultimate")) {
					btnColls[i].enabled = false;
					btnColls[i].GetComponentInChildren<UISprite>().color = Color.gray;
				} else {
					btnColls[i].enabled = true;
				}
			}
		}
		mgr.gameMode = Manager.GameMode.MAKE;
	}
	// 맵 크기 선택
	void MakeMapShow() {
		makeMapSelect.SetActive (true);
	}

	/// <summary>
	/// Size levels 1 to 4 give sides of 19, 25, 31 and 39; any other level gives 0. SizeToName and
	/// SizeToLevel invert this mapping.
	/// </summary>
	int MapLevelToInt(int mapLevel) {
		switch (mapLevel) {
		case 1:
			return 19;
		case 2:
			return 25;
		case 3:
			return 31;
		case 4:
			return 39;
		default:
			// 오류
			return 0;
		}
	}

	/// <summary>
	/// Returns null for any side outside the four known sizes.
	/// </summary>
	string SizeToName(int size) {
		switch (size) {
		case 19:
			return "Easy";
		case 25:
			return "Normal";
		case 31:
			return "Hard";
		case 39:
			return "Ultimate";
		default:
			// 오류
			return null;
		}
	}

	string SizeToLevel(int size) {
		switch (size) {
		case 19:
			return "1";
		case 25:
			return "2";
		case 31:
			return "3";
		case 39:
			return "4";
		default:
			// 오류
			return null;
		}
	}

	/// <summary>
	/// Easy is always allowed; Normal needs grade 4 or more, Hard 11 or more and Ultimate 21 or
	/// more. Any refused or unknown name shows the rank alert and returns false.
	/// </summary>
	bool AbleMapSize(string sizeName) {
		string rank = MazeUtil.XpToGrade(GameData.totalJoule);

		
		if (rank.Contains("c")) {
			rank = rank.Remove(rank.Length-1);
		} 
		
		int grade = int.Parse(rank);
		
		if (sizeName.Equals("Easy")) {
			return true;
		} else if (sizeName.Equals("Normal")) {
			if (grade > 3) {
				return true;
			}
		} else if (sizeName.Equals("Hard")) {
			if (grade > 10) {
				return true;
			}
		} else if (sizeName.Equals("Ultimate")) {
			if (grade > 20) {
				return true;
			}
		}

		message = string.Empty;

		if (mgr.langCode.Equals("Korean")) {
			message = "계급이 낮습니다.";
		} else {
			message = "You need to Level up.";
		}
		// Stopping the running ShowAlert first restarts its one-second timer with the new text
		// instead of letting the old run hide it early.
		StopCoroutine("ShowAlert");
		StartCoroutine ("ShowAlert", message);
		return false;
	}

	// 랜덤레벨 만들기
	void MakeRandomLevel(GameObject btn) {

		// The button's GameObject name doubles as the size name, so it must be one of Easy,
		// Normal, Hard or Ultimate.
		string sizeName = btn.name;
		if (AbleMapSize(sizeName)) {
			sizeSelButtonClick = false;
			if (sizeName.Equals ("Easy")) {
				SetNewMap (19, 19, true, null);
			} else if (sizeName.Equals ("Normal")) {
				SetNewMap (25, 25, true, null);
			} else if (sizeName.Equals ("Hard")) {
				SetNewMap (31, 31, true, null);
			} else if (sizeName.Equals ("Ultimate")) {
				SetNewMap (39, 39, true, null);
			}

			makeMapSelect.SetActive (false);
			StartCoroutine ("TouchInput");
			stageNumLabel.text = mgr.mapName;
		}
	}

	/// <summary>
	/// Hides every combo box and resets comboBoxNum, then lets CalcComboCountAtPos redraw boxes
	/// from each trapped cell. Because that method only looks right and up, each pair of traps is
	/// counted once.
	/// </summary>
	int CalcComboCount() {
		int curCount = 0;
		comboBoxNum = 0;
		for (int i=0 ; i<comboBoxList.Count ; i++) {
			comboBoxList[i].SetActive(false);
		}
		// 2. 맵 전체를 돌며 확인
		for (int x = 0; x < mapWidth; x++) {
			for (int y = 0; y < mapHeight; y++) {
				if (!trapInfo[x,y].Equals('0')) {
					curCount += CalcComboCountAtPos(x,y);
				}
			}
		}
		
		curComboCount = curCount;
		
		return curCount;
	}

	void SetComboLine(int x1, int y1, int x2, int y2) {
		Debug.Log("setcomboline");
		// Start makes 10 combo boxes; a map with more combos gets one more box each.
		if (comboBoxNum == comboBoxList.Count) {
			GameObject newLine = Instantiate(Resources.Load("Prefabs/comboLine")) as GameObject;
			newLine.transform.parent = mapGroup.transform;
			comboBoxList.Add(newLine);
		}
		GameObject comboLine = comboBoxList[comboBoxNum];
		comboLine.SetActive(true);

		// For traps at (2,3) and (4,3): width 32*2+32 = 96, height 32, centre ((2+4)*16, (3+3)*16)
		// = (96, 96), halfway between the tile centres at x 64 and x 128.
		int width = 32*Mathf.Abs(x2-x1)+32;
		int height = 32*Mathf.Abs(y2-y1)+32;
		comboLine.transform.localScale = new Vector3(width, height, 1);
		comboLine.transform.localPosition = new Vector3((x1+x2)*16, (y1+y2)*16, -1);

		comboBoxNum++;
	}

	/// <summary>
	/// Looks up to two cells to the right, then up to two cells up. A scan stops at the first cell
	/// whose mapInfo is 'a' or above, or at the first trap it finds, which counts one combo and
	/// draws a box. Cells off the grid are skipped. For example, traps at (3,5) and (5,5) with a
	/// non-blocking, untrapped (4,5) make one combo.
	/// </summary>
	int CalcComboCountAtPos(int x, int y) {
		int curCount = 0;
		int tmpX;
		int tmpY;
		int i;
		
		for (i=1 ; i<3 ; i++) {
			tmpX = x+i;
			tmpY = y;
			if (isValidPos(tmpX, tmpY)) {
				if (mapInfo[tmpX, tmpY] >= 'a') {
					break;
				} else {
					if (!trapInfo[tmpX, tmpY].Equals('0')) {
						SetComboLine(x, y, tmpX, tmpY);
						curCount++;
						break;
					}
				}
			} 
		}

		for (i=1 ; i<3 ; i++) {
			tmpX = x;
			tmpY = y+i;
			if (isValidPos(tmpX, tmpY)) {
				if (mapInfo[tmpX, tmpY] >= 'a') {
					break;
				} else {
					if (!trapInfo[tmpX, tmpY].Equals('0')) {
						SetComboLine(x, y, tmpX, tmpY);
						curCount++;
						break;
					}
				}
			} 
		}

		return curCount;
	}

	/// <summary>
	/// Uses the same two-cell rule as CalcComboCountAtPos but in all four directions and without
	/// drawing anything. SetTile calls it to learn how many combos a new trap at (x, y) would add.
	/// </summary>
	int IsComboPos(int x, int y) {
		int curCount = 0;
		int tmpX;
		int tmpY;
		int i;
		
		for (i=1 ; i<3 ; i++) {
			tmpX = x+i;
			tmpY = y;
			if (isValidPos(tmpX, tmpY)) {
				if (mapInfo[tmpX, tmpY] >= 'a') {
					break;
				} else {
					if (!trapInfo[tmpX, tmpY].Equals('0')) {
						curCount++;
						break;
					}
				}
			} 
		}
		
		for (i=1 ; i<3 ; i++) {
			tmpX = x-i;
			tmpY = y;
			if (isValidPos(tmpX, tmpY)) {
				if (mapInfo[tmpX, tmpY] >= 'a') {
					break;
				} else {
					if (!trapInfo[tmpX, tmpY].Equals('0')) {
						curCount++;
						break;
					}
				}
			} 
		}
		
		for (i=1 ; i<3 ; i++) {
			tmpX = x;
			tmpY = y+i;
			if (isValidPos(tmpX, tmpY)) {
				if (mapInfo[tmpX, tmpY] >= 'a') {
					break;
				} else {
					if (!trapInfo[tmpX, tmpY].Equals('0')) {
						curCount++;
						break;
					}
				}
			} 
		}
		
		for (i=1 ; i<3 ; i++) {
			tmpX = x;
			tmpY = y-i;
			if (isValidPos(tmpX, tmpY)) {
				if (mapInfo[tmpX, tmpY] >= 'a') {
					break;
				} else {
					if (!trapInfo[tmpX, tmpY].Equals('0')) {
						curCount++;
						break;
					}
				}
			} 
		}
		
		return curCount;
	}

	
	// 좌표 유효성 체크
	bool isValidPos(int x, int y) {
		if (x < 0 || x >= mapWidth || y < 0 || y >= mapHeight) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// comboBoxNum is the number of pooled boxes currently in use; comboLimit is the largest combo
	/// count allowed for the current size.
	/// </summary>
	List<GameObject> comboBoxList;
	public int comboBoxNum;
	public int curComboCount;
	public int comboLimit;

	/// <summary>
	/// A side outside the four known sizes leaves comboLimit unchanged.
	/// </summary>
	void SetComboLimit (int size) {
		switch (size) {
		case 19:
			comboLimit = 0;
			break;
		case 25:
			comboLimit = 3;
			break;
		case 31:
			comboLimit = 5;
			break;
		case 39:
			comboLimit = 10;
			break;
		}
	}

	void SetNewMap(int newWidth, int newHeight, bool isRandom, string newMapStr) {
		// The budget starts full and each cell built below subtracts its cost.
		currentJ = maxJ;
		jLimitLabel.text = maxJ.ToString();

		if (popList==null) {
			popList = GameObject.Find("LevelPopList").GetComponent<UIPopupList> ();
		}

		// 지울 수 있는 함정 지우기
		if (trapObjs != null) {
			// Trap objects are destroyed on every rebuild, unlike tile objects, which are
			// recycled.
			for (int i=0 ; i<trapObjs.GetLength(0) ; i++) {
				for (int j=0 ; j<trapObjs.GetLength(1) ; j++) {
					if (trapObjs[i,j] != null) {
						DestroyImmediate(trapObjs[i,j]);
					}
				}
			}
		}

		sizeSelButtonClick = false;

		popList.selection = SizeToName(newWidth);
		SetComboLimit(newWidth);
		
		UISprite sprite = null;
		
		mapWidth = newWidth;
		mapHeight = newHeight;

		// All old tiles are hidden, then the part that overlaps the new size is moved into the new
		// array and shown again. When going from 25 to 19, for example, tiles with x or y of 19 or
		// more stay hidden and drop out of the array.
		GameObject[,] prevTileObjs = tileObjs;
		
		mapInfo = new char[mapWidth, mapHeight];
		tileObjs = new GameObject[mapWidth, mapHeight];	
		trapInfo = new char[mapWidth, mapHeight];
		trapObjs = new GameObject[mapWidth, mapHeight];
		if (prevTileObjs != null) {
			int prevLengthX = prevTileObjs.GetLength(0);
			int prevLengthY = prevTileObjs.GetLength(1);
			
			for (int i=0 ; i<prevLengthX ; i++) {
				for (int j=0 ; j<prevLengthY ; j++) {
					if (prevTileObjs[i,j] != null) {
						prevTileObjs[i,j].SetActive(false);
					}
				}
			}
			
			for (int i=0 ; i<Mathf.Min(prevLengthX, mapWidth) ; i++) {
				for (int j=0 ; j<Mathf.Min (prevLengthY, mapHeight) ; j++) {
					if (prevTileObjs[i,j] != null) {
						tileObjs[i,j] = prevTileObjs[i,j];
						tileObjs[i,j].SetActive(true);
					}
				}
			}
		}

		// 1. 우선 함정 정보 전부 초기화
		for (int i=0 ; i<mapWidth ; i++) {
			for (int j=0 ; j<mapHeight ; j++) {
				trapInfo[i,j] = '0';
			}
		}

		// For random maps, MakeMap receives half sizes rounded up, so a side of 19 becomes 10;
		// ShowRandomMap expands with 2n - 1. A null newMapStr with isRandom false builds a blank
		// map.
		string customStr = null;

		// str이 널값으로 들어왔다면 랜덤 생성
		if (isRandom) {	
			// 기본 세팅후 -> 공간 파고들기 -> 함정 파고들기
			customStr = makeRandomMap.MakeMap((newWidth+1)/2, (newHeight+1)/2);
			
			// 랜덤이 아니라면
		} else if (newMapStr != null) {
			customStr = newMapStr;
			stageNumLabel.text = mgr.mapName;
		}

		// Cell (0,0) sits at local position 0, so the start marker is placed there at z -2.
		startPoint.SetActive(true);
		startPoint.transform.localPosition = new Vector3(0,0,-2);
		// 검은배경 밑에 시작지점 보이도록
		if (customStr == null) {
			// A blank map has no exit until one is placed.
			endPointX = -1;
			endPointY = -1;
			// The blank map opens only (0,0) as '0' and fills every other cell with 'a' at 1 joule
			// each, so a 19x19 grid leaves maxJ - 360. Recycled tiles sit at the same indices as
			// before, so their Tile x and y still match.
			for(int i=0;i<mapWidth;i++) {
				for(int j=0;j< mapHeight;j++){
					if (i.Equals(0) && j.Equals(0)) {
						mapInfo[i, j] = '0';
					} else {
						mapInfo[i, j] = 'a';
						currentJ--;
					}
					if (tileObjs[i,j] == null) {
						tileObjs[i,j] = Instantiate(tile) as GameObject;
						tileObjs[i,j].transform.parent = mapGroup.transform;
						tileObjs[i,j].transform.localScale = tileScale;
						
						Tile tmpTile = tileObjs[i,j].GetComponent<Tile>();
						tmpTile.x = i;
						tmpTile.y = j;
						tmpTile.mgr = this;
					}
					tmpPos.x= i * width;
					tmpPos.y= j * width;
					tileObjs[i,j].transform.localPosition = tmpPos;
					sprite = tileObjs[i,j].GetComponent<UISprite>();
					sprite.spriteName = MazeUtil.CharToName(mapInfo[i,j]);
				}
			}
		} else {
			// 맵 생성하기
			char[] charArr = customStr.ToCharArray();
			
			// Cells are read in column-major order, so id maps to x = id / mapHeight and y = id %
			// mapHeight. An uppercase letter does not advance id; it puts a trap on the cell just
			// read at id - 1, so a trap letter has to follow a cell character. Every character,
			// traps included, is charged through CharToJ.
			char c;
			int x = 0;
			int y = 0;
			
			int id = 0;
			
			// 벽파기
			// 함정 덮기
			// 출구, 시작지점 바꾸기
			for (int i = 0; i < charArr.Length; i++) {
				c = charArr [i];
				currentJ -= MazeUtil.CharToJ(c);
				
				// 대문자 (함정)
				if (c >= 'A' && c <= 'Z') {
					// With mapHeight 19, a trap read right after cell id 20 lands on id 20, that
					// is x = 1, y = 1.
					x = (id-1) / mapHeight;
					y = (id-1) % mapHeight;
					tmpPos.x = x * width;
					tmpPos.y = y * width;
					// 트랩 타일 만들기
					if (trapObjs[x,y] == null) {
						trapObjs[x, y] = Instantiate(trapTile) as GameObject;
						trapObjs[x, y].transform.parent = mapGroup.transform;
						trapObjs[x, y].transform.localScale = tileScale;
						
						tmpPos.x = x * width;
						tmpPos.y = y * width;
						trapObjs[x, y].transform.localPosition = tmpPos;
					}
					
					trapInfo[x,y] = c;
					trapObjs[x,y].SetActive(true);
					
					// 스프라이트 설정
					sprite = trapObjs[x, y].GetComponent<UISprite>();
					sprite.spriteName = MazeUtil.CharToName(c);
					
				} else {
					// Newly created tiles get their parent and scale here; the Tile component
					// receives its coordinates and this manager just below, whether the tile is
					// new or recycled.
					x = id / mapHeight;
					y = id % mapHeight;
					mapInfo[x, y] = c;
					// 타일 만들기
					if (tileObjs[x,y] == null) {
						tileObjs[x,y] = Instantiate(tile) as GameObject;
						tileObjs[x,y].transform.parent = mapGroup.transform;
						tileObjs[x,y].transform.localScale = tileScale;
					} 
					tmpPos.x = x * width;
					tmpPos.y = y * width;
					
					tileObjs[x,y].transform.localPosition = tmpPos;
					
					// 스프라이트 설정
					sprite = tileObjs[x, y].GetComponent<UISprite>();
					sprite.spriteName = MazeUtil.CharToName(mapInfo[x,y]);
					
					// 타일에 좌표와 매니저 연결해주기
					Tile tmpTile = tileObjs[x, y].GetComponent<Tile>();
					tmpTile.mgr = this;
					tmpTile.x = x;
					tmpTile.y = y;
					
					// 상대값 처리
					tileObjs[x,y].transform.localPosition = tmpPos;
					sprite = tileObjs[x, y].GetComponent<UISprite>();
					
					// 엔드 포인트라면 바꿔주기
					if (c < '0') {
						// A character below '0' marks the exit. It is stored 15 higher, so '!'
						// (33) becomes '0' (48), and endPointX and endPointY move to this cell. A
						// string without such a character leaves them at their earlier values.
						sprite.spriteName = MazeUtil.CharToName((char) (c+15));
						mapInfo[x, y] = (char) (c + 15);
						tmpPos.x = x * width;
						tmpPos.y = y * width;
						endPointX = x;
						endPointY = y;
						endPoint.transform.localPosition = tmpPos;
					} else {
						sprite.spriteName = MazeUtil.CharToName(c);
					}
					
					id++;
				}
			}
		}

		// Recounts combos and redraws their boxes for the freshly built grid.
		CalcComboCount();

		jCostLabel.text = (maxJ-currentJ).ToString();

		// For a side of 19 the ratio is 1024 / 608 ≈ 1.684, and for 39 it is ≈ 0.82. The Map
		// position below uses integer division: 19/2 * -32 = -288 puts cell 9, the middle cell, at
		// the origin.
		widthRatio = 1024f / (32 * mapWidth);
		heightRatio = 1024f / (32 * mapHeight);

		// 맵 생성 후 px -1024, py -1024일 때 맵의 상하좌우 끝이 비어보이지 않도록.
		// => 맵크기 -512 ~ 512의 범위 => -512 + 16이 가장 작고, 512 - 16이 가장 큼.
		mapGroup.transform.localPosition = new Vector3(mapWidth/2 * -32, mapHeight/2 * -32, 0);

		// mapScale 스크립트는 픽셀단위와 단위 1의 비율을 돌려쓰는 방식을 가지고 있으며, 처음 픽셀 기반의 맵의 길이 / 전체 시야 픽셀 길이(1024)의 값을 곱하여
		// 1로 보이도록 나타내준다. 즉, 내가 봐줘야하는 전체 맵의 길이가 2048 pixel의 맵 길이일 때, 65536픽셀을 1로 표기하여 1이 보이도록 잡아준다.
		mapScale.localScale = new Vector3(1024f / (32 * mapWidth), 1024f / (32 * mapHeight), 1);
	}

	IEnumerator TouchInput () {
		while (true) {
			// Runs once per frame after Start or MakeRandomLevel starts it; two touches zoom and
			// one touch drags.
			if (isTouchMode) {
				touchCount = Input.touchCount;
				if (touchCount == 2) {
					TouchZoom ();
				} else if (touchCount == 1) {
					TouchDrag ();
				}
			}
			yield return null;
		}
	}
	
	void TouchDrag () {
		touch1 = Input.GetTouch (0);
		if (touch1.phase == TouchPhase.Moved) {
			
			Vector3 tmpMapPos = new Vector3 (touch1.deltaPosition.x, touch1.deltaPosition.y, 1);
			// touch.deltaPosition.x가 갖는 값 = 현재 촬영되는 ViewPort에 비례해서 생성됨. 즉, 하나의 아이폰5s 핸드폰이 보이는 폭 320에 대해서만 touch.deltaPosition이 계산되며
			// 우리가 만들어진 1024의 길이를 가진 카메라에 그 변화량을 키워주기 위하여 화면 폭에 대한 비율을 곱해주었다.
			tmpMapPos *= 3240f/Screen.width;
			
			tmpMapPos = camTr.localPosition - tmpMapPos;
			
			
			
			// The camera may move up to half the scaled map minus half the 1024-unit view. At side
			// 19 and scale 1.684, 16*19*1.684 - 512 ≈ 0, so the view cannot move; at double that
			// scale it can move ±512.
			tmpMapPos.x = Mathf.Clamp(tmpMapPos.x, -16 * mapWidth * mapScale.localScale.x  + 512, 16 * mapWidth * mapScale.localScale.x - 512);
			tmpMapPos.y = Mathf.Clamp(tmpMapPos.y, -16 * mapHeight * mapScale.localScale.y + 512, 16 * mapHeight * mapScale.localScale.y - 512);
			
			camTr.localPosition = tmpMapPos;
		}
	}

	/// <summary>
	/// Flips between touch (move) mode and edit mode; the label shows the mode just entered.
	/// </summary>
	void ModeSelect(GameObject btn) {
		if (touchOk) {
			isTouchMode = !isTouchMode;
			
			if (isTouchMode) {
				if (mgr.langCode.Equals("Korean")) {
					message = "맵 이동";
				} else {
					message = "Move\nMode";
				}
				btn.GetComponentInChildren<UILabel>().text = message;
				
			} else {
				if (mgr.langCode.Equals("Korean")) {
					message = "맵 수정";
				} else {
					message = "Edit\nMode";
				}
				btn.GetComponentInChildren<UILabel>().text = message;
			}
			StartCoroutine ("TouchDelay");
		}
	}

	/// <summary>
	/// Holds touchOk false until the next frame.
	/// </summary>
	IEnumerator TouchDelay () {
		touchOk = false;
		yield return null;
		touchOk = true;
	}

	void TouchZoom () {
		touch1 = Input.GetTouch (0);
		touch2 = Input.GetTouch (1);
		
		Vector3 tmpScale = Vector3.zero;
		
		// Both fingers must have moved more than √2 pixels this frame before the pinch is applied.
		if (touch1.deltaPosition.sqrMagnitude > 2f) {
			if (touch2.deltaPosition.sqrMagnitude > 2f) {
				Vector2 prevPos1 = touch1.position-touch1.deltaPosition;
				Vector2 prevPos2 = touch2.position-touch2.deltaPosition;
				float prevGap = (prevPos1-prevPos2).magnitude;
				float curGap = (touch1.position-touch2.position).magnitude;
				
				// 맵의 스케일 값 = 현재 화면 픽셀의 비율로 발생하는 크기값 + 현재 스케일 값
				// 줌을 당기면 스케일의 값 * (줌의 변화량)이 커지도록 발생
				// 전체 맵의 크기가 1024가 되면 ( i.e. mapScale 값이 1이 되면), 전체가 보이므로 확대/축소 연산을 하지 않도록 추가연산 가능.
				
				float gapDelta = (curGap - prevGap);
				// On a 1080-pixel-wide screen, fingers spreading 100 pixels further apart add 100
				// * 0.01 = 1.0 to the scale on both axes.
				tmpScale = mapScale.localScale + Vector3.one * gapDelta * 0.01f * 1080f / Screen.width;
				
				 // The scale stays between the whole-map fit ratio and 10.
				 tmpScale.x = Mathf.Clamp(tmpScale.x, widthRatio, 10);
				 tmpScale.y = Mathf.Clamp(tmpScale.y, heightRatio, 10);
				
				tmpScale.z = 1;
				
				mapScale.localScale = tmpScale;
				// This local tmpPos hides the field of the same name. The camera is re-clamped
				// because the allowed pan range shrinks as the scale drops.
				Vector3 tmpPos = camTr.localPosition;
				tmpPos.x = Mathf.Clamp(tmpPos.x, -16 * mapWidth * mapScale.localScale.x  + 512, 16 * mapWidth * mapScale.localScale.x - 512);
				tmpPos.y = Mathf.Clamp(tmpPos.y, -16 * mapHeight * mapScale.localScale.y + 512, 16 * mapHeight * mapScale.localScale.y - 512);
				camTr.localPosition = tmpPos;
			}
		}
	}

	/// <summary>
	/// In edit mode, while the button is held and not over an NGUI widget, a ray tests layer 8 up
	/// to 500 units away. A tile gets painted only when the hit differs from selectedTile, so
	/// dragging paints each tile once as the pointer enters it; releasing the button clears
	/// selectedTile.
	/// </summary>
	void Update () {
		if (!isTouchMode) {
			if (Input.GetMouseButton (0)) {
				if (UICamera.hoveredObject == null) {
					ray = Camera.main.ScreenPointToRay (Input.mousePosition);
					if (Physics.Raycast(ray, out hit, 500, 1 << 8)) {
						if (selectedTile == null || !hit.transform.Equals(selectedTile)) {
							if (hit.transform.CompareTag("Tile")) {
								Tile tmpTile = hit.transform.GetComponent<Tile>();
								selectedTile = hit.transform;
								// The hit object's own Tile.SetTile handles the paint.
								tmpTile.SetTile ();
							} 
						}
					}
				}
			}
			if (Input.GetMouseButtonUp (0)) {
				selectedTile = null;
			}
		}
	}



	string message;

	/// <summary>
	/// Clears selectedTile so the tile under a held pointer can be painted again with the new type.
	/// </summary>
	void SetTileType (GameObject btn) {
		if (touchOk) {
			selectedTile = null;
			string btnName = btn.name;
			currentTileType = MazeUtil.NameToChar(btnName);
			
			if (beforeSelTileType != null) {
				beforeSelTileType.Find("selBlack").gameObject.SetActive(false);
			}
			btn.transform.Find("selBlack").gameObject.SetActive(true);
			
			beforeSelTileType = btn.transform;
			
			// Choosing a type always switches to edit mode and relabels the mode button to match.
			isTouchMode = false;
			
			if (mgr.langCode.Equals("Korean")) {
				message = "수정\n모드";
			} else {
				message = "Edit\nMode";
			}
			modeBtnLabel.text = message;
			StartCoroutine ("TouchDelay");
		}
	}
	
	/// <summary>
	/// Shows zoomMapAmount cells across the 1024-unit view from the start corner, with the line
	/// overlay hidden; MoveMap then pans by moveMapAmount cells. Map carries the whole scale, as
	/// MoveMap and ZoomOut take it, so MapScale goes to 1.
	/// </summary>
	void Zoom() {
		isZoom = true;
		mapScale.localScale = Vector3.one;
		moveMapX = 0;
		moveMapY = 0;
		// With zoomMapAmount 20 this is 1024 / 640 = 1.6, so a cell spans 51.2 units. The position
		// -512 + 25.6 puts the centre of cell (0,0) half a scaled cell inside the view's
		// lower-left corner.
		zoomRatio = 1024f / (32 * zoomMapAmount);
		line.gameObject.SetActive(false);
		mapGroup.transform.localScale = new Vector3(zoomRatio, zoomRatio, 1);
		mapGroup.transform.localPosition = new Vector3(-512 + 16 * zoomRatio, -512 + 16 * zoomRatio, 0);
	}
	
	/// <summary>
	/// Pans only while zoomed. The button name picks the direction: "up" lowers the Map so higher
	/// rows come into view, and "right" shifts it left.
	/// </summary>
	void MoveMap (GameObject btn) {
		string curName = btn.name;
		// 수직으로
		int moveMapYAmount = mapHeight/moveMapAmount;
		// 수평으로
		int moveMapXAmount = mapWidth/moveMapAmount;
		
		// One step is moveMapAmount cells at zoom scale: 4 * 32 * 1.6 = 204.8 units.
		float moveStep = (32 * moveMapAmount * 1024f) / (32f * zoomMapAmount);
		
		if (isZoom) {
			
			Vector3 destPos = mapGroup.transform.localPosition;
			
			// 현재+1 < Y이동범위 -> 한칸 이동 -> 이동하면 +1 아니면 멈춤
			if (curName.Equals("up")) {
				if (moveMapY < moveMapYAmount) {
					moveMapY++;
					destPos.y -= moveStep;
				}
				// 현재-1 > 0 -> 한칸 이동 -> 이동하면 -1 아니면 멈춤 
			} else if (curName.Equals("down")) {
				if (moveMapY > 0) {
					moveMapY--; 
					destPos.y += moveStep;
				}
				// 0 < 현재-1 -> 한칸 이동 -> 이동하면 -1 아니면 멈춤 
			} else if (curName.Equals("left")) {
				if (moveMapX  > 0) {
					moveMapX--; 
					destPos.x += moveStep;
				}
				// 현재+1 <= X이동범위 -> 한칸 이동 -> 이동하면 +1 아니면 멈춤 
			} else if (curName.Equals("right")) {
				if (moveMapX < moveMapXAmount) {
					moveMapX++; 
					destPos.x -= moveStep;
				}
			}
			
			//비율만큼 계산하여 움직일 수 있도록
			
			
			destPos.x = Mathf.Clamp(destPos.x, 
			                        ((zoomMapAmount * 0.5f - mapWidth) * 32 + 16) * zoomRatio,  
			                        -512 + 16 * zoomRatio);
			// Both axes share these bounds. For a side of 39: ((10 - 39) * 32 + 16) * 1.6 =
			// -1459.2, which puts the centre of cell 38 at 38 * 51.2 - 1459.2 = 486.4, half a cell
			// inside the right edge; the upper bound -486.4 keeps cell 0 in the same place as Zoom
			// puts it.
			destPos.y = Mathf.Clamp(destPos.y, 
			                        ((zoomMapAmount * 0.5f - mapHeight) * 32 + 16) * zoomRatio,
			                        -512 + 16 * zoomRatio); 
			
			mapGroup.transform.localPosition = destPos;
		}
	}
	
	void ZoomOut(GameObject btn) {
		if (isZoom) {
			isZoom = false;
			if (mgr.langCode.Equals("Korean")) {
				message = "맵 확대";
			} else {
				message = "Zoom\nIn";
			}
			btn.GetComponentInChildren<UILabel>().text = message;
			
			line.gameObject.SetActive(true);
			
			//줌 해제시 기본적인 맵의 포지션과 스케일을 조정
			
			mapGroup.transform.localPosition = new Vector3(-512 + 16 * widthRatio, -512 + 16 * heightRatio, 0);
			// Map takes the per-axis fit scale again and MapScale keeps the 1 set by Zoom, so
			// after this round trip the fit scale sits on Map rather than on MapScale, where
			// SetNewMap puts it.
			mapGroup.transform.localScale = new Vector3(1024f/(32*mapWidth), 1024f/(32*mapHeight), 1);
			
		} else {
			if (mgr.langCode.Equals("Korean")) {
				message = "맵 축소";
			} else {
				message = "Zoom\nOut";
			}
			btn.GetComponentInChildren<UILabel>().text = message;
			
			
			// The button now reads "Zoom Out" because Zoom is about to run.
			Zoom();
		}
	}
	
	// 타일 배치할 때 맵 및 위치 변경
	// 화면 속의 인풋에 있어서 화면을 터치함
	// 움직이지 않았고 유효한 위치라면 위치의 정보를 바꿈.
	public void SetTile (Tile tmpTile) {
		// Applies currentTileType to cell (x, y), checking the budget and combo rules, then
		// updates combos and the cost label.
		int x = tmpTile.x;
		int y = tmpTile.y;

		// The start cell rejects any type above '9', which covers every trap and letter tile.
		if (x.Equals(0) && y.Equals(0) && currentTileType > '9') {
			return;
		}

		// The exit marker never changes mapInfo and costs nothing. It moves only onto cells whose
		// value lies in ['0', 'A'), and CheckMap still refuses it at (0,0).
		if (currentTileType < '0') {
			// 벽인 위치에만 출구가 될 수 있도록.
			if (mapInfo[x, y] >= '0' && mapInfo[x, y] < 'A') {
				// 현재 끝지점
				endPointX = x;
				endPointY = y;
				tmpPos.x = x * width;
				tmpPos.y = y * width;
				endPoint.transform.localPosition = tmpPos;
			}
		} else {
			UISprite sprite = null;
			
			// 함정 설치시
			if (currentTileType >= 'A' && currentTileType <= 'Z') {
				
				// Traps go only on cells below 'A'. Placing the same trap again removes it and
				// refunds its cost.
				if (mapInfo[x,y] < 'A') {
					// 같은 타일이면 지우기
					if (trapInfo[x,y].Equals(currentTileType)) {
						trapInfo[x,y] = '0';
						trapObjs[x,y].SetActive(false);
						currentJ += MazeUtil.CharToJ(currentTileType);
					} else {
						// For a 25-wide map (limit 3) with curComboCount 2, a trap touching two
						// other traps would reach 4 and is refused.
						int comboNum = IsComboPos(x, y);
						if (comboNum > 0) {

							if (comboNum + curComboCount <= comboLimit) {
								// 비용이 남는지 체크
								if (currentJ - MazeUtil.CharToJ(currentTileType) >= 0) {
									// 트랩 타일 만들기
									if (trapObjs[x,y] == null) {
										trapObjs[x, y] = Instantiate(trapTile) as GameObject;
										trapObjs[x, y].transform.parent = mapGroup.transform;
										trapObjs[x, y].transform.localScale = tileScale;
										
										tmpPos.x = x * width;
										tmpPos.y = y * width;
										trapObjs[x, y].transform.localPosition = tmpPos;
									}
									
									trapObjs[x,y].SetActive(true);
									// Swapping one trap for another refunds the old one. The
									// budget check above uses currentJ from before that refund.
									if (!trapInfo[x,y].Equals('0')) {
										currentJ += MazeUtil.CharToJ(trapInfo[x,y]);
									}
									// 스프라이트 설정
									sprite = trapObjs[x, y].GetComponent<UISprite>();
									
									// 타일 정보에 함정 담기
									trapInfo[x,y] = currentTileType;
									currentJ -= MazeUtil.CharToJ(currentTileType);
								} else {
									// 경고 메시지

									if (mgr.langCode.Equals("Korean")) {
										message = "맵 비용 제한이 "+maxJ+"줄 입니다.";
									} else {
										message = "Map cost limit is "+maxJ+"J";
									}
									StopCoroutine("ShowAlert");
									StartCoroutine ("ShowAlert", message);
								}

							} else {
								// 경고 메시지

								if (mgr.langCode.Equals("Korean")) {
									message = "콤보가 너무 많습니다! 최대 콤보 수 : " + comboLimit;
								} else {
									message = "Too much Combo! Max combo count : " + comboLimit;
								}

								StopCoroutine("ShowAlert");
								StartCoroutine ("ShowAlert", message);
							}
						} else {
							// 비용이 남는지 체크
							if (currentJ - MazeUtil.CharToJ(currentTileType) >= 0) {
								// 트랩 타일 만들기
								if (trapObjs[x,y] == null) {
									trapObjs[x, y] = Instantiate(trapTile) as GameObject;
									trapObjs[x, y].transform.parent = mapGroup.transform;
									trapObjs[x, y].transform.localScale = tileScale;
									
									tmpPos.x = x * width;
									tmpPos.y = y * width;
									trapObjs[x, y].transform.localPosition = tmpPos;
								}
								
								trapObjs[x,y].SetActive(true);
								if (!trapInfo[x,y].Equals('0')) {
									currentJ += MazeUtil.CharToJ(trapInfo[x,y]);
								}
								// 스프라이트 설정
								sprite = trapObjs[x, y].GetComponent<UISprite>();
								
								// 타일 정보에 함정 담기
								trapInfo[x,y] = currentTileType;
								currentJ -= MazeUtil.CharToJ(currentTileType);
							} else {
								// 경고 메시지
								if (mgr.langCode.Equals("Korean")) {
									message = "맵 비용 제한이 "+maxJ+"줄 입니다.";
								} else {
									message = "Map cost limit is "+maxJ+"J";
								}
								StopCoroutine("ShowAlert");
								StartCoroutine ("ShowAlert", message);
							}
						}
					}
				}
			} else {
				
				// The refund for the tile being replaced is counted before comparing. With
				// currentJ 10, an old tile worth 3 and a new one worth 15, the result is 10 + 3 -
				// 15 = -2, so the change is refused.
				if (currentJ + MazeUtil.CharToJ(mapInfo[x,y]) - MazeUtil.CharToJ(currentTileType) >= 0) {
					// Tiles at or above 'a' are placed only on cells without a trap; the request
					// is otherwise ignored with no alert.
					if (currentTileType >= 'a') {
						if (trapInfo[x,y].Equals('0')) {
							currentJ += MazeUtil.CharToJ(mapInfo[x,y]);
							currentJ -= MazeUtil.CharToJ(currentTileType);
							mapInfo[x,y] = currentTileType;
							sprite = tileObjs[x, y].GetComponent<UISprite>();
						}
					} else {
						currentJ += MazeUtil.CharToJ(mapInfo[x,y]);
						currentJ -= MazeUtil.CharToJ(currentTileType);
						mapInfo[x,y] = currentTileType;
						sprite = tileObjs[x, y].GetComponent<UISprite>();
					}
				} else {
					
					if (mgr.langCode.Equals("Korean")) {
						message = "맵 비용 제한이 "+maxJ+"줄 입니다.";
					} else {
						message = "Map cost limit is "+maxJ+"J";
					}
					StopCoroutine("ShowAlert");
					StartCoroutine ("ShowAlert", message);
				}				
			}
			
			// sprite is set only when a change was applied. For traps it belongs to the trap
			// object, and removing a trap leaves it null.
			if (sprite != null) {
				sprite.spriteName = MazeUtil.CharToName(currentTileType);
			}			
		}

		// Runs after every call, including refused ones, so the combo boxes always match trapInfo.
		CalcComboCount();

		jCostLabel.text = (maxJ-currentJ).ToString();
	}
	
	// 맵의 정보를 전달하여 달성할 수 있는 게임인지 확인하기
	public int CheckMap() {
		
		// 첫칸 오류
		if (mapInfo[0,0] >= 'A') {
			// Returns the first failure found: 1 if the start cell is at or above 'A', 2 if the
			// exit is unset, at the origin or on a cell at or above 'a', 3 if the map name is
			// empty, 4 if combos exceed comboLimit, and 0 when the map passes.
			return 1;
		}
		
		// 출구 설정 오류
		if (endPointX < 0 || endPointY < 0) {
			return 2;
		} 
		
		if (endPointX == 0 && endPointY == 0) {
			return 2;
		}
		
		if (mapInfo[endPointX, endPointY] >= 'a') {
			return 2;
		}
		
		if (stageNumLabel.text.Equals(string.Empty)) {
			return 3;
		}

		CalcComboCount();

		if (curComboCount > comboLimit) {
			return 4;
		}

		return 0;
	}
	
	void TestMap() {
		// 조건에 성립할 경우 play씬으로 들어가서 테스팅 시작.
		
		int errorCode = CheckMap();
		
		if (errorCode == 0) {
			// SaveMap runs before the map is handed over, and it calls
			// Application.LoadLevel("MakeSelect") itself whenever both sides exceed 18.
			SaveMap();

			// 함정 위치랑 붙여서 다시 마무리..
			mgr.gameMode = Manager.GameMode.MAKE;
			
			mgr.mapName = stageNumLabel.text;
			
			StringBuilder tmpSb = new StringBuilder();
			
			// Writes cells in the same column-major order that SetNewMap reads. The exit cell is
			// written 15 lower with no trap letter, for example '0' becomes '!'. Any other cell
			// below '0' is written 15 higher, and a trap letter follows its cell.
			for (int j = 0; j < mapWidth; j++) {
				for (int k = 0; k < mapHeight; k++) {
					
					if (endPointX.Equals(j) && endPointY.Equals(k)) {
						tmpSb.Append((char) (mapInfo[j,k] - 15));
					} else {
						if (mapInfo[j,k] < '0') {
							tmpSb.Append((char) (mapInfo[j,k] + 15));
						} else {
							tmpSb.Append(mapInfo[j,k]);
							
							if (!trapInfo[j,k].Equals('0')) {
								tmpSb.Append(trapInfo[j,k]);
							}
						}
					}
				}
			}
			
			// These Manager fields are what Start reads back: a positive mapSizeLevel there
			// rebuilds this grid from mapStr.
			mgr.mapCost = maxJ - currentJ;
			mgr.mapStr = tmpSb.ToString();
			mgr.mapSizeLevel = int.Parse(SizeToLevel(mapWidth));
			
			mgr.mapWidth = mapWidth;
			mgr.mapHeight = mapHeight;
			
			Application.LoadLevel ("Play");
		} else {
			string message = string.Empty;
			switch (errorCode) {
			case 1:

				if (mgr.langCode.Equals("Korean")) {
					message = "시작 지점이 잘못되었습니다.";
				} else {
					message = "StartPoint is invalid.";
				}
				break;
			case 2:

				if (mgr.langCode.Equals("Korean")) {
					message = "출구가 지정되지 않았습니다.";
				} else {
					message = "Endpoint is not set";
				}
				break;
			case 3:

				if (mgr.langCode.Equals("Korean")) {
					message = "맵 이름이 없습니다.";
				} else {
					message = "Mapname is empty";
				}

				break;
			case 4:
				if (mgr.langCode.Equals("Korean")) {
					message = "콤보가 너무 많습니다! 최대 콤보 수 : " + comboLimit;
				} else {
					message = "Too much Combo! Max combo count : " + comboLimit;
				}
				break;
			default:
				break;
			}
			StopCoroutine("ShowAlert");
			StartCoroutine ("ShowAlert", message);
		}
	}

	/// <summary>
	/// Shows the text for one second; callers stop an earlier run first so the hide is not cut
	/// short.
	/// </summary>
	IEnumerator ShowAlert (string alertStr) {
		alert.SetActive (true);
		alert.GetComponentInChildren<UILabel> ().text = alertStr;
		yield return new WaitForSeconds(1);
		alert.SetActive (false);
	}
	
	void SaveMap() {
		// 맵이 정상일 경우
		if (mapWidth > 18 && mapHeight > 18) {
			
			// Builds "slot/seq/name/level/cells", with cells encoded just as in TestMap, and
			// writes it to makeMapInfo.dat.
			StringBuilder tmpSb = new StringBuilder();

			// 인덱스(064)가 생긴 시간/맵 숫자(7)/이름(맵비밀번호)/(사이즈 n)$(맵 문자열) 
			tmpSb.Append(mgr.mapSlotNum);
			tmpSb.Append("/");
			tmpSb.Append(mgr.mapSeq);
			tmpSb.Append("/");
			tmpSb.Append(stageNumLabel.text);
			
			tmpSb.Append("/");
			
			tmpSb.Append (SizeToLevel(mapWidth));
			tmpSb.Append ("/");

			// 맵 만들기
			for (int j = 0; j < mapWidth; j++) {
				for (int k = 0; k < mapHeight; k++) {

					if (endPointX.Equals(j) && endPointY.Equals(k)) {
						tmpSb.Append((char) (mapInfo[j,k] - 15));
					} else {
						if (mapInfo[j,k] < '0') {
							tmpSb.Append((char) (mapInfo[j,k] + 15));
						} else {
							tmpSb.Append(mapInfo[j,k]);
							
							if (!trapInfo[j,k].Equals('0')) {
								tmpSb.Append(trapInfo[j,k]);
							}
						}
					}
				}
			}
			
			fileMgr.WriteStringToFile(tmpSb.ToString(), "makeMapInfo.dat", false);

			Application.LoadLevel("MakeSelect");
		}	

	}
	
	//랜덤맵을 만들었을 때 스트링 값을 받아 화면에 맵을 재생성시키는 부분.
	public void ShowRandomMap(int mapWidthp, int mapHeightp, string randomMapStr) {
		// Takes half sizes and rebuilds from a string with exactly one character per cell and no
		// trap letters; trapInfo and trapObjs are left untouched. Every entry of the old tileObjs
		// must be non-null, because each one is deactivated without a check.
		UISprite sprite = null;
		
		char[] charArr = randomMapStr.ToCharArray ();
		Debug.Log (charArr.Length);
		
		// 반씩 줄인 것을 다시 2배만큼 가로세로로 늘려짐.					
		mapWidth = mapWidthp;
		mapHeight = mapHeightp;
		// A half size of 10 becomes 2 * 10 - 1 = 19.
		mapWidth = mapWidth * 2 - 1;
		mapHeight = mapHeight * 2 - 1;
		
		char c;
		
		GameObject[,] prevTileObjs = tileObjs;
		
		mapInfo = new char[mapWidth, mapHeight];
		
		tileObjs = new GameObject[mapWidth, mapHeight];
		int prevLengthX = prevTileObjs.GetLength(0);
		int prevLengthY = prevTileObjs.GetLength(1);
		Debug.Log ("prev : " + prevLengthX +"," + prevLengthY);
		
		for (int i=0 ; i<prevLengthX ; i++) {
			for (int j=0 ; j<prevLengthY ; j++) {
				prevTileObjs[i,j].SetActive(false);
			}
		}
		
		for (int i=0 ; i<Mathf.Min(prevLengthX, mapWidth) ; i++) {
			for (int j=0 ; j<Mathf.Min (prevLengthY, mapHeight) ; j++) {
				tileObjs[i,j] = prevTileObjs[i,j];

				tileObjs[i,j].SetActive(true);
			}
		}
		
		// 랜덤 생성
		// 기본 세팅후 -> 공간 파고들기 -> 함정 파고들기
		for(int i=0;i<mapWidth;i++) {
			for(int j=0;j< mapHeight;j++){
				// '1' ~ : 공간			
				c = charArr[i*mapHeight+j];
				// Cell (i, j) reads character i * mapHeight + j, the same column-major order
				// SetNewMap uses.
				mapInfo[i, j] = c;
				
				if (tileObjs[i,j] == null) {
					tileObjs[i,j] = Instantiate(tile) as GameObject;
					tileObjs[i,j].transform.parent = mapGroup.transform;
					tileObjs[i,j].transform.localScale = tileScale;
					
					Tile tmpTile = tileObjs[i,j].GetComponent<Tile>();
					tmpTile.x = i;
					tmpTile.y = j;
					tmpTile.mgr = this;
				}
				tmpPos.x= i * width;
				tmpPos.y= j * width;
				tileObjs[i,j].transform.localPosition = tmpPos;
				sprite = tileObjs[i,j].GetComponent<UISprite>();
				sprite.spriteName = MazeUtil.CharToName(mapInfo[i,j]);
				
				if (c < '0') {
					// Exit characters are stored here as read, without the +15 shift that
					// SetNewMap applies.
					tmpPos.x = i * width;
					tmpPos.y = j * width;
					endPointX = i;
					endPointY = j;
					endPoint.transform.localPosition = tmpPos;
				}
			}
		}
		
		//mapWidth 재계산하여 widthRatio, heightRatio를 다시 재계산해줌.
		widthRatio = 1024f / (32 * mapWidth);
		heightRatio = 1024f / (32 * mapHeight);
		
		mapGroup.transform.localPosition = new Vector3(mapWidth/2 * -32, mapHeight/2 * -32, 0);

		mapScale.localScale = new Vector3(1024f / (32 * mapWidth), 1024f / (32 * mapHeight), 1);
		
		moveMapX = 0;
		moveMapY = 0;
	}
	
	/// <summary>
	/// Takes the last line of mapInfo.dat that contains the current label text anywhere. The line
	/// is split on '/', giving the map name in field 0 and the map string in field 1.
	/// </summary>
	void LoadMap() {
		List<string> ret = fileMgr.ReadStringFromFile ("mapInfo.dat");
		string str = string.Empty;
		
		// 전체 문자열 가져오기
		if (ret != null) {
			for (int i=0 ; i<ret.Count ; i++) {
				if (ret[i].Contains(stageNumLabel.text)) {
					str = ret[i];
				}
			}
		}
		
		string[] mapArr = str.Split(new Char[] {'/'});
		string mapStr = mapArr[1];

		// The line holds what SetNewMap reads, so it is shown the same way: traps on the cell
		// before them and the exit shifted back by 15. Trap letters take no cell, so the size is
		// the square root of the cell count.
		int cellCount = 0;
		for (int i=0 ; i<mapStr.Length ; i++) {
			if (mapStr[i] < 'A' || mapStr[i] > 'Z') {
				cellCount++;
			}
		}
		// 361 non-trap characters, for example, give a side of 19.
		int size = Mathf.RoundToInt(Mathf.Sqrt(cellCount));
		mgr.mapName = mapArr[0];
		SetNewMap(size, size, false, mapStr);
	}
	
	void GoMain() {
		
		Application.LoadLevel("Main");
	}
	
	/// <summary>
	/// Returns from a type list to the category chooser, hiding whichever list was open.
	/// </summary>
	void GoTileTypeSelect() {
		tileTypeSelect.SetActive(true);
		if (currentTileTypeList != null) {
			currentTileTypeList.SetActive(false);
		}
		tileTypeList.SetActive(false);
	}
	
	/// <summary>
	/// Opens the child of TileTypeList whose name matches the clicked category button.
	/// </summary>
	void GoTileSelectList(GameObject btn) {
		string btnName = btn.name;
		
		tileTypeSelect.SetActive(false);
		tileTypeList.SetActive(true);
		
		currentTileTypeList = tileTypeList.transform.Find(btnName).gameObject;
		currentTileTypeList.SetActive(true);
	}

	/// <summary>
	/// sel is a size name from the popup. A refused size leaves the size fields and both flags
	/// unchanged.
	/// </summary>
	void OnSelectionChange(string sel) {
		if (AbleMapSize(sel)) {
			
			if (sel.Equals ("Easy")) {
				currentWidth = 19;
				currentHeight = 19;
			} else if (sel.Equals ("Normal")) {
				currentWidth = 25;
				currentHeight = 25;
			} else if (sel.Equals ("Hard")) {
				currentWidth = 31;
				currentHeight = 31;
			} else if (sel.Equals ("Ultimate")) {
				currentWidth = 39;
				currentHeight = 39;
			}
			
			Debug.Log (sizeSelButtonClick);
			// The first accepted selection never builds a map, and later ones build a blank map
			// only when sizeSelButtonClick shows the change came from a user click.
			if (!popListFirst &&  sizeSelButtonClick) {
				// 새로 제작하는 맵
				SetNewMap (currentWidth, currentHeight, false, null);
			}
			sizeSelButtonClick = true;

			popListFirst = false;
		}
	}

	/// <summary>
	/// True until the first accepted OnSelectionChange.
	/// </summary>
	bool popListFirst = true;

	void PopListClick() {
		sizeSelButtonClick = true;
	}

	/// <summary>
	/// Uses the size last accepted by OnSelectionChange.
	/// </summary>
	void MakeRandomMapFunc () {
		SetNewMap (currentWidth, currentHeight, true, null);

	}

	void OpenHelp () {
		helpPanel.SetActive(true);
	}

	void CloseHelp () {
		helpPanel.SetActive(false);
	}
	
}
