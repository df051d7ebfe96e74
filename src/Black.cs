/*
 * A trap component. When the player stays in its trigger within 15 local units and the trap has
 * not fired, it applies the player's TrapBlack effect and resizes the player's "black" child.
 * SetCombo looks for an unused neighbouring trap, and that trap's type selects a combined effect.
 * While this trap is itself armed as a combo target (isComboOn), it reacts only if the linking
 * trap was a COBWEB. After firing, it sets isUsed, disables its BoxCollider2D and deactivates
 * itself.
 */
using UnityEngine;

/*퓨레미트랩 연산을 체크하는 클래스*/
public class Black : Trap
{ 
		private bool inArea;					//범위 안에 들어왔는지 확인하는 플레그 변수
		public Vector3 defaultSize;
	
		void Start ()
		{
				trapType = TrapType.PEPPER;
				// Set in Start, so this overrides any inspector value; it is restored onto the
				// player's "black" child at every non-combo trigger.
				defaultSize = new Vector3 (10, 10, 10);
		}
	
		void OnTriggerStay2D (Collider2D coll)
		{
				if (!isUsed) {
						// Overlapping the trigger is not enough: the localPosition distance must
						// also be under 15.
						if (coll.CompareTag ("Player") && Vector3.Distance (transform.localPosition, coll.transform.localPosition) < 15) {	
								//내가 만든 트랩에 플레이어가 닿았다. 
								if (!isComboOn) {
										//이전에 밟은 트랩이 없다
										coll.transform.Find ("black").localScale = defaultSize;
										// When SetCombo returns NONE, no neighbour was linked, so
										// only the NONE case runs and nextComboTrap is not
										// touched.
										TrapType tmpType = SetCombo ();
										switch (tmpType) {
										case TrapType.NONE:	//퓨레미트
												coll.GetComponent<Player> ().TrapBlack (3f, 1);
												break;
										case TrapType.NAPALM://제독의 갤포
												coll.GetComponent<Player> ().TrapBlack (3f, 1);

												gameMgr.ShowCut ("Cut_napalm", 2);

												Napalm tmpNapalm = nextComboTrap.GetComponent<Napalm> ();

												tmpNapalm.CreateFire (5);
												tmpNapalm.StartFireBy (true, 3f);
												break;
										case TrapType.PEPPER:	//퓨레미트
												
												// A second PEPPER halves the overlay to 5 instead of
												// 10, and the neighbouring pepper trap is consumed.
												coll.transform.Find ("black").localScale = new Vector3 (5, 5, 5);
												coll.GetComponent<Player> ().TrapBlack (3f, 1);
												Destroy (nextComboTrap.gameObject);

												gameMgr.ShowCut ("Cut_pepper", 2);

												break;
										case TrapType.FISH:	//과다한 물고기
												gameMgr.ShowCut ("Cut_pepper", 1);

												// These raise the fish trap's fields from their
												// defaults of 2 and 5, so the fish trap's combo
												// branch uses 4 and 10 if the player reaches it
												// within its 3-second window.
												nextComboTrap.GetComponent<Fish> ().stopTimeMin = 4f;
												nextComboTrap.GetComponent<Fish> ().stopTime = 10f;

												// Destroy is deferred to the end of the frame, so
												// the shared cleanup after the switch still runs on
												// this object.
												Destroy (gameObject);
												break;
										case TrapType.MARSH://신비한 스파크
												gameMgr.ShowCut ("Cut_marsh", 1);
												gameMgr.ShowCut ("Cut_pepper", 2);

												gameMgr.ChangeMoveReverse ();
												gameMgr.SetReverse (5f);

												Destroy (nextComboTrap.gameObject);
												Destroy (gameObject);
												break;
										case TrapType.COBWEB://뱀파이어
												coll.GetComponent<Player> ().TrapBlack (3f, 1);
												// Marking the spider trap used stops its own trigger
												// from firing again, because the player gets both
												// effects here.
												nextComboTrap.isUsed = true;
												coll.GetComponent<Player> ().TrapSpider (5f, nextComboTrap.GetComponent<Spider> (), 2);
												break;
										}

										isUsed = true;
										GetComponent<BoxCollider2D> ().enabled = false;
										gameObject.SetActive (false);
								} else {
										// Any other linking type does nothing while armed; the
										// trap stays active and can fire normally once isComboOn
										// clears.
										if (prevComboTrapType.Equals (TrapType.COBWEB)) {
												coll.transform.Find ("black").localScale = new Vector3(10,10,10);
												coll.GetComponent<Player> ().TrapBlack (3f, 2);
												isUsed = true;
												GetComponent<BoxCollider2D> ().enabled = false;
														gameObject.SetActive (false);
										}
								}
						}
				}
		}
}
