/*
 * Base class for grid-placed traps. It holds the grid cell, type, combo links and two state flags
 * that subclass trigger handlers read: isUsed and isComboOn. SetCombo scans gameMgr.mapInfo and
 * gameMgr.trapObjs around this cell. If it finds an unused trap, it links the two, records this
 * trap's type on the other, and arms it through ComboOnCount. gameMgr must be assigned before
 * SetCombo or isValidPos runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/*트랩 클래스 , Fire, Fish, Black, Spider, Marsh*/
/*부모 클래스*/
public class Trap : MonoBehaviour
{
		/// <summary>
		/// Grid indices into gameMgr.mapInfo and gameMgr.trapObjs, checked against mapWidth and
		/// mapHeight.
		/// </summary>
		public int x;
		public int y;
		public TrapType trapType;
		public TrapType prevComboTrapType;
		public TrapType nextComboTrapType;
		public Trap prevComboTrap;
		public Trap nextComboTrap;
		/// <summary>
		/// Once true, the subclass handlers skip this trap, and SetCombo will not link it.
		/// </summary>
		public bool isUsed;
		public bool isComboOn;
		public GameManager gameMgr;

		public enum TrapType
		{
				NONE,
				NAPALM,
				PEPPER,
				FISH,
				MARSH,
				COBWEB
		}

		public void SetVisible (bool isVisible)
		{
				if (isVisible) {
						GetComponent<UISprite> ().alpha = 1;
				} else {
						GetComponent<UISprite> ().alpha = 0;
				}
		}

		/// <summary>
		/// Looks up to two cells away for an unused trap to chain with: first away from the player,
		/// then both sides, then toward the player. Links it as nextComboTrap, arms it for 3
		/// seconds and returns its type, or NONE.
		/// </summary>
		public TrapType SetCombo ()
		{
				GameObject foundTrap = null;

				// The dominant axis of the gap picks the first direction; ties go to the y axis.
				// For example, gap (64, -10) gives addX = 1.
				Vector3 gapPos = transform.localPosition - gameMgr.player.transform.localPosition;

				int addX = 0;
				int addY = 0;

				if (Mathf.Abs (gapPos.x) > Mathf.Abs (gapPos.y)) {
						if (gapPos.x >= 0) {
								addX = 1;
						} else {
								addX = -1;
						}
				} else {
						if (gapPos.y >= 0) {
								addY = 1;
						} else {
								addY = -1;
						}
				}

				// Checks cells at distances 1 and 2. Out-of-range cells are skipped without ending
				// the loop.
				for (int i = 1; i < 3; i++) {
						int tmpX = x + (addX * i);
						int tmpY = y + (addY * i);

						if (isValidPos (tmpX, tmpY)) {
								// A map character of 'a' or higher blocks the scan in this
								// direction.
								if (gameMgr.mapInfo [tmpX, tmpY] >= 'a') {
										break;
								}

								// The first trap met ends the scan even if it is used, in which
								// case nothing is found in this direction.
								if (gameMgr.trapObjs [tmpX, tmpY] != null) {
										if (!gameMgr.trapObjs [tmpX, tmpY].GetComponent<Trap> ().isUsed) {
												foundTrap = gameMgr.trapObjs [tmpX, tmpY];
										}
										break;
								}
						}
				}

				int firstX = addX;
				int firstY = addY;

				if (foundTrap == null) {
						// Swapping the offsets in the loop below turns the scan perpendicular. For
						// example, (1, 0) scans cells (x, y ± i).
						addX = Mathf.Abs (addX);
						addY = Mathf.Abs (addY);
						bool plusCheck = true;	
						bool minusCheck = true;

						for (int i = 1; i < 3; i++) {
								int tmpX = x + (addY * i);
								int tmpY = y + (addX * i);

								if (isValidPos (tmpX, tmpY)) {
										// Each side has its own blocking flag, so a wall on one
										// side does not stop the other. At each distance the plus
										// side is checked first, and a trap on either side ends
										// the whole loop.
										if (plusCheck) {
												if (gameMgr.mapInfo [tmpX, tmpY] >= 'a') {
														plusCheck = false;
												} else {
														if (gameMgr.trapObjs [tmpX, tmpY] != null) {
																if (!gameMgr.trapObjs [tmpX, tmpY].GetComponent<Trap> ().isUsed) {
																		foundTrap = gameMgr.trapObjs [tmpX, tmpY];
																}
																break;
														}
												}
										}
								}

								tmpX = x - (addY * i);
								tmpY = y - (addX * i);

								if (isValidPos (tmpX, tmpY)) {
										if (minusCheck) {
												if (gameMgr.mapInfo [tmpX, tmpY] >= 'a') {
														minusCheck = false;
												} else {
														if (gameMgr.trapObjs [tmpX, tmpY] != null) {
																if (!gameMgr.trapObjs [tmpX, tmpY].GetComponent<Trap> ().isUsed) {
																		foundTrap = gameMgr.trapObjs [tmpX, tmpY];
																}
																break;
														}
												}
										}
								}
						}
				}

				if (foundTrap == null) {
						// The first pass's offsets, so this pass scans toward the player.
						addX = firstX;
						addY = firstY;

						for (int i = 1; i < 3; i++) {
								int tmpX = x - (addX * i);
								int tmpY = y - (addY * i);

								if (isValidPos (tmpX, tmpY)) {
										if (gameMgr.mapInfo [tmpX, tmpY] >= 'a') {
												break;
										}

										if (gameMgr.trapObjs [tmpX, tmpY] != null) {
												if (!gameMgr.trapObjs [tmpX, tmpY].GetComponent<Trap> ().isUsed) {
														foundTrap = gameMgr.trapObjs [tmpX, tmpY];
												}
												break;
										}
								}
						}
				}

				if (foundTrap != null) {
						// Linking records this trap as the other's predecessor, which its trigger
						// handler reads through prevComboTrapType.
						nextComboTrap = foundTrap.GetComponent<Trap> ();
						nextComboTrap.prevComboTrap = this;
						nextComboTrap.prevComboTrapType = trapType;

						nextComboTrap.ComboOnCount (3f);

						return nextComboTrap.trapType;
				}

				return TrapType.NONE;
		}

		public void ComboOnCount (float time)
		{
				// Stopping by name before restarting makes a repeat call restart the window. For
				// example, armed at t = 0 and re-armed at t = 2, the flag stays on until t = 5.
				StopCoroutine ("ComboOnCountAction");
				StartCoroutine ("ComboOnCountAction", time);
		}

		IEnumerator ComboOnCountAction (float time)
		{
				isComboOn = true;

				yield return new WaitForSeconds (time);

				isComboOn = false;
		}

		bool isValidPos (int tmpX, int tmpY)
		{
				if (tmpX < 0 || tmpX >= gameMgr.mapWidth || tmpY < 0 || tmpY >= gameMgr.mapHeight) {
						return false;
				}

				return true;
		}
}
