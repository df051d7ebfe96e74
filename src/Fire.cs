using UnityEngine;

/// <summary>
/// One piece of a napalm blast (Prefabs/nCenter, nLine, nEnd). StartFire lights it, EndFire puts it
/// out and removes it; a burning piece that touches the cat ends the game, and the clock loop
/// (CountTime, or ShowAdsCountTime in the ad retry) then shows the fail screen once.
/// </summary>
public class Fire : MonoBehaviour {
	public bool isBurning;

	public void StartFire() {
		isBurning = true;
	}

	public void EndFire() {
		isBurning = false;
		Destroy( gameObject );
	}

	void OnTriggerStay2D( Collider2D coll ) {
		if( isBurning && coll.CompareTag( "Player" ) ) {
			GameManager gameMgr = coll.GetComponent<Player>().gameMgr;
			gameMgr.isEnd = true;
		}
	}
}
