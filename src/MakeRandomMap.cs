/*
 * Generates a random maze by a depth-first walk with backtracking and returns it as a flat
 * character string. MakeMap resets every cell to unvisited with all four walls, pushes a random
 * start cell onto visitedStack and calls VisitCell. VisitCell asks GetNextPoint for a random
 * unvisited neighbour, removes the shared wall from both cells and recurses, popping the stack to
 * step back when no neighbour is left. Because walls are removed only toward unvisited cells,
 * every cell ends up reachable and no loops form. The wall bits left in cells are then written out
 * as characters, while mapInfo only tracks visited state during generation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class MakeRandomMap : MonoBehaviour
{
    /// <summary>
    /// 'E' marks an unvisited cell and '0' a visited one; isValidPoint reads this so the walk never
    /// re-enters a cell.
    /// </summary>
    public char[,] mapInfo;
    private int _height; //미로의 세로 길이 (행)
    private int _width; //미로의 가로 길이 (열)
    private List<Point> neighborList;
    private Point tmpPoint;
    private MakeManager mMgr;
    private int StartX = 0;
    private int StartY = 0;
    private bool isEndPosSet = false;

    /// <summary>
    /// Each flag is a wall on one side, so a cell's value is the sum of its remaining walls;
    /// Initial is 15, all four walls standing.
    /// </summary>
    public enum CellState
    {
        Top = 1,
        Right = 2,
        Bottom = 4,
        Left = 8,
        Initial = Top | Right | Bottom | Left,
    }
    /// <summary>
    /// Indexed [x, y] like mapInfo and sized width by height.
    /// </summary>
    private CellState[,] cells;
    /// <summary>
    /// Holds the path back from the current cell; backtracking pops from it, and the walk ends once
    /// it is empty.
    /// </summary>
    private Stack<Point> visitedStack;

    private class Point
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// The result has (2*width-1) rows of (2*height-1) characters joined with no separator. Cells
    /// are '0', and the slots between and diagonal to cells hold 'a' for a wall and '0' for an
    /// opening. For width 2 and height 2 this gives 9 characters.
    /// </summary>
    public string MakeMap(int width, int height)
    {
        mMgr = GetComponent<MakeManager>();
        _height = height;
        _width = width;
        mapInfo = new char[width, height];
        cells = new CellState[width, height];
        visitedStack = new Stack<Point>();
        neighborList = new List<Point>();
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                mapInfo[x, y] = 'E'; // All Unvisited
                cells[x, y] = CellState.Initial;
            }
        }

        // Random.Range with ints excludes the upper bound, so the start is any cell from (0,0) to
        // (width-1, height-1).
        int currendX = Random.Range(0, width);
        int currendY = Random.Range(0, height);

        tmpPoint = new Point();
        tmpPoint.x = currendX;
        tmpPoint.y = currendY;

        // set start position
        visitedStack.Push(tmpPoint);

        VisitCell(currendX, currendY);

        StringBuilder tmpStrBuild = new StringBuilder();
        for (int x = 0; x < width; x++)
        {
            // lineLB builds the in-between row after row x: the Right wall toward x+1 alternates
            // with corner pieces. It stays empty for the last x, so no trailing row is added.
            StringBuilder lineLB = new StringBuilder();
            for (int y = 0; y < height; y++)
            {
                // Each cell is an open '0'; the character after it, except in the last column, is
                // the Top wall between y and y+1.
                tmpStrBuild.Append('0');
                if (x < width - 1)
                {
                    if ((cells[x, y] & CellState.Right) != 0)
                    {
                        lineLB.Append('a');
                    }
                    else
                    {
                        lineLB.Append('0');
                    }
                }
                if (!(y == height - 1))
                {
                    if ((cells[x, y] & CellState.Top) != 0)
                    {
                        tmpStrBuild.Append('a');
                    }
                    else
                    {
                        tmpStrBuild.Append('0');
                    }
                    if (x < width - 1)
                    {
                        // A corner is a wall if this cell still has its Top or Right wall.
                        // Otherwise it is a wall only when both the Right wall of the cell at y+1
                        // and the Top wall of the cell at x+1 remain.
                        if ((cells[x, y] & CellState.Top) != 0 || (cells[x, y] & CellState.Right) != 0)
                        {
                            lineLB.Append('a');
                        }
                        else if (x + 1 < width && y + 1 < height)
                        {
                            if ((cells[x, y + 1] & CellState.Right) != 0 && (cells[x + 1, y] & CellState.Top) != 0)
                                lineLB.Append('a');
                            else
                                lineLB.Append('0');
                        }
                        else
                            lineLB.Append('0');
                    }

                }
            }
            // Added after row x's own cells, so cell rows and in-between rows alternate.
            tmpStrBuild.Append(lineLB);
        }
        return tmpStrBuild.ToString();
    }

    /// <summary>
    /// Each forward step and each backtracking pop is a nested call, so a maze of N cells goes
    /// about 2N calls deep before unwinding.
    /// </summary>
    public void VisitCell(int x, int y)
    {
        mapInfo[x, y] = '0';
        Point nextPoint = GetNextPoint(x, y);

        if (nextPoint != null)
        {
            // go next point
            if (nextPoint.x > x)
            {
                cells[x, y] = cells[x, y] - (int)CellState.Right;
                cells[nextPoint.x, nextPoint.y] = cells[nextPoint.x, nextPoint.y] - (int)CellState.Left;
            }
            else if (nextPoint.x < x)
            {
                cells[x, y] = cells[x, y] - (int)CellState.Left;
                cells[nextPoint.x, nextPoint.y] = cells[nextPoint.x, nextPoint.y] - (int)CellState.Right;
            }
            else if (nextPoint.y > y)
            {
                cells[x, y] = cells[x, y] - (int)CellState.Top;
                cells[nextPoint.x, nextPoint.y] = cells[nextPoint.x, nextPoint.y] - (int)CellState.Bottom;
            }
            else if (nextPoint.y < y)
            {
                cells[x, y] = cells[x, y] - (int)CellState.Bottom;
                cells[nextPoint.x, nextPoint.y] = cells[nextPoint.x, nextPoint.y] - (int)CellState.Top;
            }

            visitedStack.Push(nextPoint);

            VisitCell(nextPoint.x, nextPoint.y);
        }
        else if (visitedStack.Count > 0)
        {
            // The popped point can be the current cell itself, pushed when it was entered.
            // Revisiting it finds no neighbours again and pops the next entry, which is how the
            // walk steps back. When the stack empties, the recursion unwinds and generation ends.
            Point popPoint = visitedStack.Pop();
            if (popPoint != null)
            {
                VisitCell(popPoint.x, popPoint.y);
            }
        }
    }

    /// <summary>
    /// Candidates are gathered in the order left, right, y-1, y+1, and one is picked uniformly;
    /// null means a dead end. neighborList and tmpPoint are replaced on each call.
    /// </summary>
    private Point GetNextPoint(int x, int y)
    {
        neighborList = new List<Point>();
        if (isValidPoint(x - 1, y))
        {
            tmpPoint = new Point();
            tmpPoint.x = x - 1;
            tmpPoint.y = y;
            neighborList.Add(tmpPoint);
        }
        if (isValidPoint(x + 1, y))
        {
            tmpPoint = new Point();
            tmpPoint.x = x + 1;
            tmpPoint.y = y;
            neighborList.Add(tmpPoint);
        }
        if (isValidPoint(x, y - 1))
        {
            tmpPoint = new Point();
            tmpPoint.x = x;
            tmpPoint.y = y - 1;
            neighborList.Add(tmpPoint);
        }
        if (isValidPoint(x, y + 1))
        {
            tmpPoint = new Point();
            tmpPoint.x = x;
            tmpPoint.y = y + 1;
            neighborList.Add(tmpPoint);
        }

        if (neighborList.Count > 0)
        {
            int index = Random.Range(0, neighborList.Count);
            return neighborList[index];
        }

        return null;
    }
    /// <summary>
    /// A cell is a candidate only if it lies inside the grid and is still 'E'.
    /// </summary>
    private bool isValidPoint(int x, int y)
    {
        if (x < 0 || x >= _width || y < 0 || y >= _height)
        {
            return false;
        }

        if (!mapInfo[x, y].Equals('E'))
        {
            return false;
        }

        return true;
    }
}
