/*
 * Runs the single-player stage selection screen. Start marks the shared Manager as SINGLE mode,
 * loads prefabs, starts the touch coroutine, then builds the list. SetSingleList makes one group
 * of 18 buttons per page, stacked 1920 units apart, and unlocks stages that have records plus the
 * next one. It also sets groupCount and remain, which TouchDrag uses to clamp vertical scrolling.
 * Buttons target this object with their messages; SelSingleStage and Play write stage details into
 * Manager and load the Play scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using EncryptLibrary;

public class SingleManager : MonoBehaviour
{

		FileReadWrite fileMgr;
		GameObject btn;					//싱글스테이지 선택 버튼
		GameObject btnObj;
		Transform singleList;
		Manager mgr;
	
		List<string> singleData;		//싱글스테이지 맵 데이터
		GameObject singleGroup;
		Transform stagePanel;
		int firstY = 850;				//최초의 Y값
		int touchCount;
		Touch touch1;
		
		/// <summary>
		/// Set by SetSingleList and read by TouchDrag's scroll limit.
		/// </summary>
		public int groupCount;
		public int remain;

		void Start ()
		{
				mgr = FindObjectOfType<Manager> ();
				mgr.GetComponent<AudioSource> ().enabled = true;
				mgr.gameMode = Manager.GameMode.SINGLE;

				fileMgr = new FileReadWrite ();
				btn = Resources.Load ("Prefabs/SingleSelButton") as GameObject;
				singleList = GameObject.Find ("SingleList").transform;
				stagePanel = GameObject.Find ("stagePanel").transform;
				singleGroup = Resources.Load ("Prefabs/singleGroup") as GameObject;

				StartCoroutine (TouchInput ());

				SetSingleList ();
		}

		IEnumerator TouchInput ()
		{
				while (true) {
						touchCount = Input.touchCount;

						// Only one-finger touches scroll the list; multi-touch is ignored.
						if (touchCount == 1)
								TouchDrag ();

						yield return null;
				}
		}

		int StarNum (float sec)
		{
				return 0;
		}

		void TouchDrag ()
		{
				touch1 = Input.GetTouch (0);

				if (touch1.phase.Equals (TouchPhase.Moved)) {
						Vector3 sum = new Vector3 (touch1.deltaPosition.x, touch1.deltaPosition.y, 1);
						// A 1080-wide screen gives 5, 1440 gives 3.75.
						sum *= (5400f / Screen.width);		//1080기준을 맞추기 위한 수치

						// Horizontal and depth movement are dropped, so the panel scrolls only
						// vertically.
						sum.x = 0;
						sum.z = 0;

						sum = stagePanel.localPosition + sum;
						// For example, with 20 stages groupCount is 2 and remain is 5, so minY =
						// -1920 - 320 + 1600 = -640 and y is clamped to [-640, 0].
						int minY = (-1920 * (groupCount - 1) - 320) + remain * 320;

						sum.y = Mathf.Clamp (sum.y, minY, 0);

						stagePanel.localPosition = sum;
				}
		}

		//메뉴버튼에 싱글스테이지 갯수만큼 버튼 생성




		void SetSingleList ()
		{
				singleData = GameData.SingleData;//내려받은 싱글 스테이지 데이터
				List<Hashtable> tmpList = GameData.SingleRecordList;

				// For example, 37 stages give ceil(2.06) = 3 groups.
				groupCount = Mathf.CeilToInt (singleData.Count / 18f);

				List<GameObject> groupGo = new List<GameObject> ();
				for (int i = 0; i < groupCount; i++) {
						GameObject tmpGroup = Instantiate (singleGroup) as GameObject;

						tmpGroup.transform.parent = stagePanel;

						tmpGroup.transform.localPosition = new Vector3 (0, 1920 * i, 0);
						tmpGroup.transform.localScale = Vector3.one;

						groupGo.Add (tmpGroup);

						// Each group prefab needs children named "1" to "18". They are renamed to
						// global stage numbers (in group 1, child "5" becomes "23") and hidden
						// until a stage fills them.
						for (int j = 1; j < 19; j++) {
								Transform tmpChild = tmpGroup.transform.Find ("" + j);
								tmpChild.name = (j + (i * 18)).ToString ();
								tmpChild.gameObject.SetActive (false);
						}
				}



				for (int i = 0; i < singleData.Count; i++) {
						int groupPos = i / 18;
						// This works out to i + 1. For example, i = 20 is in group 1, button "21",
						// which can be found thanks to the renaming above.
						string curStageName = ((i % 18) + (groupPos * 18) + 1).ToString ();

#region                                                  
						int tmpStarCount = 0;

						GameObject selButton = groupGo [groupPos].transform.Find (curStageName).gameObject;
						selButton.SetActive (true);
						selButton.GetComponentInChildren<UILabel> ().text = curStageName;
						selButton.GetComponentInChildren<UILabel> ().color = Color.gray;

						// A stage with a record is enabled only if it earns at least one star. The
						// stage right after the last record is enabled with the disabled icon.
						// Later stages stay gray and keep the prefab's collider state.
						if (tmpList.Count > i) {
								float tmpRecord = float.Parse (tmpList [i] ["recordTime"].ToString ());
								tmpStarCount = MazeUtil.CalcStarCount (i / 100 + 1, tmpRecord);

								if (tmpStarCount > 0) {
										selButton.GetComponent<BoxCollider> ().enabled = true;
										selButton.GetComponentInChildren<UISprite> ().spriteName = "Stage_Icon_" + tmpStarCount;
										selButton.GetComponentInChildren<UISprite> ().color = Color.white;
										selButton.GetComponentInChildren<UILabel> ().color = Color.white;
								}

						} else if (tmpList.Count == i) {
								selButton.GetComponent<BoxCollider> ().enabled = true;
								selButton.GetComponentInChildren<UISprite> ().spriteName = "Stage_Icon_Disable";
								selButton.GetComponentInChildren<UISprite> ().color = Color.white;
								selButton.GetComponentInChildren<UILabel> ().color = Color.white;
						}

						selButton.GetComponent<UIButtonMessage> ().target = gameObject;
						selButton.name = curStageName;
#endregion

				}

				// Counts empty rows of three on the last page. For example, 20 stages: 20 % 18 =
				// 2, +1 = 3, ceil(3/3) = 1, 6 - 1 = 5.
				remain = singleData.Count % 18;
				remain++;
				remain = Mathf.CeilToInt (remain / 3f);
				remain = 6 - remain;

				Debug.Log ("==" + tmpList.Count);
				// Integer division picks the row of the recorded count; for example, 7 records
				// give 2 rows, so y = -620.
				stagePanel.localPosition = new Vector3 (0, (tmpList.Count / 3) * (-310), 0);
		}


		//싱글스테이지 플레이
		void Play (GameObject paramObj)
		{
				mgr.gameMode = Manager.GameMode.SINGLE;
				mgr.stageNum = paramObj.GetComponentInChildren<UILabel> ().text;
				Application.LoadLevel ("Play");
		}

		//스테이지 선택 
		void SelSingleStage (GameObject btn)
		{
				mgr.stageNum = btn.name;
				mgr.mapName = btn.name;

				int mapSizeLevel = 0;
				// Button names hold global stage numbers. Stages 1–100 map to size level 1, and so
				// on in steps of 100; anything above 400 keeps level 0.
				int curStageNum = int.Parse (btn.name);

				if (curStageNum <= 100)
						mapSizeLevel = 1;
				else if (curStageNum <= 200)
						mapSizeLevel = 2;
				else if (curStageNum <= 300)
						mapSizeLevel = 3;
				else if (curStageNum <= 400)
						mapSizeLevel = 4;

				mgr.mapSizeLevel = mapSizeLevel;

				mgr.gameMode = Manager.GameMode.SINGLE;

				// Names start at 1, so name - 1 is the index into singleData.
				mgr.mapStr = singleData [int.Parse (btn.name) - 1];

				Application.LoadLevel ("Play");
		}

		//메인화면으로
		void GoMain ()
		{
				Application.LoadLevel ("Main");
		}
}
