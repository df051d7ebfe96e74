/*
 * Leaves short-lived footprint sprites behind a slowed player. The prefab is loaded in Start. Each
 * time a player collider with isSlow set leaves this trigger, a copy is placed under the map
 * group, snapped to a 32-unit grid, rotated to the movement direction and destroyed after 3
 * seconds.
 */
using UnityEngine;

public class FootPrint : MonoBehaviour
{
		GameObject footPrint;
	
		void Start ()
		{
				footPrint = Resources.Load ("Prefabs/footPrint") as GameObject;
		}
	
		void Update ()
		{
	
		}

		void OnTriggerExit2D (Collider2D coll)
		{
				if (coll.CompareTag ("Player")) {
						Player tmpPlayer = coll.GetComponent<Player> ();

						if (tmpPlayer.isSlow) {
								GameObject tmpPrint = Instantiate (footPrint) as GameObject;
								tmpPrint.transform.parent = tmpPlayer.gameMgr.mapGroup.transform;
								tmpPrint.transform.localEulerAngles = FootPrintRot (tmpPlayer);
								tmpPrint.transform.localPosition = FootPrintPos (tmpPlayer);
								tmpPrint.transform.localScale = new Vector3 (32, 32, 1);

								Destroy (tmpPrint, 3);
						}
				}
		}

		Vector3 FootPrintPos (Player player)
		{
				Vector3 tmpPos = Vector3.zero;

				// The position is snapped to the nearest 32-unit cell. For example, (70, -50) / 32
				// = (2.19, -1.56), which rounds to (2, -2) and becomes (64, -64).
				tmpPos = player.transform.localPosition / 32;

				tmpPos.x = Mathf.RoundToInt (tmpPos.x) * 32;
				tmpPos.y = Mathf.RoundToInt (tmpPos.y) * 32;
				// A z of -1 places the print in front of the map layer.
				tmpPos.z = -1;

				return tmpPos;
		}
	
		Vector3 FootPrintRot (Player player)
		{
				Vector2 dir = player.moveDirVector;
				Vector3 tmpRot = Vector3.zero;

				// Only exact ±1 components match; a zero or diagonal vector leaves the rotation at
				// 0, the same as up.
				if (dir.x == 1) {	//right
						tmpRot.z = -90;
				} else if (dir.x == -1) {	//left
						tmpRot.z = 90;
				} else if (dir.y == 1) {	//up
						tmpRot.z = 0;
				} else if (dir.y == -1) {	//down
						tmpRot.z = 180;
				}

				return tmpRot;
		}
}
