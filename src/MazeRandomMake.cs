/*
 * Builds a random 20 by 20 maze with a recursive backtracker and logs it. Maze closes every cell,
 * then VisitCell carves from a random cell using Shuffle, GetNeighbours and OppositeWall. Display
 * and MapStrCalc only read _cells and its size, so they must run after Maze, as RandomMap does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public partial class MazeRandomMake : MonoBehaviour {
	int count = 0;
	
#region cell state flag structure
	/// <summary>
	/// Bits 1 to 8 are the four walls and 128 marks a visited cell; Initial is 15, a fully closed
	/// cell.
	/// </summary>
	public enum CellState
	{
		Top = 1, Right = 2, Bottom = 4, Left = 8, Visited = 128, Initial = Top | Right | Bottom | Left,
	}
#endregion
	
#region cell state marking method	
	CellState[,] _cells;
	public void RandomMap ()
	{
		Maze (20, 20);
		Display();
		MapStrCalc();
	}
	
	int _width, _height;
	System.Random _rng;
	
	/// <summary>
	/// Lazy Fisher-Yates: each step yields a random one of the first i+1 items, then moves the last
	/// unused item into that slot, so every item comes out exactly once.
	/// </summary>
	public IEnumerable<T> Shuffle<T>(IEnumerable<T> source, System.Random rng)
	{
		T[] elements = source.ToArray();
		for (int i = elements.Length-1; i >= 0; i--)
		{
			int swapIndex = rng.Next(i + 1);
			yield return elements[swapIndex];
			elements[swapIndex] = elements[i];
		}	
	}
	
	/// <summary>
	/// Shifting two bit places pairs opposite walls: Top 1 gives Bottom 4 and Left 8 gives Right 2,
	/// while the 0xf mask drops the bit pushed past Left.
	/// </summary>
	public CellState OppositeWall(CellState orig)
	{
		return (CellState)((((int)orig >> 2) | ((int)orig << 2)) & 0xf);
	}
	
	public void Maze (int width, int height)
	{
	    _width = width;
	    _height = height;
	    _cells = new CellState[width, height];
	    for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				_cells[x, y] = CellState.Initial;
			}
		}
	 
	    _rng = new System.Random();
	    int firstX = _rng.Next(0, width);
	    int firstY = _rng.Next(0, height);
	    Debug.Log("first x,y : " + firstX + "," + firstY);
	    VisitCell(firstX, firstY);
	}

	/// <summary>
	/// Recursive backtracker: marks the cell visited, then carves into each unvisited neighbour in
	/// random order, removing the shared wall on both sides.
	/// </summary>
	void VisitCell (int x, int y)
	{
		this[x, y] |= CellState.Visited;
		// Where is evaluated lazily, so a neighbour that a deeper call reaches first is skipped
		// when its turn comes; recursion can go up to 400 cells deep on a 20 by 20 grid.
		foreach (RemoveWallAction p in Shuffle(GetNeighbours(new Vector2(x, y)), _rng).Where(n => (this[(int)n.Neighbour.x, (int)n.Neighbour.y] & CellState.Visited) == 0))
		{
			// Subtraction clears the wall bit because an unvisited neighbour still has all its
			// walls, so the shared wall is set on both sides.
			this[x, y] -= p.Wall;
			this[(int)p.Neighbour.x, (int)p.Neighbour.y] -= OppositeWall(p.Wall);
			VisitCell((int)p.Neighbour.x, (int)p.Neighbour.y);
		}
	}

	public CellState this[int x, int y]
	{
	    get { return _cells[x, y]; } 
	    set { _cells[x, y] = value; }
	}
	
	public struct RemoveWallAction
	{
		public Vector2 Neighbour;
		public CellState Wall;
	}
	
	public IEnumerable<RemoveWallAction> GetNeighbours(Vector2 p)
	{
		if (p.x > 0) yield return new RemoveWallAction { Neighbour = new Vector2(p.x - 1, p.y), Wall = CellState.Left };
		if (p.y > 0) yield return new RemoveWallAction { Neighbour = new Vector2(p.x, p.y - 1), Wall = CellState.Top };
		if (p.x < _width - 1) yield return new RemoveWallAction { Neighbour = new Vector2(p.x + 1, p.y), Wall = CellState.Right };
		if (p.y < _height - 1) yield return new RemoveWallAction { Neighbour = new Vector2(p.x, p.y + 1), Wall = CellState.Bottom };
	}
#endregion
	
#region Console Display

	public void MapStrCalc(){
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for (int x = 0; x < _width; x++) {
			for (int y = 0; y < _height; y++) {
				Debug.Log(x + "," + y + ":" + this[x,y]);
				
				// Visited is 128, above all four wall bits together (15), so this is true exactly
				// when the Visited bit is set.
				if(this[x,y] >= CellState.Visited){
					sb.Append("0");
				}
				else{
					sb.Append("a");
				}
			}
		}
	}
	
	public void Display()
	{
		string firstRow = string.Empty;
		for (int y = 0; y < _height; y++)
		{
			System.Text.StringBuilder topLine = new System.Text.StringBuilder();
			System.Text.StringBuilder middleLine = new System.Text.StringBuilder();
			for (int x = 0; x < _width; x++)
			{
				// Each cell becomes three characters, 'a' for wall and '0' for open: a closed top
				// gives aaa, an open one a00, and the trailing 'a' closes the right edge.
				topLine.Append((this[x, y] & CellState.Top) != 0 ? "aaa" : "a00");
				middleLine.Append((this[x, y] & CellState.Left) != 0 ? "a00" : "000");
			}
			if (firstRow == string.Empty)
			{
				firstRow = topLine.ToString();
			}
			Debug.Log(topLine + "a");
			Debug.Log(middleLine + "a");
			Debug.Log(middleLine + "a");
		}
		Debug.Log(firstRow);
	}
#endregion
	
}
