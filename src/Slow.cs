/*
 * A marsh trap that slows the player once, when the player's centre comes within 15 units. It adds
 * extra effects when the base class's SetCombo reports a partner trap type. For a napalm combo,
 * CreateFire builds a cross of fire pieces, DelDir drops the arm pointing at the partner trap, and
 * StartFire fans the pieces out from the centre, ends them after fireTime and deactivates this
 * trap. CreateFire has to run before DelDir and StartFire, because they read the centre piece and
 * the four arm lists it fills. Leaving the trap while slowed leaves a short-lived footprint
 * snapped to the 32-unit grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 늪
public class Slow : Trap
{
    /// <summary>
    /// Parent of every fire piece; CreateFire looks it up by the object name "Map".
    /// </summary>
    Transform mapGroup;

    public GameObject firePrefab;
    public GameObject fireLine;
    public GameObject fireEnd;
    public List<GameObject> fireList;
    /// <summary>
    /// Each arm list runs outward from the tile next to the centre, which StartFire relies on to
    /// give farther pieces longer tweens.
    /// </summary>
    public List<GameObject> leftList;
    public List<GameObject> rightList;
    public List<GameObject> topList;
    public List<GameObject> bottomList;
    /// <summary>
    /// StartFire uses the centre piece's position as the starting point that every arm piece tweens
    /// out from.
    /// </summary>
    public GameObject centerNapalm;

    /// <summary>
    /// Both values are passed straight to Player.TrapSlow. Spider can set slowAmount to 0.3 on this
    /// trap before it fires.
    /// </summary>
    public float slowTime = 3.0f;
    public float slowAmount = 0.5f;

    /// <summary>
    /// napalmDefaultTime is the delay before both crosses start in a napalm combo. fireTime is how
    /// long the pieces burn before EndFire.
    /// </summary>
    public float napalmDefaultTime = 2.0f;
    public float fireTime = 3.0f;

    // Use this for initialization
    void Start()
    {
        trapType = TrapType.MARSH;
    }

    /// <summary>
    /// Shared by every piece in CreateFire. z is set to -1 once, for the centre, and only x and y
    /// change after that, so the arm pieces also sit at z = -1.
    /// </summary>
    Vector3 tmpPos = Vector3.zero;

    /// <summary>
    /// Builds the fire cross up to range tiles in each direction, cut short by a blocking tile or
    /// the map edge. Each call loads the prefabs again, makes a new set of pieces and replaces the
    /// list references.
    /// </summary>
    public void CreateFire(int range)
    {
        firePrefab = Resources.Load("Prefabs/nCenter") as GameObject;
        fireLine = Resources.Load("Prefabs/nLine") as GameObject;
        fireEnd = Resources.Load("Prefabs/nEnd") as GameObject;

        mapGroup = GameObject.Find("Map").transform;

        fireList = new List<GameObject>();

        Vector3 fScale = new Vector3(25f, 25f, 1);

        int left = x;
        int right = x;
        int top = y;
        int bottom = y;
        bool isLeft = false;
        bool isRight = false;
        bool isTop = false;
        bool isBottom = false;

        // The scan starts at i = 0, the trap's own tile. The first tile with a char of 'a' or
        // above ends the arm one tile short of it, and an invalid position clamps the arm to
        // column 0. Example: x = 5, range = 2 and tile 3 blocked; at i = 2, left = 4.
        for (int i = 0; i < range + 1; i++)
        {
            if (MazeUtil.IsValidPos(x - i, y))
            {
                Debug.Log("x-i" + (x - i));
                if (gameMgr.mapInfo[x - i, y] >= 'a')
                {
                    isLeft = true;
                    left = x - i + 1;
                    break;
                }
            }
            else
            {
                isLeft = true;
                left = 0;
                break;
            }
        }
        // No stop within range means every checked tile was valid and open, so the arm runs the
        // full range.
        if (!isLeft)
        {
            left = x - range;
        }

        // Mirrors the left scan, clamping to mapWidth - 1 at the edge.
        for (int i = 0; i < range + 1; i++)
        {
            if (MazeUtil.IsValidPos(x + i, y))
            {
                if (gameMgr.mapInfo[x + i, y] >= 'a')
                {
                    isRight = true;
                    right = x + i - 1;
                    break;
                }
            }
            else
            {
                isRight = true;
                right = gameMgr.mapWidth - 1;
                break;
            }
        }
        if (!isRight)
        {
            right = x + range;
        }

        // Scans toward lower y, clamping to row 0.
        for (int i = 0; i < range + 1; i++)
        {
            if (MazeUtil.IsValidPos(x, y - i))
            {
                if (gameMgr.mapInfo[x, y - i] >= 'a')
                {
                    isBottom = true;
                    bottom = y - i + 1;
                    break;
                }
            }
            else
            {
                isBottom = true;
                bottom = 0;
                break;
            }
        }
        if (!isBottom)
        {
            bottom = y - range;
        }

        // Scans toward higher y, clamping to mapHeight - 1.
        for (int i = 0; i < range + 1; i++)
        {
            if (MazeUtil.IsValidPos(x, y + i))
            {
                if (gameMgr.mapInfo[x, y + i] >= 'a')
                {
                    isTop = true;
                    top = y + i - 1;
                    break;
                }
            }
            else
            {
                isTop = true;
                top = gameMgr.mapHeight - 1;
                break;
            }
        }
        if (!isTop)
        {
            top = y + range;
        }

        centerNapalm = Instantiate(firePrefab) as GameObject;

        centerNapalm.transform.parent = mapGroup;
        centerNapalm.transform.localScale = gameMgr.tileScale;

        // Grid to local position: both axes are multiplied by gameMgr.width.
        tmpPos.x = x * gameMgr.width;
        tmpPos.y = y * gameMgr.width;
        tmpPos.z = -1;
        centerNapalm.transform.localPosition = tmpPos;

        // This replaces the tileScale set above, so the centre ends at fScale like the arm pieces.
        centerNapalm.transform.localScale = fScale;

        // Every piece starts inactive; StartFire activates them.
        centerNapalm.SetActive(false);

        leftList = new List<GameObject>();
        rightList = new List<GameObject>();
        topList = new List<GameObject>();
        bottomList = new List<GameObject>();

        // left
        for (int i = x - 1; i >= left; i--)
        {
            GameObject napalm = null;
            if (i == left)
            {
                napalm = Instantiate(fireEnd) as GameObject;
            }
            else
            {
                napalm = Instantiate(fireLine) as GameObject;
            }

            napalm.transform.parent = mapGroup;
            napalm.transform.localScale = fScale;
            napalm.transform.localEulerAngles = new Vector3(0, 0, 90);

            tmpPos.x = i * gameMgr.width;
            tmpPos.y = y * gameMgr.width;
            napalm.transform.localPosition = tmpPos;

            leftList.Add(napalm);
            napalm.SetActive(false);
        }

        // right
        for (int i = x + 1; i <= right; i++)
        {
            GameObject napalm = null;
            if (i == right)
            {
                napalm = Instantiate(fireEnd) as GameObject;

            }
            else
            {
                napalm = Instantiate(fireLine) as GameObject;
            }

            napalm.transform.parent = mapGroup;
            napalm.transform.localScale = fScale;
            napalm.transform.localEulerAngles = new Vector3(0, 0, -90);

            tmpPos.x = i * gameMgr.width;
            tmpPos.y = y * gameMgr.width;
            napalm.transform.localPosition = tmpPos;

            rightList.Add(napalm);

            napalm.SetActive(false);
        }

        // top
        for (int i = y + 1; i <= top; i++)
        {
            GameObject napalm = null;
            if (i == top)
            {
                napalm = Instantiate(fireEnd) as GameObject;
            }
            else
            {
                napalm = Instantiate(fireLine) as GameObject;
            }

            napalm.transform.parent = mapGroup;
            napalm.transform.localScale = fScale;

            tmpPos.x = x * gameMgr.width;
            tmpPos.y = i * gameMgr.width;
            napalm.transform.localPosition = tmpPos;

            topList.Add(napalm);
            napalm.SetActive(false);
        }

        // bottom
        for (int i = y - 1; i >= bottom; i--)
        {
            GameObject napalm = null;

            if (i == bottom)
            {
                napalm = Instantiate(fireEnd) as GameObject;
            }
            else
            {
                napalm = Instantiate(fireLine) as GameObject;
            }

            napalm.transform.parent = mapGroup;
            napalm.transform.localScale = fScale;
            napalm.transform.localEulerAngles = new Vector3(0, 0, 180);

            tmpPos.x = x * gameMgr.width;
            tmpPos.y = i * gameMgr.width;
            napalm.transform.localPosition = tmpPos;

            bottomList.Add(napalm);
            napalm.SetActive(false);
        }
    }

    /// <summary>
    /// Runs StartFire as a coroutine on this object; time is the delay before the fire begins.
    /// </summary>
    public void StartFireBy(bool isHide, float time)
    {
        StartCoroutine(StartFire(isHide, time));
    }

    /// <summary>
    /// Turns an absolute tile into an offset from the trap, then clears the arm list facing it.
    /// Example: trap (5,5) and tile (5,8) give (0,3), so the top arm is cleared. An offset of (0,0)
    /// clears bottom. Otherwise the sign of x decides. Clearing only drops the references; the
    /// pieces stay inactive under mapGroup. It only has an effect after CreateFire, which replaces
    /// the lists.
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

    IEnumerator StartFire(bool isHide, float time)
    {
        yield return new WaitForSeconds(time);

        float expandTime = 0.1f;

        // The longest arm sets the loop count, so one loop covers all four arms.
        int max = Mathf.Max(Mathf.Max(leftList.Count, rightList.Count), Mathf.Max(topList.Count, bottomList.Count));

        Vector3 centerPos = centerNapalm.transform.localPosition;
        Vector3 tmpPos = Vector3.zero;
        centerNapalm.SetActive(true);

        // Every piece starts in the same frame. Piece i jumps to the centre and tweens back to its
        // own tile over 0.1 * (i + 1) seconds; for example, i = 2 takes 0.3 s. The fire therefore
        // reaches farther tiles later.
        for (int i = 0; i < max; i++)
        {
            if (leftList.Count > i)
            {
                leftList[i].SetActive(true);
                tmpPos = leftList[i].transform.localPosition;
                leftList[i].transform.localPosition = centerPos;
                iTween.MoveTo(leftList[i],
                iTween.Hash("position", tmpPos, "time", expandTime * (i + 1),
                "easetype", iTween.EaseType.easeOutSine, "islocal", true));
                leftList[i].GetComponent<Fire>().StartFire();
            }
            if (rightList.Count > i)
            {
                rightList[i].SetActive(true);
                tmpPos = rightList[i].transform.localPosition;
                rightList[i].transform.localPosition = centerPos;
                iTween.MoveTo(rightList[i],
                iTween.Hash("position", tmpPos, "time", expandTime * (i + 1),
                "easetype", iTween.EaseType.easeOutSine, "islocal", true));
                rightList[i].GetComponent<Fire>().StartFire();
            }
            if (topList.Count > i)
            {
                topList[i].SetActive(true);
                tmpPos = topList[i].transform.localPosition;
                topList[i].transform.localPosition = centerPos;
                iTween.MoveTo(topList[i],
                iTween.Hash("position", tmpPos, "time", expandTime * (i + 1),
                "easetype", iTween.EaseType.easeOutSine, "islocal", true));
                topList[i].GetComponent<Fire>().StartFire();
            }
            if (bottomList.Count > i)
            {
                bottomList[i].SetActive(true);
                tmpPos = bottomList[i].transform.localPosition;
                bottomList[i].transform.localPosition = centerPos;
                iTween.MoveTo(bottomList[i],
                iTween.Hash("position", tmpPos, "time", expandTime * (i + 1),
                "easetype", iTween.EaseType.easeOutSine, "islocal", true));
                bottomList[i].GetComponent<Fire>().StartFire();
            }
        }

        // EndFire reaches only the pieces still in the lists; pieces dropped by DelDir were never
        // activated here either.
        yield return new WaitForSeconds(fireTime);

        centerNapalm.GetComponent<Fire>().EndFire();
        for (int i = 0; i < leftList.Count; i++)
        {
            leftList[i].GetComponent<Fire>().EndFire();
        }
        for (int i = 0; i < rightList.Count; i++)
        {
            rightList[i].GetComponent<Fire>().EndFire();
        }
        for (int i = 0; i < topList.Count; i++)
        {
            topList[i].GetComponent<Fire>().EndFire();
        }
        for (int i = 0; i < bottomList.Count; i++)
        {
            bottomList[i].GetComponent<Fire>().EndFire();
        }

        // Fire pieces are parented to mapGroup, so deactivating this trap leaves them active. It
        // does stop the trap's own coroutines, such as a running ShowTrap.
        yield return null;

        gameObject.SetActive(false);
    }

    public void ShowTrapf(float time)
    {
        StartCoroutine(ShowTrap(time));
    }

    /// <summary>
    /// Shows the trap for time seconds, then hides it again.
    /// </summary>
    IEnumerator ShowTrap(float time)
    {
        SetVisible(true);
        yield return new WaitForSeconds(time);
        SetVisible(false);
    }

    void OnTriggerStay2D(Collider2D coll)
    {
        // isUsed makes this fire once per trap. Both positions compared below are local positions.
        if (isUsed == false)
        {
            if (coll.CompareTag("Player"))
            {
                if (Vector3.Distance(transform.localPosition, coll.transform.localPosition) < 15)
                {
                    if (isComboOn == false)
                    {
                        // SetCombo returns the partner's type, and nextComboTrap is the partner
                        // used below.
                        TrapType result = SetCombo();

                        Player player = coll.GetComponent<Player>();

                        switch (result)
                        {
                            // No combo: a plain slow, with the trap shown for 2 seconds.
                            case TrapType.NONE:
                                player.TrapSlow(slowAmount, slowTime, 1);
                                ShowTrapf(2);
                                break;
                            // This trap builds a range-2 cross without the arm toward the partner.
                            // The partner builds a range-5 fire and calls DelFire with this trap's
                            // tile. Both start after napalmDefaultTime, and the partner is marked
                            // used so it does not trigger on its own.
                            case TrapType.NAPALM:
                                ShowTrapf(2);
                                player.TrapSlow(slowAmount, slowTime, 1);

                                gameMgr.ShowCut("Cut_napalm", 2);
                                CreateFire(2);
                                DelDir(nextComboTrap.x, nextComboTrap.y);
                                StartCoroutine(StartFire(false, napalmDefaultTime));

                                Napalm fire = nextComboTrap.GetComponent<Napalm>();
                                fire.CreateFire(5);
                                fire.DelFire(x, y);
                                fire.StartFireBy(false, napalmDefaultTime);
                                fire.isUsed = true;
                                break;
                            // Pepper reverses movement with SetReverse(5.0f) and destroys the
                            // partner. This case applies no slow.
                            case TrapType.PEPPER:
                                gameMgr.ShowCut("Cut_marsh", 1);
                                gameMgr.ShowCut("Cut_pepper", 2);
                                // 반전
                                gameMgr.ChangeMoveReverse();
                                gameMgr.SetReverse(5.0f);

                                Destroy(nextComboTrap.gameObject);
                                break;
                            // Fish calls TrapStop and destroys the partner, with no slow.
                            case TrapType.FISH:
                                gameMgr.ShowCut("Cut_marsh", 1);
                                // 시간 멈추기
                                player.TrapStop(5, 5, false, 2);
                                Destroy(nextComboTrap.gameObject);
                                break;
                            // Two marshes halve the amount, so the default 0.5 becomes 0.25. The
                            // partner is destroyed.
                            case TrapType.MARSH:
                                player.TrapSlow(slowAmount * 0.5f, slowTime, 1);
                                gameMgr.ShowCut("Cut_marsh", 2);
                                Destroy(nextComboTrap.gameObject);
                                break;
                            // Cobweb slows the player and applies the partner Spider's effect. The
                            // partner is kept.
                            case TrapType.COBWEB:
                                player.TrapSlow(slowAmount, slowTime, 1);
                                player.TrapSpider(3, nextComboTrap.GetComponent<Spider>(), 2);
                                break;
                        }

                        // Set for every result, including ones not listed, so the trap never fires
                        // again.
                        isUsed = true;
                    }
                    else
                    {
                        // When a combo is already on, no lookup happens; the player gets a plain
                        // slow with last argument 2.
                        coll.GetComponent<Player>().TrapSlow(slowAmount, slowTime, 2);
                        isUsed = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs on every exit, whether or not the trap is used; a footprint appears only while the
    /// player is slowed.
    /// </summary>
    void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.CompareTag("Player"))
        {
            // 발자국

            var player = coll.GetComponent<Player>();
            if (player.isSlow == true)
            {
                var stamp = Instantiate(Resources.Load("Prefabs/footPrint")) as GameObject;
                stamp.transform.parent = player.gameMgr.mapGroup.transform;
                stamp.transform.localEulerAngles = FootPrintRot(player);
                stamp.transform.localPosition = FootPrintPos(player);
                stamp.transform.localScale = new Vector3(32, 32, 1);
                // The footprint removes itself after 3 seconds.
                Destroy(stamp, 3);
            }
        }
    }

    /// <summary>
    /// Snaps to the 32-unit grid. Example: (70, 47) becomes (2.19, 1.47), rounds to (2, 1) and ends
    /// at (64, 32, -1).
    /// </summary>
    Vector3 FootPrintPos(Player player)
    {
        Vector3 result = Vector3.zero;

        result = player.transform.localPosition / 32f;
        result.x = Mathf.RoundToInt(result.x) * 32;
        result.y = Mathf.RoundToInt(result.y) * 32;

        result.z = -1;

        return result;
    }


    /// <summary>
    /// Exact float checks: a zero or diagonal direction leaves a rotation of 0.
    /// </summary>
    Vector3 FootPrintRot(Player player)
    {
        // x is tested before y. The angles match the arms in CreateFire: right -90, left 90, down
        // 180.
        Vector2 playerDir = player.moveDirVector;
        Vector3 result = Vector3.zero;

        if (playerDir.x == 1)
        {
            result.z = -90;
        }
        else if (playerDir.x == -1)
        {
            result.z = 90;
        }
        else if (playerDir.y == 1)
        {
            result.z = 0;
        }
        else if (playerDir.y == -1)
        {
            result.z = 180;
        }
        return result;
    }
}
