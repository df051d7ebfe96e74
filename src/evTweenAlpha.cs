/*
 * Blinks this object's sprite forever: opaque white for half a second, then fully transparent for
 * half a second. It needs a SpriteRenderer on the same GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class evTweenAlpha : MonoBehaviour
{
    SpriteRenderer spr;
    bool isOn = false;

	// Use this for initialization
	void Start ()
    {
        spr = GetComponent<SpriteRenderer>();

        StartCoroutine(Alpha());
    }

    IEnumerator Alpha()
    {
        

        while (true)
        {
            spr.color = new Color(1, 1, 1, 1);
            yield return new WaitForSeconds(0.5f);
            spr.color = new Color(0, 0, 0, 0);
            yield return new WaitForSeconds(0.5f);
        }
    }
}
