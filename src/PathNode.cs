using UnityEngine;

/// <summary>
/// One cell of PathFind's best-first search. dist is the distance left to the end cell and depth
/// the expansion count it was reached at; nParent leads back to the start.
/// </summary>
public class PathNode {
	public int x;
	public int y;
	public int depth;
	public int dist;
	public PathNode nParent;

	public bool IsSamePos( PathNode node ) {
		return x == node.x && y == node.y;
	}

	public void CalcDist( PathNode endNode, int curDepth ) {
		depth = curDepth;
		dist = Mathf.Abs( endNode.x - x ) + Mathf.Abs( endNode.y - y );
	}

	public void SetParent( PathNode parent ) {
		nParent = parent;
	}
}
