/*
 * Holds a public stage number; Start and Update do nothing.
 */
using UnityEngine;

public class SingleStage : MonoBehaviour
{
		public int stageNum;

		void Start ()
		{
	
		}

		void Update ()
		{
	
		}

	
}
