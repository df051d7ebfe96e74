using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Data shared by every scene. Manager fills it from the login reply; the lists start empty so
/// the scenes also work before login.
/// </summary>
public static class GameData {
	
	// 싱글 스테이지 맵 문자열 (index = 스테이지 번호 - 1)
	public static List<string> SingleData = new List<string>();
	// 싱글 기록 : "stageNum", "recordTime" (초, "0.000")
	public static List<Hashtable> SingleRecordList = new List<Hashtable>();
	// 맵 슬롯 : "slotNum", "mapSeq", "mapLevel", "mapName" (빈 슬롯은 mapLevel "")
	public static List<Hashtable> MapSlotList = new List<Hashtable>();
	
	// 사용자 맵 탭 : "seq"(int), "makeNickname", "mapName", "mapLevel"(string)
	public static List<Hashtable> NewTabList = new List<Hashtable>();
	public static List<Hashtable> PopularTabList = new List<Hashtable>();
	public static List<Hashtable> DifficultTabList = new List<Hashtable>();
	public static List<Hashtable> RecentTabList = new List<Hashtable>();
	// 친구 : "friendNickname", "mapCnt"(int)
	public static List<Hashtable> FriendTabList = new List<Hashtable>();
	// 친구의 맵 : 탭과 같은 형식
	public static List<Hashtable> FriendMapTabList = new List<Hashtable>();
	
	public static int joule;				// 보유 조울
	public static int totalJoule;			// 누적 조울 (경험치)
	public static int tokenCnt;				// 토큰 수
	public static int mapSlotCnt;			// 맵 슬롯 수
	public static int myMapCnt;				// 내가 만든 맵 수
	public static int totalMyMapCnt;		// 지금까지 만든 맵 수 (업적)
	public static int mapClearCnt;			// 사용자 맵 클리어 수 (업적)
	public static int friendCnt;			// 친구 추가 수 (업적)
	public static int tutoNum;				// 튜토리얼 단계 : 0 처음, 1 싱글 완료, 2 만들기 완료
	public static int review;				// 리뷰 창을 보였는지
	public static bool purchaseFlag;		// 구매한 적 있음 (광고 없음)
	public static bool purchaseOfFlag;		// 구매 검증 중
	
	public static int mapCodeLength = 19*19;	// 가장 작은 맵 문자열 길이
}
