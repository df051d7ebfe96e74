/*
 * A stop-type trap that calls Player.TrapStop when the player stays within 15 local units of it
 * and it has not fired. In the normal branch, SetCombo's result selects durations, cut-ins and
 * what happens to the linked trap. When this trap is an armed combo target, it always applies a
 * stop using its own stopTimeMin, stopTime and isReducible fields, which another trap may have
 * changed first. PlayFishAction reads pScript, which is assigned only in the normal branch.
 */
using UnityEngine;

public class Fish : Trap
{
		private bool inArea;
		private Player pScript;
		/// <summary>
		/// Public and mutable: Black's FISH combo sets these to 4 and 10 before this trap fires.
		/// </summary>
		public float stopTimeMin = 2;
		public float stopTime = 5;
		/// <summary>
		/// Read only in the combo-target branch, as TrapStop's third argument.
		/// </summary>
		public bool isReducible = true;

		void Start ()
		{
				trapType = TrapType.FISH;
		}

		void OnTriggerStay2D (Collider2D coll)
		{
				if (!isUsed) {
						if (coll.CompareTag ("Player") && Vector3.Distance (transform.localPosition, coll.transform.localPosition) < 15) {	//자신이 만든 트랩에 플레이어가 닿았다
								if (!isComboOn) {
										TrapType tmpType = SetCombo ();
										// Cached for PlayFishAction, which needs the player's
										// direction and position.
										pScript = coll.GetComponent<Player> ();

										switch (tmpType) {
										case TrapType.NONE:	//물고기조각 이펙트
												pScript.TrapStop (stopTimeMin, stopTime, true, 1);
												// Only the no-combo case makes the sprite visible,
												// setting UISprite alpha to 1 through SetVisible.
												SetVisible (true);
												
												break;
										case TrapType.NAPALM://제독의 갤포
												// With NAPALM, the stop is a short non-reducible
												// 1/1, and the napalm trap starts its fire with
												// false and 2 seconds.
												coll.GetComponent<Player> ().TrapStop (1, 1, false, 1);

												gameMgr.ShowCut ("Cut_napalm", 2);
												nextComboTrap.GetComponent<Napalm> ().CreateFire (5);
												nextComboTrap.GetComponent<Napalm> ().StartFireBy (false, 2f);
												break;
										case TrapType.PEPPER://과다한 물고기
												// Fixed 4/10 values here, independent of this trap's
												// fields.
												pScript.TrapStop (4, 10, true, 1);
												gameMgr.ShowCut ("Cut_pepper", 2);

												Destroy (nextComboTrap.gameObject);
												break;
										case TrapType.FISH: //신비한 연어 효과
												pScript.TrapStop (stopTimeMin, stopTime, true, 1);
												gameMgr.ShowCut ("Cut_fish", 2);
												pScript.slowPlus = true;	
												Destroy (nextComboTrap.gameObject);
												break;
										case TrapType.MARSH://겨울왕국 효과
												// stopTime is passed for both duration arguments,
												// and the stop is not reducible.
												pScript.TrapStop (stopTime, stopTime, false, 1);
												gameMgr.ShowCut ("Cut_marsh", 2);

												Destroy (nextComboTrap.gameObject);
												break;
										case TrapType.COBWEB://잠자는 숲속의 공주
												pScript.TrapStop (3, 6, true, 1);
												gameMgr.ShowCut ("Cut_cobweb", 2);

												Destroy (nextComboTrap.gameObject);
												break;
										}

										isUsed = true;
										GetComponent<BoxCollider2D> ().enabled = false;
										gameObject.SetActive (false);
								} else {
										Debug.Log ("fish iscomboon");

										Debug.Log (stopTime);
										// Unlike the normal branch, the last argument is 2, and
										// the durations come from fields that a linking trap may
										// have raised.
										coll.GetComponent<Player> ().TrapStop (stopTimeMin, stopTime, isReducible, 2);
										isUsed = true;
										GetComponent<BoxCollider2D> ().enabled = false;
										gameObject.SetActive (false);
								}
						}
				}
		}

		void PlayFishAction ()
		{
				// Moving up places the fish 20 units above the player, rotated 180 degrees; any
				// other direction places it 20 units below with its rotation unchanged.
				if (pScript.currentDirStr.Equals ("up")) {
						transform.localPosition = pScript.transform.localPosition + new Vector3 (0, 20, 0);
						transform.localEulerAngles = new Vector3 (0, 0, 180);
				} else {
						transform.localPosition = pScript.transform.localPosition + new Vector3 (0, -20, 0);
				}

				GetComponentInChildren<UISpriteAnimation> ().enabled = true;
				transform.localScale = Vector3.one * 0.25f;
		}
}
