/*
 * Handles one slot in a map list. On selection it either opens the Make scene for an empty slot or
 * passes this slot's map details to MakeSelectMgr. On upload selection it clears the highlight on
 * the previously chosen slot and highlights this one. Both paths share the current choice through
 * Manager.
 */
using UnityEngine;

public class MapSlot : MonoBehaviour {

    private MakeSelectMgr makeSelMgr;
    private Manager mgr;

    // Slot 번호 (1~56)
    public string slotNum;
    // 맵 SEQ
    public int mapSeq;
    // 맵 난이도
    public string level;
    // 맵 이름
    public string mapName;
    // Map StringData
    public string mapStr;

	// Use this for initialization
	void Start () {
        // Both lookups run once here, and SlotSelect and SlotUpload assume both objects were
        // found.
        makeSelMgr = FindObjectOfType<MakeSelectMgr>();
        mgr = FindObjectOfType<Manager>();
    }

    void SlotSelect() {
        // An empty level marks a slot that holds no map.
        if (level.Equals(string.Empty)) {
            mgr.mapSlotNum = slotNum;
            mgr.mapSizeLevel = 0;
            // Records the current scene on the shared stack before switching to Make.
            mgr.sceneStack.Push(Application.loadedLevelName);
            Application.LoadLevel("Make");
        } else {
            makeSelMgr.MyMapInfo(slotNum, mapSeq, mapName, level);
        }
    }

    void SlotUpload() {
        GameObject mapGrid = GameObject.Find("slotGrid");

        string slotLv = mapGrid.transform.Find(mgr.mapSlotNum).GetComponent<MapSlot>().level;  // 이전에 선택한 SlotNumber의 Level정보를 가져옴

        if (slotLv.Equals(string.Empty)) {// 맵 소유 여부에 따른 후광 표시
            mapGrid.transform.Find(mgr.mapSlotNum).Find("slotMapLevel").GetComponent<UISprite>().spriteName = "Plus_Button";
        } else {
            mapGrid.transform.Find(mgr.mapSlotNum).Find("slotBack").GetComponent<UISprite>().spriteName = "Map_List_Scroll";
        }

        if (level.Equals(string.Empty)) {
            gameObject.transform.Find("slotMapLevel").GetComponent<UISprite>().spriteName = "Slot_Select_Check";
            // -1 stands for no map in the chosen slot.
            mgr.mapSeq = -1;
        } else {
            gameObject.transform.Find("slotBack").GetComponent<UISprite>().spriteName = "Slot_Select_Scroll_Check";
            mgr.mapSeq = mapSeq;
        }
        mgr.mapSlotNum = slotNum;
    }
}
