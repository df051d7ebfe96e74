/*
 * Static helpers for 20 by 20 tile maps: bounds checks, conversion between tile names, map
 * characters and per-character numbers, and scoring from experience and clear time.
 */
using UnityEngine;

public class MazeUtil {

	public static int tileCount = 20; // 타일의 한가로 세로의 개수. 한번에 생성되는 맵의 크기 = 20 * 20

	/// <summary>
	/// Ascending experience thresholds; XpToGrade returns the index of the first one above the
	/// given value.
	/// </summary>
	public static int[] gradeInt = new int[]{1050, 1763, 3676, 6791, 11106, 16621, 23338, 31255, 40373, 50692, 62212, 74932, 88853, 103975, 120298, 137821, 156545, 176470, 197596, 219922, 243450, 268178, 294106, 321236, 349566, 379097, 409829, 441761, 474895, 509229, 544763, 8639606, 13583400, 21600000, 33000000, 49782450};
	
	public static bool IsValidPos(int x, int y)
	{
	    if (x < 0 || x > tileCount - 1 || y < 0 || y > tileCount - 1)
	        return false;
	 
	    return true;
	}

	public static char NameToChar(string tileName){ // 타일의 이름을 받아 그것에 해당하는 맵정보 문자로 변환하는 메서드
		
		// Names not listed fall back to '0', the road character.
		char tileChar = '0';
		if(tileName.Equals("brick")){
			tileChar = 'a';
		}
		else if(tileName.Equals("metalWall")){
			tileChar = 'b';
		}
		else if(tileName.Equals("road")){
			tileChar = '0';
		}
		else if(tileName.Equals("iceRoad")){
			tileChar = '1';
		}
		else if(tileName.Equals("napalm")){
			tileChar = 'A';
		}
		else if(tileName.Equals("cobweb")){
			tileChar = 'B';
		}
		else if(tileName.Equals("marsh")){
			tileChar = 'C';
		}
		else if(tileName.Equals("fish")){
			tileChar = 'D';
		}
		else if(tileName.Equals("pepper")){
			tileChar = 'E';
		}
		else if(tileName.Equals("endPoint")){
			tileChar = '/';
		}
		return tileChar;
	}

	public static string CharToName(char tileType){ // 맵정보 문자를 받아 그에 해당하는 타일의 이름으로 변환
		string tileName = null;
		
		// Characters below '0' are shifted up by 15, so '!' (33) reads as '0' (48); characters
		// with no case, including '/' after the shift, return null.
		if(tileType < '0'){
			tileType += (char)15;
		}
		
		switch(tileType){
		case 'a':
			// The names for 'a', 'b' and '1' carry a 0 suffix, unlike the names NameToChar
			// accepts.
			tileName = "brick0";
			break;
		case 'b':
			tileName = "metalWall0";
			break;
		case '0':
			tileName = "road";
			break;
		case '1':
			tileName = "iceRoad0";
			break;
		case 'A':
			tileName = "napalm";
			break;
		case 'B':
			tileName = "cobweb";
			break;
		case 'C':
			tileName = "marsh";
			break;
		case 'D':
			tileName = "fish";
			break;
		case 'E':
			tileName = "pepper";
			break;
		}
		return tileName;
	}
	
	public static int CharToJ(char tileType){ // 맵정보 문자를 받아 그에 해당하는 수치로 변환
		// Unlisted characters give 0, the same as road; 'b' and 'D' share 100.
		switch(tileType){
		case 'a':
			return 1;
		case 'b':
			return 100;
		case '0':
			return 0;
		case '1':
			return 5;
		case 'A':
			return 300;
		case 'B':
			return 30;
		case 'C':
			return 50;
		case 'D':
			return 100;
		case 'E':
			return 10;
		default:
			return 0;
		}
	}
	
	public static string XpToGrade(int xp) {			// 경험치별 레벨
		string grade = null;
		// Example: xp 2000 is not below 1050 or 1763 but is below 3676, giving "2"; xp at or above
		// the last entry leaves grade null.
		for( int i=0; i<gradeInt.Length; i++ ) {
			if( xp < gradeInt[i] ) {
				grade = i.ToString();
				break;
			}
		}
		// With purchaseFlag set, grades 4 to 30 get a "c" suffix.
		if( GameData.purchaseFlag && grade != null && (int.Parse(grade) >= 4 && int.Parse(grade) <=30) ) {
			grade = grade + "c";
		}
		
		return grade;
	}
	
	public static int CalcStarCount(int mapLevel, float clearTime) {	// 스타 카운트 계산하기
		int starCount = 0;
		
		// Levels 1 and 2 give three stars under 35 seconds and two under 40, level 3 uses 40 and
		// 50, and other levels 50 and 60; anything slower earns one star.
		if( mapLevel == 1 || mapLevel == 2 ) {
			if( clearTime < 35.0f ) {
				starCount = 3;
			}
			else if( clearTime < 40.0f ) {
				starCount = 2;
			}
			else {
				starCount = 1;
			}
		}
		else if( mapLevel == 3 ) {
			if( clearTime < 40.0f ) {
				starCount = 3;
			}
			else if( clearTime < 50.0f ) {
				starCount = 2;
			}
			else {
				starCount = 1;
			}
		}
		else {
			if( clearTime < 50.0f ) {
				starCount = 3;
			}
			else if( clearTime < 60.0f ) {
				starCount = 2;
			}
			else {
				starCount = 1;
			}
		}
			
		return starCount;
	}

}
