using UnityEngine;

/// <summary>
/// A user-map row of the Custom scene: CustomManager.ListView fills it and RankView reads it.
/// </summary>
public class CustomButton : MonoBehaviour {
	public int seq;
	public string makeNickname;
	public string mapName;
	public string mapLevel;
}
