/*
 * Builds BoxCollider sets on a GameObject. It makes either a single box, or a frame of boxes that
 * covers the whole screen area except one rectangular hole. For the frame, the screen is turned
 * into an integer Set per axis and Cut removes the hole's span. Result then splits each axis into
 * alternating kept and cut runs, and the two run lists are crossed to place one box per cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace CardDefense
{
	public class BlockFactory
	{
		/// <summary>
		/// Center and size are used as given in go's local space; depth is fixed at 1 and center z
		/// at 0.
		/// </summary>
		public static void Create(GameObject go, float fX, float fY, float fWidth, float fHeight)
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			
			box.center = new Vector3(fX, fY, 0);
			box.size = new Vector3(fWidth, fHeight, 1);
		}
		
		public static void CreateHole(GameObject go, float fX, float fY, float fWidth, float fHeight)
		{
			// activeHeight divided by the pixel height converts pixels to UI units: activeHeight
			// 640 on a 1280x720 screen gives scale 0.889, so the area is 1138 by 640 and setX
			// spans -569 to 569.
			float scale = (float)Utils.GetUIRoot().activeHeight / Screen.height;
			float fActualWidth = Mathf.Round(Screen.width * scale);
			float fActualHeight = Mathf.Round(Screen.height * scale);
			
			Set setX = new Set(-fActualWidth * 0.5f, fActualWidth * 0.5f);
			Set setY = new Set(-fActualHeight * 0.5f, fActualHeight * 0.5f);
			
			Vector2 posCenter = new Vector2(fX, fY);
			Vector2 size = new Vector2(fWidth, fHeight);
			
			Vector2 min = posCenter - size * 0.5f;
			Vector2 max = posCenter + size * 0.5f;
			
			// The hole is given by its center, so min and max lie half its size either side, and
			// that span is removed from each axis.
			setX.Cut(min.x, max.x);
			setY.Cut(min.y, max.y);
			
			CreateHole(go, setX, setY);
		}
		
		/// <summary>
		/// go must have a parent, because transform.parent is read for every box placed.
		/// </summary>
		public static void CreateHole(GameObject go, Set setX, Set setY)
		{
			var listY = setY.Result();
			var listX = setX.Result();
			for(int i = 0; i < listY.Count; i++)
			{
				var tripletY = listY[i];
				for(int j = 0; j < listX.Count; j++)
				{
					var tripletX = listX[j];
					Vector2? sizeX = null, sizeY = null;
					// third is 1 for a kept run and 0 for a cut run; a cell gets a box when both
					// axes are kept or exactly one is, so only the cell where both are cut stays
					// open, and that cell is the hole.
					if(tripletX.third == 1 && tripletY.third == 1)
					{
						sizeX = new Vector2(tripletX.first, tripletX.second);
						sizeY = new Vector2(tripletY.first, tripletY.second);
					}
					else if(tripletX.third != tripletY.third)
					{
						sizeX = new Vector2(tripletX.first, tripletX.second);
						sizeY = new Vector2(tripletY.first, tripletY.second);
					}
					
					if(sizeX != null && sizeY != null)
					{
						BoxCollider box = go.AddComponent<BoxCollider>();
						box.size = new Vector3(sizeX.Value.y - sizeX.Value.x, sizeY.Value.y - sizeY.Value.x, 1);	
						// adjust to local position
						Vector3 posParent = go.transform.localPosition + go.transform.parent.localPosition;
						box.center = new Vector3((sizeX.Value.y + sizeX.Value.x) * 0.5f - posParent.x, 
						                         (sizeY.Value.y + sizeY.Value.x) * 0.5f - posParent.y, 0);	
					}
				}
			}
		}
		
		/// <summary>
		/// One run of an axis: first is the start, second the exclusive end, and third marks kept
		/// (1) or cut (0).
		/// </summary>
		public struct Triplet
		{
			public int first;
			public int second;
			public int third;
			
			public Triplet(int first, int second, int third)
			{
				this.first = first;
				this.second = second;
				this.third = third;
			}
		}
		
		public struct Set
		{
			private int mFrom;
			private int mTo;
			/// <summary>
			/// A deferred query; each Cut chains another Except onto it, and nothing is evaluated
			/// until Result walks it.
			/// </summary>
			private IEnumerable<int> mSet;
			
			public Set(float from, float to)
			{
				mFrom = Mathf.FloorToInt(from);
				mTo = Mathf.FloorToInt(to);
				
				// Holds mFrom up to mTo - 1; a to below from gives a negative count, which
				// Enumerable.Range rejects with ArgumentOutOfRangeException.
				mSet = Enumerable.Range(mFrom, mTo - mFrom);
			}
			
			public void Cut(float from, float to)
			{
				int temp_from = Mathf.FloorToInt(from);
				int temp_to = Mathf.FloorToInt(to);
				
				mSet = mSet.Except( Enumerable.Range(temp_from, temp_to - temp_from) );
			}
			
			/// <summary>
			/// Walks the remaining values in order, with count as the next expected value and last
			/// as the start of the current kept run; a jump past count closes that run and records
			/// the skipped span as a cut run. Example: Set(-5, 5) with Cut(-1, 2) leaves -5..-2 and
			/// 2..4 and yields (-5,-1,1), (-1,2,0), (2,5,1) and (5,5,0).
			/// </summary>
			public List<Triplet> Result()
			{
				int count = mFrom;
				int? last = null;
				
				List<Triplet> list = new List<Triplet>();
				
				var iter = mSet.GetEnumerator();
				while(iter.MoveNext())
				{
					int cur = iter.Current;
					if(cur > count)
					{
						if(last.HasValue) 
						{
							list.Add(new Triplet(last.Value, count, 1));	
						}
						list.Add( new Triplet(count, cur, 0) );	
						
						last = cur;
					}
					else if(cur == count && !last.HasValue)
					{
						last = cur;
					}
					count = cur + 1;
					if(count > mTo)
					{
						if(last.HasValue) 
						{
							list.Add(new Triplet(last.Value, count, 1));	
						}
						break;
					}
				}
				if(count <= mTo)
				{
					if(last.HasValue) 
					{
						list.Add(new Triplet(last.Value, count, 1));	
					}
					list.Add( new Triplet(count, mTo, 0) );
				}
				
				return list;
			}
		}
	}
}
