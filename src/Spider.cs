/*
 * A cobweb trap that picks its combo when the player steps in but applies its effect when the
 * player leaves. On the first stay with the player's centre within 15 units and no combo on, it
 * calls SetCombo once, stores the result, and tunes a fish or marsh partner; isSet stops repeat
 * calls while the player stays. On exit, the stored result picks the web length and any partner
 * change, and the trap is marked used.
 */
using UnityEngine;

// 거미줄
public class Spider : Trap
{
    /// <summary>
    /// Web duration passed to TrapSpider in most cases; two cobwebs pass 10 instead.
    /// </summary>
    float cobwebTime = 5;

    TrapType comboTrapResult;

    bool isSet = false;

    // Use this for initialization
    void Start()
    {
        trapType = TrapType.COBWEB;
    }

    void OnTriggerStay2D(Collider2D coll)
    {
        if (isUsed == false && isSet == false)
        {
            if (coll.CompareTag("Player"))
            {
                if (Vector3.Distance(transform.localPosition, coll.transform.localPosition) < 15)
                {
                    if (isComboOn == false)
                    {
                        comboTrapResult = SetCombo();

                        switch (comboTrapResult)
                        {
                            case TrapType.FISH:
                                // The same fish and marsh tuning is applied again on exit.
                                nextComboTrap.GetComponent<Fish>().stopTimeMin = 3.0f;
                                nextComboTrap.GetComponent<Fish>().stopTime = 6.0f;
                                break;
                            case TrapType.MARSH:
                                nextComboTrap.GetComponent<Slow>().slowAmount = 0.3f;
                                break;
                        }

                        // 중간에 캐릭터 들어오면
                        isSet = true;
                    }
                }
            }
        }
    }


    void OnTriggerExit2D(Collider2D coll)
    {
        Debug.Log("exit");
        // Exit does not check isSet. It acts on whatever comboTrapResult holds, which is the
        // field's default if the stay check never passed.
        if (isUsed == false)
        {
            if (coll.CompareTag("Player"))
            {
                if (isComboOn == false)
                {

                    Player player = coll.GetComponent<Player>();

                    switch (comboTrapResult)
                    {
                        case TrapType.NONE:
                            player.TrapSpider(cobwebTime, this, 1);
                            break;
                        // The napalm partner builds a range-7 fire, drops the arm toward this web
                        // with DelDir, starts after 2 seconds and is marked used.
                        case TrapType.NAPALM:
                            Debug.Log("cobweb + napalm");
                            player.TrapSpider(cobwebTime, this, 1);
                            gameMgr.ShowCut("Cut_napalm", 2);

                            Napalm fire = nextComboTrap.GetComponent<Napalm>();
                            fire.CreateFire(7);
                            fire.DelDir(x, y);
                            fire.StartFireBy(false, 2.0f);
                            fire.isUsed = true;
                            break;
                        case TrapType.PEPPER:


                            player.TrapSpider(cobwebTime, this, 1);

                            // Pepper leaves the partner in place and only sets its Black
                            // defaultSize.
                            nextComboTrap.GetComponent<Black>().defaultSize = new Vector3(10, 10, 10);

                            break;
                        case TrapType.FISH:

                            player.TrapSpider(cobwebTime, this, 1);

                            nextComboTrap.GetComponent<Fish>().stopTimeMin = 3.0f;
                            nextComboTrap.GetComponent<Fish>().stopTime = 6.0f;
                            break;
                        case TrapType.MARSH:

                            player.TrapSpider(cobwebTime, this, 1);
                            nextComboTrap.GetComponent<Slow>().slowAmount = 0.3f;
                            break;

                        // Two cobwebs give 10 instead of cobwebTime's 5, and the partner is
                        // destroyed.
                        case TrapType.COBWEB:

                            player.TrapSpider(10, this, 1);

                            gameMgr.ShowCut("Cut_cobweb", 2);
                            Destroy(nextComboTrap.gameObject);
                            break;
                    }

                    // Set for every result, after which both handlers do nothing.
                    isUsed = true;
                }
            }
        }
    }
}
