using UnityEngine;
using System.Collections;

/// <summary>
/// Floats an NGUI sprite marker over the player. It stays hidden (alpha 0) until one of the
/// ShowMark methods runs, and it stops tracking once isEnd is set.
/// </summary>
public class Mark : MonoBehaviour {
	Transform playerTr; // 플레이어의 위치 정보를 담을 Transform
	Player playerScript; // 플레이어의 스크립트를 담을 Player변수
	public bool isEnd; // 게임 종료여부
	public bool isShow; // 해당마커를 보여줄지 말지
	public Camera mapCam; // 맵을 보여주는 카메라 객체(마커가 보여지는 위치는 맵을 기준으로 하기 때문에 필요하다)
	public Camera uiCam; // uiCam 객체(mapCam에 현재 마커의 위치를 담아주고 이 마커위치를 실제화면상 위치로 변환하여 담아주기위해 필요함)
	Vector3 pos; // mapCam의 현재 마커의 위치를 구해 담아줄곳

	public void SetPlayer(GameObject player) { // 현재의 플레이어 객체를 넘겨받아 담아둔다.
		playerTr = player.transform;
		playerScript = player.GetComponent<Player>();
		// Start invisible so the marker never appears at a stale position before the first
		// ShowMark call.
		GetComponent<UISprite>().alpha = 0;
		StartCoroutine( FollowPlayer() );
	}

	IEnumerator FollowPlayer() { // 코루틴을 통해 실시간으로 맵카메라 위치에 따른 마커 위치를 업데이트해준다
		while( !isEnd ) { // 게임이 끝날때까지 반복
			if( isShow ) { // 마커를 보여주라고 결정한 순간일때에만 업데이트해준다
				// The player is drawn by mapCam but the marker belongs to uiCam, so the position
				// goes through screen space to bridge the two cameras.
				pos = mapCam.WorldToScreenPoint (playerTr.position); // 플레이어의 기존 위치와 맵카메라내의 스크린상의 위치정보를 서로 변환시켜주는 WorldToScreenPoint 메서드와 playerTr.position 을 사용하여 플레이어 위치를 담아준다
				// The 50 is in screen pixels, so the marker sits the same visual height above the
				// player whatever the map zoom.
				transform.position = uiCam.ScreenToWorldPoint (pos + new Vector3(0, 50, 0)); // 결과적으로 맵카메라내의 스크린상의 위치에서 실제 uiCam내의 스크린 위치의 차이를 메워주고 실제 플레이어 위치에 50만큼 위로 더해주면 실제 플레이어 머리위에 마커가 뜨게 된다
			}
			// Runs once per frame until isEnd is true; after that the marker no longer moves even
			// if isShow is set.
			yield return null;
		}
	}

	public void ShowMarkTrapStart() { // 덫 발동이 시작될때의 마커
		GetComponent<UISprite>().spriteName = "playerMark";
		transform.localScale = Vector3.zero;
		isShow = true;
		GetComponent<UISprite>().alpha = 1;
		// Grows from zero to 150 over 1 second with a bounce, then iTween calls MarkEnd by name,
		// so that method must keep its name.
		iTween.ScaleTo(gameObject, iTween.Hash("scale",Vector3.one*150,"time",1f,"easetype",iTween.EaseType.easeOutBounce,"oncomplete","MarkEnd"));
	}

	public void ShowMarkTrapEnd() { // 덫 동작 끝났을때의 마커
		GetComponent<UISprite>().spriteName = "playerMark1";
		transform.localScale = Vector3.zero;
		isShow = true;
		GetComponent<UISprite>().alpha = 1;
		iTween.ScaleTo(gameObject, iTween.Hash("scale",Vector3.one*150,"time",1f,"easetype",iTween.EaseType.easeOutBounce,"oncomplete","MarkEnd"));
	}

	public void ShowMarkComboStart() { // 콤보 순환 시작 마커
		GetComponent<UISprite>().spriteName = "playerMark2";
		transform.localScale = Vector3.zero;
		isShow = true;
		GetComponent<UISprite>().alpha = 1;
		iTween.ScaleTo(gameObject, iTween.Hash("scale",Vector3.one*150,"time",1f,"easetype",iTween.EaseType.easeOutBounce,"oncomplete","MarkEnd"));
	}

	/// <summary>
	/// Total visible time is about 1.5 seconds: 1 second of scaling plus this 0.5 second wait.
	/// </summary>
	IEnumerator MarkEnd() { // 마커를 0.5초동안 보여준 후 숨기는 코루틴
		yield return new WaitForSeconds( 0.5f );
		isShow = false;
		GetComponent<UISprite>().alpha = 0;
	}
}
