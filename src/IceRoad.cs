using UnityEngine;

/// <summary>
/// Marks an ice tile (GameManager.LoadMap adds it). Player does the sliding itself through the
/// IceTile tag.
/// </summary>
public class IceRoad : MonoBehaviour {
}
