/*
 * Finds a four-way grid path from the player's tile to a target tile, searching only a small
 * window of tiles around the player. FindPath reads the map and player from the GameManager on the
 * same object and sets the window fields. It then loops: it takes the front of the open list,
 * closes it, expands neighbours through GetNeighbor and isValidIdx, and re-sorts the open list
 * with SortOpenNode and NodeCompare, by dist and then depth. The window fields are shared state,
 * so isValidIdx and GetNeighbor rely on the window from the latest FindPath call. The result runs
 * from the target back to the start.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFind : MonoBehaviour {

    public int mapWidth;
    public int mapHeight;
    
    public int maxX;
    public int maxY;
    public int minX;
    public int minY;

    /// <summary>
    /// Returns null when the open list empties or after more than 50 expansions. A target outside
    /// the window is never generated as a neighbour, so it is only found when the player already
    /// stands on it.
    /// </summary>
    public List<Vector2> FindPath(int endX, int endY)
    {
        //맵크기 변경, 사라짐 처리
        GameManager GM = GetComponent<GameManager>();

        Transform Player = GM.player.transform;
        char[,] screenTiles = GM.mapInfo;

        mapWidth = GM.mapWidth;
        mapHeight = GM.mapHeight;

        int startX = 0;
        int startY = 0;

        // Player tile is the local position divided by 32 and rounded; for example, x = 70 gives
        // 2.1875, which rounds to 2.
        startX = Mathf.RoundToInt(Player.localPosition.x / 32f);
        startY = Mathf.RoundToInt(Player.localPosition.y / 32f);

        //도착지점
        PathNode endNode = new PathNode();
        endNode.x = endX;
        endNode.y = endY;

        // Window X is usually 4 tiles each side, 9 columns in all. Near the left edge it is 0..7,
        // and near the right edge it is the last 8 columns. For example, startX = 10 with mapWidth
        // = 20 gives 6..14.
        if (startX > 3)
        {
            if (startX < mapWidth - 4)
            {
                minX = startX - 4;
                maxX = startX + 4;
            }
            else
            {
                minX = mapWidth - 8;
                maxX = mapWidth - 1;
            }
        }
        else
        {
            minX = 0;
            maxX = 7;
        }
        // Window Y is usually 7 tiles below and 4 above, 12 rows in all. Near the bottom it is
        // 0..10, and near the top it is the last 11 rows. For example, startY = 3 gives 0..10.
        if (startY > 6)
        {
            if (startY < mapHeight - 4)
            {
                maxY = startY + 4;
                minY = startY - 7;
            }
            else
            {
                minY = mapHeight - 11;
                maxY = mapHeight - 1;
            }
        }
        else
        {
            minY = 0;
            maxY = 10;
        }

        //열린, 닫힌 리스트
        List<PathNode> open = new List<PathNode>();
        List<PathNode> close = new List<PathNode>();

        List<Vector2> path = new List<Vector2>();

        int idx;
        // pDepth counts expansions, not steps along a path. It is passed to CalcDist for every
        // neighbour made in that expansion and ends the search once it passes 50.
        int pDepth = 0;

        PathNode pCur;
        PathNode pNode = new PathNode();

        pNode.x = startX;
        pNode.y = startY;
        pNode.depth = pDepth;

        open.Add(pNode);

        List<PathNode> pList = new List<PathNode>();

        while (true)
        {
            if (open.Count == 0)
                break;

            // The open list is re-sorted after every expansion, so index 0 holds the lowest dist,
            // with ties going to the lower depth.
            pCur = open[0];
            open.RemoveAt(0);

            if (endNode.IsSamePos(pCur)) // 길찾기 완료
            {

                // Parent links are followed until one is null, so path[0] is the target and the
                // last entry is the start tile.
                while (pCur != null)
                {
                    path.Add(new Vector2(pCur.x, pCur.y));
                    pCur = pCur.nParent;
                }
                return path;
            }

            //현재 위치 닫힌노드 추가
            pCur = InsertCloseNode(pCur, ref close);
            ++pDepth;

            pList.Clear();
            pList = GetNeighbor(pCur, screenTiles);

            for (idx = 0; idx < pList.Count; ++idx)
            {
                // Closed positions are skipped, which stops two adjacent tiles from adding each
                // other back forever.
                if (FindFromCloseNode(pList[idx], ref close) == true)
                {
                    continue;
                }
                pList[idx].CalcDist(endNode, pDepth);
                pList[idx].SetParent(pCur);

                InsertOpenNode(pList[idx], ref open, ref close);
            }

            //열린 목록 정렬
            SortOpenNode(ref open);

            if (pDepth > 50)
                break;
        }

        return null;
    }

    /// <summary>
    /// Returns true when p1 may stay ahead of p2: either its dist is lower, or the dist is equal
    /// and its depth is lower or equal. Full ties return true, so the bubble sort never swaps equal
    /// nodes and its loop ends.
    /// </summary>
    public bool NodeCompare(PathNode p1, PathNode p2)
    {
        if (p1.dist < p2.dist)
        {
            return true;
        }
        else if (p1.dist > p2.dist)
        {
            return false;
        }
        else
        {
            if (p1.depth < p2.depth)
            {
                return true;
            }
            else if (p1.depth == p2.depth)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs repeated adjacent-swap passes until one pass makes no swap. Lists of 0 or 1 nodes
    /// return at once.
    /// </summary>
    public void SortOpenNode(ref List<PathNode> openList)
    {
        if (openList.Count < 2)
            return;

        PathNode pTemp;
        bool bRep = true;

        while (bRep)
        {
            bRep = false;

            for (int idx = 0; idx < (openList.Count - 1); ++idx)
            {
                if (NodeCompare(openList[idx], openList[idx + 1]) == false)
                {
                    pTemp = openList[idx];
                    openList[idx] = openList[idx + 1];
                    openList[idx + 1] = pTemp;
                    bRep = true;
                }
            }
        }
    }

    /// <summary>
    /// If the position is already open, the new node takes its slot in place, and the older node
    /// moves to the closed list. That position then counts as closed for later expansions.
    /// Otherwise the node is appended, and the next SortOpenNode places it.
    /// </summary>
    void InsertOpenNode(PathNode pNode, ref List<PathNode> openList, ref List<PathNode> closeList)
    {
        //중복노드 점검
        for (int idx = 0; idx < openList.Count; ++idx)
        {
            if (openList[idx].IsSamePos(pNode) == true)
            {
                InsertCloseNode(openList[idx], ref closeList);
                openList[idx] = pNode;
                return;
            }
        }

        openList.Add(pNode);
    }

    PathNode InsertCloseNode(PathNode pNode, ref List<PathNode> closeList)
    {
        closeList.Add(pNode);
        return pNode;
    }

    bool FindFromCloseNode(PathNode pNode, ref List<PathNode> closeList)
    {
        for (int idx = 0; idx < closeList.Count; ++idx)
        {
            if (closeList[idx].IsSamePos(pNode) == true)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Checks neighbours in the order x-1, y-1, x+1, y+1, and only inside the window. A tile char
    /// below 'a' is walkable; 'a' or above blocks. Tiles are indexed [x, y].
    /// </summary>
    public List<PathNode> GetNeighbor(PathNode pNode, char[,] screenTiles)
    {
        List<PathNode> pList = new List<PathNode>();

        for (int i = -1; i <= 1; i++)
        {
            if (i != 0)
            {
                if (isValidIdx(pNode.x + i, pNode.y))
                {
                    if (screenTiles[pNode.x + i, pNode.y] < 'a')
                    {
                        PathNode node = new PathNode();
                        node.x = pNode.x + i;
                        node.y = pNode.y;
                        pList.Add(node);
                    }
                }
                if (isValidIdx(pNode.x, pNode.y + i))
                {
                    if (screenTiles[pNode.x, pNode.y + i] < 'a')
                    {
                        PathNode node = new PathNode();
                        node.x = pNode.x;
                        node.y = pNode.y + i;
                        pList.Add(node);
                    }
                }
            }
        }

        return pList;
    }

    /// <summary>
    /// The window bounds are inclusive at both ends, and they are the only bounds checked here, not
    /// the map size.
    /// </summary>
    bool isValidIdx(int x, int y)
    {
        //맵 사이즈 검사
        if (x < minX || x > maxX || y < minY || y > maxY)
            return false;
        return true;
    }

}
