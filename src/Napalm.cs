/*
 * Runs a napalm trap on a tile grid. When the player walks into it, it may combine with a
 * neighbouring trap, then builds flame pieces along its row and column until each reaches its
 * range, a blocking tile or the map edge. It then blinks, explodes, spreads the flames outward,
 * puts them out and hides itself. CreateFire must run before StartFire, because StartFire only
 * animates the pieces CreateFire stored in the four arm lists. DelFire and DelDir trim those lists
 * in between so that a flame stops at a partner trap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Napalm : Trap {

	/// <summary>
	/// Any prefabs assigned in the inspector are replaced by the Resources loads at the start of
	/// CreateFire.
	/// </summary>
	public GameObject firePrefab;
	public GameObject fireLine;
	public GameObject fireEnd;

	public List<GameObject> fireList;
	public GameManager mgr;

	/// <summary>
	/// Parent of every spawned flame piece. CreateFire looks it up by the name "Map" each time it
	/// runs.
	/// </summary>
	Transform mapGroup;

	UISprite mySprite;

	/// <summary>
	/// napalmDefaultTime is the warning delay before the explosion, and fireTime is how long the
	/// flames burn after it.
	/// </summary>
	public float napalmDefaultTime = 2.0f;
	public float fireTime = 3.0f;

	/// <summary>
	/// CreateCollider expects at least two colliders here: index 0 becomes the horizontal strip and
	/// index 1 the vertical one.
	/// </summary>
	BoxCollider2D[] boxColls;

	/// <summary>
	/// Each arm's pieces, ordered from the tile next to the centre outward, with the end piece
	/// last. StartFire's spread timing relies on this order.
	/// </summary>
	public List<GameObject> leftList;
	public List<GameObject> rightList;
	public List<GameObject> topList;
	public List<GameObject> bottomList;

	public GameObject centerNapalm;

	public AudioClip beforeSound;
	public AudioClip boomSound;

	public AudioSource audioSrc;
	
	// Use this for initialization
	void Start ()
	{
		trapType = TrapType.NAPALM;

		mySprite = GetComponent<UISprite>();
		audioSrc = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Scratch position reused by CreateFire. The z of -10 set for the centre piece carries into
	/// every arm piece, because the arm loops only set x and y.
	/// </summary>
	private Vector3 tmpPos = Vector3.zero;
	
	/// <summary>
	/// Builds one centre piece and one piece for each reachable tile in the four directions, up to
	/// range tiles, and leaves them all inactive. Each call replaces the four lists, so it must
	/// come before DelFire or DelDir.
	/// </summary>
	public void CreateFire(int range)
	{
		firePrefab = Resources.Load("Prefabs/nCenter") as GameObject;
		fireLine = Resources.Load("Prefabs/nLine") as GameObject;
		fireEnd = Resources.Load("Prefabs/nEnd") as GameObject;

		mapGroup = GameObject.Find("Map").transform;

		fireList = new List<GameObject>();
		Vector3 fireScale = new Vector3(25, 25, 1);
		
		int leftHit = x;
		int rightHit = x;
		int topHit = y;
		int bottomHit = y;
		
		bool leftBool = false;
		bool rightBool = false;
		bool topBool = false;
		bool bottomBool = false;

		// Walks left. The first tile with a map character of 'a' or above stops the flame one tile
		// short of it, and leaving the map clamps the end to 0. Example: with x=4, range 5 and a
		// blocking tile at x=1, leftHit becomes 2, so flames cover tiles 3 and 2.
		for (int i=1; i<range+1; i++)
		{
			if (MazeUtil.IsValidPos(x-i, y))
			{
				Debug.Log("x-i" + (x-i));
				if (mgr.mapInfo[x-i, y] >= 'a')
				{
					leftBool = true;
					leftHit = x-i + 1;
					break;
				}
			}
			else
			{
				leftBool = true;
				leftHit = 0;
				break;
			}
		}
		
		// Nothing blocked within range, so the arm reaches its full length.
		if (!leftBool)
		{
			leftHit = x - range;
		}
		
		// The other three walks mirror the left one, except that leaving the map clamps to the
		// last column or row.
		for (int i=1; i<range+1; i++)
		{
			if (MazeUtil.IsValidPos(x+i, y))
			{
				if (mgr.mapInfo[x+i, y] >= 'a')
				{
					rightBool = true;
					rightHit = x+i - 1;
					break;
				}
			}
			else
			{
				rightBool = true;
				rightHit = gameMgr.mapWidth - 1;
				break;
			}
		}
		
		if (!rightBool)
		{
			rightHit = x + range;
		}
		
		for (int i=1; i<range+1; i++)
		{
			if (MazeUtil.IsValidPos(x, y-i))
			{
				if (mgr.mapInfo[x, y-i] >= 'a')
				{
					bottomBool = true;
					bottomHit = y-i+1;
					break;
				}
			}
			else
			{
				bottomBool = true;
				bottomHit = 0;
				break;
			}
		}
		
		if (!bottomBool)
		{
			bottomHit = y - range;
		}
		
		for (int i=1; i<range+1; i++)
		{
			if (MazeUtil.IsValidPos(x, y+i))
			{
				if (mgr.mapInfo[x, y+i] >= 'a')
				{
					topBool = true;
					topHit = y+i-1;
					break;
				}
			}
			else
			{
				topBool = true;
				topHit = gameMgr.mapHeight - 1;
				break;
			}
		}
		
		if (!topBool)
		{
			topHit = y + range;
		}

		centerNapalm = Instantiate(firePrefab) as GameObject;
		centerNapalm.transform.parent = mapGroup;

		centerNapalm.transform.localScale = mgr.tileScale;

		// Both axes use mgr.width as the tile spacing in the Map's local space.
		tmpPos.x = x * mgr.width;
		tmpPos.y = y * mgr.width;
		tmpPos.z = -10;
		centerNapalm.transform.localPosition = tmpPos;

		centerNapalm.transform.localScale = fireScale;

		centerNapalm.SetActive(false);

		leftList = new List<GameObject>();
		rightList = new List<GameObject>();
		topList = new List<GameObject>();
		bottomList = new List<GameObject>();

		// The farthest tile gets the end prefab and the rest get the line prefab. If leftHit
		// equals x, the loop makes nothing and the arm stays empty. The arms are rotated 90 for
		// left, -90 for right, 0 for top and 180 for bottom.
		for (int i=x-1; i>=leftHit; i--)
		{
			GameObject tempFireObj = null;
			if (i == leftHit)
			{
				tempFireObj = Instantiate(fireEnd) as GameObject;
			}
			else
			{
				tempFireObj = Instantiate(fireLine) as GameObject;
			}
			
			tempFireObj.transform.parent = mapGroup;

			tempFireObj.transform.localScale = fireScale;
			tempFireObj.transform.localEulerAngles = new Vector3(0, 0, 90);

			tmpPos.x = i * mgr.width;
			tmpPos.y = y * mgr.width;
			tempFireObj.transform.localPosition = tmpPos;
			
			leftList.Add(tempFireObj);
			tempFireObj.SetActive(false);
		}
		
		for (int i=x+1; i<=rightHit; i++)
		{
			GameObject tempFireObj = null;
			if (i == rightHit)
			{
				tempFireObj = Instantiate(fireEnd) as GameObject;
			}
			else
			{
				tempFireObj = Instantiate(fireLine) as GameObject;
			}
			
			tempFireObj.transform.parent = mapGroup;
			
			tempFireObj.transform.localScale = fireScale;
			tempFireObj.transform.localEulerAngles = new Vector3(0, 0, -90);
			
			tmpPos.x = i * mgr.width;
			tmpPos.y = y * mgr.width;
			tempFireObj.transform.localPosition = tmpPos;
			
			rightList.Add(tempFireObj);
			tempFireObj.SetActive(false);
		}
		
		for (int i=y+1; i<=topHit; i++)
		{
			GameObject tempFireObj = null;
			if (i == topHit)
			{
				tempFireObj = Instantiate(fireEnd) as GameObject;
			}
			else
			{
				tempFireObj = Instantiate(fireLine) as GameObject;
			}

			tempFireObj.transform.parent = mapGroup;

			tempFireObj.transform.localScale = fireScale;
			
			tmpPos.x = x * mgr.width;
			tmpPos.y = i * mgr.width;
			tempFireObj.transform.localPosition = tmpPos;
			
			topList.Add(tempFireObj);
			tempFireObj.SetActive(false);
		}
		
		for (int i=y-1; i>=bottomHit; i--)
		{
			GameObject tempFireObj = null;
			if (i == bottomHit)
			{
				tempFireObj = Instantiate(fireEnd) as GameObject;
			}
			else
			{
				tempFireObj = Instantiate(fireLine) as GameObject;
			}

			tempFireObj.transform.parent = mapGroup;

			tempFireObj.transform.localScale = fireScale;
			tempFireObj.transform.localEulerAngles = new Vector3(0, 0, 180);
			
			tmpPos.x = x * mgr.width;
			tmpPos.y = i * mgr.width;
			tempFireObj.transform.localPosition = tmpPos;
			
			bottomList.Add(tempFireObj);
			tempFireObj.SetActive(false);
		}
	}

	/// <summary>
	/// Cuts this trap's arm at another trap's tile, removing that tile's piece and every piece
	/// beyond it. Index chainY-y-1 is the piece on the other trap's tile, because index 0 sits one
	/// tile from the centre. Example: with y=3, a top arm covering 4..8 and chainY=6, it removes
	/// index 2 onward and keeps 4 and 5. The other trap must be in line and inside the arm, or
	/// RemoveRange throws. Removed pieces are only dropped from the list, not destroyed.
	/// </summary>
	public void DelFire(int chainX, int chainY)
	{
		if (chainX == x)
		{
			if (chainY > y)
			{
				topList.RemoveRange(chainY-y-1, topList.Count-chainY+y+1);
			}
			else
			{
				bottomList.RemoveRange(y-chainY-1, bottomList.Count-y+chainY+1);
			}
		}
		else if (chainY == y)
		{
			if (chainX > x)
			{
				rightList.RemoveRange(chainX-x-1, rightList.Count-chainX+x+1);
			}
			else
			{
				leftList.RemoveRange(x-chainX-1, leftList.Count-x+chainX+1);
			}
		}
	}

	/// <summary>
	/// Sizes two box colliders into a cross reaching at most two tiles each way. Each direction
	/// stops one tile short of a blocking tile or a tile holding a trap, and leaving the map clamps
	/// to 0 or tileCount-1.
	/// </summary>
	public void CreateCollider()
	{
		boxColls = GetComponents<BoxCollider2D>();

		int leftHit = x-2;
		int rightHit = x+2;
		int topHit = y+2;
		int bottomHit = y-2;
		
		for (int i=1; i<3; i++)
		{
			if (MazeUtil.IsValidPos(x-i, y))
			{
				if (mgr.mapInfo[x-i, y] >= 'a' || (mgr.trapObjs[x-i, y] != null))
				{
					leftHit = x-i + 1;
					break;
				}
			}
			else
			{
				leftHit = 0;
				break;
			}
		}
		
		for (int i=1; i<3; i++)
		{
			if (MazeUtil.IsValidPos(x+i, y))
			{
				if (mgr.mapInfo[x+i, y] >= 'a' || (mgr.trapObjs[x+i, y] != null))
				{
					rightHit = x+i - 1;
					break;
				}
			}
			else
			{
				rightHit = MazeUtil.tileCount - 1;
				break;
			}
		}
		
		for (int i=1; i<3; i++)
		{
			if (MazeUtil.IsValidPos(x, y-i))
			{
				if (mgr.mapInfo[x, y-i] >= 'a' || (mgr.trapObjs[x, y-i] != null))
				{
					bottomHit = y-i+1;
					break;
				}
			}
			else
			{
				bottomHit = 0;
				break;
			}
		}
		
		for (int i=1; i<3; i++)
		{
			if (MazeUtil.IsValidPos(x, y+i))
			{
				if (mgr.mapInfo[x, y+i] >= 'a' || (mgr.trapObjs[x, y+i] != null))
				{
					topHit = y+i-1;
					break;
				}
			}
			else
			{
				topHit = MazeUtil.tileCount - 1;
				break;
			}
		}

		// Lengths are in tile indices relative to this trap, and 0.5 is the thickness. Example:
		// with x=5, leftHit 4 and rightHit 7, the width is 3 and the centre offset is 5.5-5 = 0.5.
		Vector2 size = Vector2.one * 0.5F;
		Vector2 offset = Vector2.zero;
		
		size.x = (rightHit-leftHit);
		offset.x = ((rightHit+leftHit)/2.0F) - x;
		
		boxColls[0].enabled = true;
		boxColls[0].size = size;
		boxColls[0].center = offset;
			
		size = Vector2.one * 0.5F;
		offset = Vector2.zero;
		
		size.y = (topHit-bottomHit);
		offset.y = ((topHit+bottomHit)/2.0F) - y;
		
		boxColls[1].enabled = true;
		boxColls[1].size = size;
		boxColls[1].center = offset;
	}

	/// <summary>
	/// Lets another trap start this trap's fire sequence, as the napalm and marsh combos do.
	/// </summary>
	public void StartFireBy(bool isHide, float time)
	{
		StartCoroutine(StartFire(isHide, time));
	}

	/// <summary>
	/// Empties the whole arm that points toward the given tile, so a partner's flame does not run
	/// back over the trap that set it off. Any nonzero x difference picks left or right, whatever
	/// the y difference. With no x difference, a larger y picks top and anything else picks bottom.
	/// </summary>
	public void DelDir(int delX, int delY)
	{
		delX -= x;
		delY -= y;

		if (delX == 0)
		{
			if (delY > 0)
			{
				topList.Clear();
			}
			else
			{
				bottomList.Clear();
			}
		}
		else if (delX > 0)
		{
			rightList.Clear();
		}
		else
		{
			leftList.Clear();
		}
	}

	/// <summary>
	/// Plays the warning sound while NapalmOnOff blinks the sprite. The lists are only read after
	/// the wait, so DelDir calls made right after this coroutine starts still take effect.
	/// </summary>
	IEnumerator StartFire(bool isHide, float time)
	{
		audioSrc.clip = beforeSound;
		audioSrc.Play();

		StartCoroutine(NapalmOnOff(isHide, time));

		yield return new WaitForSeconds(time);

		audioSrc.Stop();
		audioSrc.clip = boomSound;
		audioSrc.Play();

		// Each piece starts at the centre and tweens to its own tile over 0.1*(i+1) seconds. Piece
		// i is i+1 tiles away, so every piece moves at one tile per 0.1 s and the flame seems to
		// grow outward. Example: the third piece covers 3 tiles in 0.3 s.
		float expandTime = 0.1f;

		// The loop runs to the longest arm, and shorter arms are skipped once their index runs
		// out.
		int max = Mathf.Max(Mathf.Max(leftList.Count, rightList.Count), 
		                    Mathf.Max(topList.Count, bottomList.Count));

		Vector3 centerPos = centerNapalm.transform.localPosition;
		Vector3 tmpPos = Vector3.zero;

		centerNapalm.SetActive(true);
		Debug.Log("max: " + max);
		for (int i=0; i<max; i++)
		{
			if (leftList.Count > i)
			{
				leftList[i].SetActive(true);
				tmpPos = leftList[i].transform.localPosition;
				leftList[i].transform.localPosition = centerPos;
				
				iTween.MoveTo(leftList[i], iTween.Hash("position", tmpPos
				                                       , "time", expandTime * (i+1)
				                                       , "easetype", iTween.EaseType.linear
				                                       , "islocal", true));
				leftList[i].GetComponent<Fire>().StartFire();
			}
			
			if (rightList.Count > i)
			{
				rightList[i].SetActive(true);
				tmpPos = rightList[i].transform.localPosition;
				rightList[i].transform.localPosition = centerPos;

				iTween.MoveTo(rightList[i], iTween.Hash("position", tmpPos
				                                       , "time", expandTime * (i+1)
				                                       , "easetype", iTween.EaseType.linear
				                                       , "islocal", true));
				rightList[i].GetComponent<Fire>().StartFire();
			}
			
			if (topList.Count > i)
			{
				topList[i].SetActive(true);
				tmpPos = topList[i].transform.localPosition;
				topList[i].transform.localPosition = centerPos;

				iTween.MoveTo(topList[i], iTween.Hash("position", tmpPos
				                                       , "time", expandTime * (i+1)
				                                       , "easetype", iTween.EaseType.linear
				                                       , "islocal", true));
				topList[i].GetComponent<Fire>().StartFire();
			}
			
			if (bottomList.Count > i)
			{
				bottomList[i].SetActive(true);
				tmpPos = bottomList[i].transform.localPosition;
				bottomList[i].transform.localPosition = centerPos;

				iTween.MoveTo(bottomList[i], iTween.Hash("position", tmpPos
				                                       , "time", expandTime * (i+1)
				                                       , "easetype", iTween.EaseType.linear
				                                       , "islocal", true));
				bottomList[i].GetComponent<Fire>().StartFire();
			}
		}
		
		// combo trap
		if (nextComboTrap != null)
		{
			// A cobweb partner is destroyed as soon as the flames have been launched.
			if (nextComboTrap.trapType.Equals(Trap.TrapType.COBWEB))
			{
				Destroy(nextComboTrap.gameObject);
			}	
		}
		
		// After fireTime, every piece still in the lists is told to end. The null checks skip
		// destroyed objects, which Unity reports as null.
		yield return new WaitForSeconds(fireTime);

		if (centerNapalm != null)
		{
			centerNapalm.GetComponent<Fire>().EndFire();
		}

		for (int i=0; i<leftList.Count; i++)
		{
			if (leftList[i] != null)
			{
				leftList[i].GetComponent<Fire>().EndFire();
			}
		}

		for (int i=0; i<rightList.Count; i++)
		{
			if (rightList[i] != null)
			{
				rightList[i].GetComponent<Fire>().EndFire();
			}
		}

		for (int i=0; i<topList.Count; i++)
		{
			if (topList[i] != null)
			{
				topList[i].GetComponent<Fire>().EndFire();
			}
		}

		for (int i=0; i<bottomList.Count; i++)
		{
			if (bottomList[i] != null)
			{
				bottomList[i].GetComponent<Fire>().EndFire();
			}
		}
		
		// Waits one frame before hiding the trap itself.
		yield return null;
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Unless hidden, blinks the sprite three times with on and off phases of time/6 each, so the
	/// six phases together last time and match StartFire's wait. Example: time 2 gives phases of
	/// about 0.33 s. The sprite ends invisible in both cases.
	/// </summary>
	IEnumerator NapalmOnOff(bool isHide, float time)
	{
		if (isHide)
		{
			mySprite.alpha = 0;
		}
		else
		{
			for (int i=0; i<3; i++)
			{
				mySprite.alpha = 1;
				yield return new WaitForSeconds(time/6);
				
				mySprite.alpha = 0;
				yield return new WaitForSeconds(time/6);
			}
		}

		yield return null;
	}
	
	/// <summary>
	/// Reacts only once, only to the Player tag, and not while isComboOn is set. SetCombo's result
	/// picks the case, and each case builds and starts this trap's flame in its own way.
	/// </summary>
	void OnTriggerEnter2D(Collider2D coll)
	{
		Debug.Log("trigger enter0");

		if (!isUsed && coll.CompareTag("Player") && !isComboOn)
		{
			Debug.Log("go napalm");
			
			// 콤보 처리
			TrapType comboTrapType = SetCombo();
			
			switch(comboTrapType)
			{
			case TrapType.NONE:
				gameMgr.ShowCut("Cut_napalm", 1);
				CreateFire(5);
				StartCoroutine(StartFire(false, napalmDefaultTime));
				break;
			// Two napalms: both build arms of up to 100 tiles, which blocking tiles and the map
			// edge shorten. This flame is cut at the partner's tile. The partner builds its arms
			// before DelDir empties the one pointing back here, because a later CreateFire would
			// replace the cleared list.
			case TrapType.NAPALM:
				gameMgr.ShowCut("Cut_napalm", 1);
				gameMgr.ShowCut("Cut_napalm", 2);
				CreateFire(100);
				DelFire(nextComboTrap.x, nextComboTrap.y);
				nextComboTrap.GetComponent<Napalm>().CreateFire(100);
				StartCoroutine(StartFire(false, napalmDefaultTime));
				nextComboTrap.GetComponent<Napalm>().StartFireBy(false, napalmDefaultTime);
				nextComboTrap.GetComponent<Napalm>().DelDir(x, y);
				break;
			// Pepper combo: a normal flame plus TrapBlack on the player, and the pepper trap is
			// destroyed.
			case TrapType.PEPPER:
				gameMgr.ShowCut("Cut_napalm", 1);
				CreateFire(5);
				StartCoroutine(StartFire(false, napalmDefaultTime));
				coll.GetComponent<Player>().TrapBlack(3.0f, 2);
				Destroy(nextComboTrap.gameObject);
				break;
			// Marsh combo: this flame stops at the marsh, whose Slow component gets ShowTrapf and
			// runs its own two-tile flame with the arm toward this trap emptied.
			case TrapType.MARSH:
				gameMgr.ShowCut("Cut_napalm", 1);
				gameMgr.ShowCut("Cut_marsh", 2);
				CreateFire(5);
				DelFire(nextComboTrap.x, nextComboTrap.y);
				StartCoroutine(StartFire(false, napalmDefaultTime));
				Slow tmpSlow = nextComboTrap.GetComponent<Slow>();
				tmpSlow.ShowTrapf(2.0f);
				tmpSlow.CreateFire(2);
				tmpSlow.DelDir(x, y);
				tmpSlow.StartFireBy(false, napalmDefaultTime);
				break;
			// Cobweb combo: the player gets TrapSpider with the cobweb's Spider, and StartFire
			// destroys the cobweb once the flames launch.
			case TrapType.COBWEB:
				gameMgr.ShowCut("Cut_napalm", 1);
				CreateFire(5);
				StartCoroutine(StartFire(false, napalmDefaultTime));
				coll.GetComponent<Player>().TrapSpider(5.0f, nextComboTrap.GetComponent<Spider>(), 2);
				break;
			// Fish combo: the flame stops at the fish trap, and its stop times are set to 4 and
			// 10.
			case TrapType.FISH:
				gameMgr.ShowCut("Cut_napalm", 1);
				CreateFire(5);
				DelFire(nextComboTrap.x, nextComboTrap.y);
				StartCoroutine(StartFire(false, napalmDefaultTime));
				nextComboTrap.GetComponent<Fish>().stopTimeMin = 4;
				nextComboTrap.GetComponent<Fish>().stopTime = 10;
				break;
			}
			
			// Any other combo type builds no flame but still uses up the trap. Disabling the first
			// BoxCollider2D keeps it from triggering again.
			isUsed = true;
			GetComponent<BoxCollider2D>().enabled = false;
		}
	}
}
