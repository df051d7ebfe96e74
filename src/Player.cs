/*
 * Moves the player through the maze, applies trap effects and ends the round. Move nudges the
 * sprite toward the next 32-unit tile and keeps CharCam clamped over the map. Trap methods start
 * coroutines that stop, slow, black out or web the player, sharing flags such as isTabMode,
 * ableControl and forwardBrick with GameManager. Trigger callbacks start ClearGame at the end
 * point and hand ice tiles to GameManager's touch handling; slow, blackout and ice timers are
 * started by name so a repeat call cancels the running one first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour {
	public int x, y;
	public GameManager gameMgr;
	public Manager mgr;
	public bool isMoving;
	int paramX;
	int paramY;
	Transform CharCam;
	public bool isStop;
	public Animator ani;
	public string currentDirStr;
	public Vector2 moveDirVector;
	Vector3 movePos = Vector3.zero;
	int left = -496;
	int bottom = -496;
	public float moveSpeed = 1.0f;
	Vector3 camPos = Vector3.zero;
	public bool isSlow;
	public float stopTime;
	public float speedAmount = 1.0f;
	public bool slowPlus;
	
	public AudioSource marshSnd;
	public AudioSource fishSnd;
	public AudioSource pepperSnd;
	public AudioSource bombSnd;
	public AudioSource cobwebSnd;
	public AudioSource footStepSnd;
	
	void Start() {
		x = 0;
		y = 0;
		CharCam = GameObject.Find("CharCam").transform;
		ani = GetComponentInChildren<Animator>();
	}
	
	public void BombSound(){
		bombSnd.Play();
	}
	
	public void Move( Vector2 moveDir, string btnName ){
		// isStop is set while a fish trap holds the player, so movement and camera updates pause.
		if( !isStop ) {
			if( !footStepSnd.isPlaying ) {
				footStepSnd.Play();	
			}
			
			gameMgr.forwardBrick = false;
			
			if( ani == null ) {
				ani = GetComponentInChildren<Animator>();
			}
			
			if( CharCam == null ) {
				CharCam = GameObject.Find("CharCam").transform;
			}
			
			// Clears the idle trigger of the previous direction before firing the new direction.
			ani.ResetTrigger("idle_"+currentDirStr);
			ani.SetTrigger(btnName);
			
			moveDirVector = moveDir;
			currentDirStr = btnName;
			movePos = transform.localPosition;
			
			// The target is one 32-unit tile ahead of the current position and is recomputed on
			// every call, so repeated calls keep the player moving; a speedAmount below 1 shortens
			// each step.
			movePos.x += 32*moveDir.x;
			movePos.y += 32*moveDir.y;
			transform.localPosition = Vector3.MoveTowards(transform.localPosition,movePos,Time.smoothDeltaTime*150*speedAmount);
			
			// The camera follows at four times the sprite's local position; example: x 200 gives
			// -444 + 800 = 356, kept between 0 and (mapWidth - 8) * 128.
			camPos.x = Mathf.Clamp( -444+transform.localPosition.x*4, 0, (gameMgr.mapWidth-8)*128);
			camPos.y = Mathf.Clamp( -864+transform.localPosition.y*4, 0, (gameMgr.mapHeight-11)*128-20);
			
			CharCam.transform.localPosition = camPos;
		}
	}
	
	public void MoveEnd( Vector3 moveDir ){
	}
	
	void MoveFinish() {
		x += paramX;
		y += paramY;
	}
	
	bool CheckMoveAble( Vector3 moveDir ) {
		int tmpX = x + (int)moveDir.x;
		int tmpY = y + (int)moveDir.y;
			
		// valid position
		if( CheckValidPos( tmpX, tmpY ) ) {
			// Characters below 'A' ('0', '1' and '/') are walkable; walls 'a' and 'b', traps 'A'
			// to 'E' and the spider's 'z' block.
			if( gameMgr.mapInfo[tmpX,tmpY] < 'A' ) {
				return true;
			}
		}
		
		return false;
	}
	
	bool CheckValidPos( int tmpX, int tmpY ) {
		// Bounds match the 20-tile map side.
		if( tmpX < 0 || tmpX > 19 || tmpY < 0 || tmpY > 19 ) {
			return false;
		}
		return true;
	}
	
	public void TrapStop(float minTime, float maxTime, bool reducible, int cutNum){
		gameMgr.ShowCut("Cut_fish",cutNum);
		StartCoroutine( TrapStopAction(minTime, maxTime, reducible) );
	}
	
	IEnumerator TrapStopAction(float minTime, float maxTime, bool reducible){
		fishSnd.Play ();
		footStepSnd.Stop();
		Transform fishAni = transform.Find("fishAni");
		fishAni.gameObject.SetActive(true);
		fishAni.GetComponentInChildren<UISpriteAnimation>().enabled = true;
		gameMgr.touchEffect.SetActive(false);
		
		// Facing up, the player and fish animation are turned 180 degrees, and they are turned
		// back when the stop ends.
		bool isUP = false;
		if( currentDirStr.Equals("up") ) {
			isUP = true;
			transform.localEulerAngles = new Vector3(0,0,180);
			fishAni.localEulerAngles = new Vector3(0,0,180);
		}
		
		isStop = true;
		gameMgr.isTabMode = true;
		stopTime = maxTime;
		gameMgr.stopMinTime = minTime;
		gameMgr.stopReducible = reducible;
		if( reducible ) {
			gameMgr.ShowTapBtn(true);
		}
		ani.ResetTrigger("left");
		ani.ResetTrigger("right");
		ani.ResetTrigger("up");
		ani.ResetTrigger("down");
		ani.SetTrigger("fish");
			
		float startTime = Time.timeSinceLevelLoad;
		// stopTime is public and read every frame, so lowering it from outside ends the stop
		// early.
		while(Time.timeSinceLevelLoad - startTime < stopTime){
			yield return null;
		}
		fishSnd.Stop();
		
		isStop = false;
		if( isUP ) {
			transform.localEulerAngles = Vector3.zero;
			fishAni.localEulerAngles = Vector3.zero;
			ani.SetTrigger("idle_up");
		}
		else{
			ani.SetTrigger("idle_down");
		}
		
		// slowPlus chains a half-speed slow for 3 seconds after the stop.
		if( slowPlus ) {
			this.Slow( 0.5f, 3.0f );
		}
		
		gameMgr.ShowTapBtn(false);
		gameMgr.markScript.ShowMarkTrapEnd();
		fishAni.gameObject.SetActive(false);
		// isTabMode stays on for one more second after movement resumes.
		yield return new WaitForSeconds(1.0f);
		gameMgr.isTabMode = false;
	}
	
	public void Slow(float amount, float time){
		// Starting by name lets StopCoroutine cancel an earlier slow, so a new slow restarts the
		// timer instead of stacking; both values travel in one object array because a named start
		// passes a single argument.
		StopCoroutine("TrapSlowAction");
		StartCoroutine( "TrapSlowAction" ,new object[]{amount, time} );
	}
	
	public void TrapSlow(float amount, float time, int cutNum){
		gameMgr.ShowCut("Cut_marsh",cutNum);
		StopCoroutine("TrapSlowAction");
		StartCoroutine( "TrapSlowAction" ,new object[]{amount, time} );
	}
	
	IEnumerator TrapSlowAction(object[] param){
		marshSnd.Play();
		float amount = (float)param[0];
		float time = (float)param[1];
		
		isSlow = true;
		// Move multiplies its step by speedAmount, so 0.5 halves speed until the wait ends and it
		// is reset to 1.
		speedAmount = amount;
		yield return new WaitForSeconds(time); // 독 시간
		marshSnd.Stop();
		gameMgr.markScript.ShowMarkTrapEnd();
		slowPlus = false;
		isSlow = false;
		speedAmount = 1.0f;
	}
	
	public void TrapBlack(float time, int cutNum) {
		gameMgr.ShowCut("Cut_pepper",cutNum);
		StopCoroutine("TrapBlackAction");
		StartCoroutine( "TrapBlackAction",time );
	}
	
	IEnumerator TrapBlackAction(float time) {
		pepperSnd.Play ();
		transform.Find("black").gameObject.SetActive(true);
		yield return new WaitForSeconds(time);
		pepperSnd.Stop();
		gameMgr.markScript.ShowMarkTrapEnd();
		transform.Find("black").gameObject.SetActive(false);
	}
	
	public void TrapSpider(float time, Spider spider, int cutNum) {
		gameMgr.ShowCut("Cut_cobweb",cutNum);
		StartCoroutine( TrapSpiderAction(time, spider) );
	}
	
	IEnumerator TrapSpiderAction(float time, Spider spider) {
		cobwebSnd.Play ();
		int tmpX = spider.x;
		int tmpY = spider.y;
		spider.GetComponent<UISprite>().alpha = 1;
		// Writing 'z' makes CheckMoveAble reject the spider's cell and the non-trigger 1 by 1
		// collider blocks it physically; after the wait the cell becomes road '0' and the spider
		// is switched off.
		gameMgr.mapInfo[tmpX,tmpY] = 'z';
		BoxCollider2D spiderColl = spider.GetComponent<BoxCollider2D>();
		spiderColl.isTrigger = false;
		spiderColl.size = new Vector2(1,1);
		
		yield return new WaitForSeconds(time);
		cobwebSnd.Stop ();
		gameMgr.mapInfo[tmpX,tmpY] = '0';
		spiderColl.isTrigger = false;
		spiderColl.enabled = false;
		spider.gameObject.SetActive(false);
	}
	
	public void ClearGame(){
		StartCoroutine( ClearGameAction() );
	}
	
	IEnumerator ClearGameAction(){
		gameMgr.StopCountLastTime();
		// isEnd is set before the coroutine's first yield, so OnTriggerStay2D does not start
		// ClearGame again on later frames.
		gameMgr.isEnd = true;
		gameMgr.isClear = true;
		gameMgr.arrowGroup.SetActive(false);
		Camera.main.audio.volume = 0.2f;
		gameMgr.TouchEnd();
		// Example: LimitTime 60 and calcTime 25 give a clear time of 35; in single mode a shown ad
		// adds 10, giving 45.
		mgr.clearTime = gameMgr.LimitTime - gameMgr.calcTime;

		if( mgr.gameMode.Equals(Manager.GameMode.SINGLE) ) {
			float calcTime = 0.0f;
			calcTime = gameMgr.LimitTime - gameMgr.calcTime;
			
			if( gameMgr.showAdsFlag )  {
				// Ads 사용으로 추가된 시간
				gameMgr.showAdsFlag = false;
				calcTime = gameMgr.LimitTime + 10.0f - gameMgr.calcTime;
			}
			
			mgr.clearTime = calcTime;
			mgr.SingleRecord(mgr.stageNum, calcTime);
		}
		else if( mgr.gameMode.Equals(Manager.GameMode.MAKE) ) {
			GameObject testMakeClearGroup = GameObject.Find("EndGame").transform.Find("TestClear").gameObject;
			testMakeClearGroup.SetActive(true);
			testMakeClearGroup.transform.Find("Buttons").Find("UploadButton").GetComponent<BoxCollider>().enabled = true;
			testMakeClearGroup.transform.Find("Buttons").Find("UploadButton").Find("Background").GetComponent<UISprite>().color = new Color(1.0f,1,1);
			testMakeClearGroup.transform.Find("Buttons").Find("UploadButton").Find("Label").GetComponent<UILabel>().color = new Color(1.0f,1,1);
			testMakeClearGroup.transform.Find("Buttons").Find("UploadButton").Find("Label").GetComponent<UILabel>().text = "Upload";
			
			// The button reads Update when the layout is unchanged but the map has a new non-empty
			// name, and is greyed out and disabled when both layout and name are unchanged.
			if( mgr.editMapStr.Equals( mgr.mapStr ) && !mgr.editMapName.Equals( mgr.mapName ) && !mgr.editMapName.Equals( string.Empty ) ) {
				testMakeClearGroup.transform.Find("Buttons").Find("UploadButton").Find("Label").GetComponent<UILabel>().text = "Update";
			}
			else if( mgr.editMapStr.Equals( mgr.mapStr ) && mgr.editMapName.Equals( mgr.mapName ) ) {
				testMakeClearGroup.transform.Find("Buttons").Find("UploadButton").GetComponent<BoxCollider>().enabled = false;
				testMakeClearGroup.transform.Find("Buttons").Find("UploadButton").Find("Background").GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f);
				testMakeClearGroup.transform.Find("Buttons").Find("UploadButton").Find("Label").GetComponent<UILabel>().color = new Color(0.5f,0.5f,0.5f);
				testMakeClearGroup.transform.Find("Buttons").Find("UploadButton").Find("Label").GetComponent<UILabel>().text = "Upload";
			}
		}
		else if( mgr.gameMode.Equals(Manager.GameMode.USERMAP) ) {
			mgr.UserMapRecord(mgr.mapSeq.ToString(), gameMgr.LimitTime - gameMgr.calcTime, "Y");
		}
		else if( mgr.gameMode.Equals(Manager.GameMode.TUTORIAL) ) {
			gameMgr.tutoPanel.SetActive(false);
			GameObject.Find("EndGame").transform.Find("TutorialClear").gameObject.SetActive(true);
			mgr.TutorialClear("single");
		}

		yield return null;
	}
	
	public void TrapNapalm(float time, Napalm napalm) {
	}
	
	IEnumerator TrapNapalmAction(float time, Napalm napalm) {
		yield return null;
	}
	
	public void ShowMark ( string markStr ) {
	}
	
	void OnTriggerStay2D ( Collider2D coll ){
		if( coll.CompareTag("EndPoint") && !gameMgr.isEnd ) {
			ClearGame();
		}
		if( coll.CompareTag("IceTile") ) {
			// forwardBrick is cleared by each Move that runs; when it is set on ice, control
			// returns and StopIce ends the touch after 0.1 seconds, otherwise control is taken
			// away and GameManager keeps the slide going.
			if( gameMgr.forwardBrick ) {
				gameMgr.ableControl = true;
				StopCoroutine("StopIce");
				StartCoroutine("StopIce");
			}
			else {
				gameMgr.ableControl = false;
				StopCoroutine("StopIce");
				gameMgr.TouchMoveCont();
			}
		}

	}
	
	void OnTriggerExit2D( Collider2D coll ){
		if( coll.CompareTag("IceTile") ) {
			gameMgr.ableControl = true;
			StopCoroutine("StopIce");
			StartCoroutine("StopIce");
		}

	}
	
	IEnumerator StopIce(){
		// Restarting by name resets this 0.1-second delay, and TouchEnd runs only if control is
		// still allowed when it expires.
		yield return new WaitForSeconds(0.1f);
		if( gameMgr.ableControl ) {
			gameMgr.TouchEnd();
		}
	}
}
