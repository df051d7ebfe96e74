/*
 * A one-shot trigger: when the player's centre comes within 10 units, it calls TutoMoveEnd on the
 * scene's GameManager and destroys itself. isUsed blocks repeat calls before the deferred Destroy
 * completes.
 */
using UnityEngine;

public class TutoMoveEnd : MonoBehaviour {

    bool isUsed = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerStay2D(Collider2D coll)
    {
        if (isUsed == false && coll.CompareTag("Player"))
        {
            if (Vector3.Distance(transform.localPosition, coll.transform.localPosition) < 10)
            {
                GameManager GM = FindObjectOfType<GameManager>();
                GM.TutoMoveEnd();
                
                isUsed = true;

                Destroy(gameObject);
            }
        }
        
    }
}
