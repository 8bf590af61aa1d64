/*
 * Sorts game objects into cells of a square play field on the world X/Z plane, so a caller can ask
 * which objects are near a given one. reset sets the field and rebuilds an empty cell array,
 * registerObject files an object under the cell of its current position, and getObjects gathers
 * the contents of the cells around an object's cell. A position maps to a cell by subtracting the
 * field's minimum corner and dividing by the cell size.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;		

namespace SpaceGame
{
public class GridManager
{
	public Vector3 origin;
	public float size;
	/// <summary>
	/// Rectangle X and Y hold the field's minimum world X and Z; Width and Height both equal size
	/// truncated to an int.
	/// </summary>
	public Rectangle gridDimensions;
	
	Point gridZoneCount;
	Vector2 gridZoneSize; 
	
	/// <summary>
	/// Indexed [column, row], column from world X and row from world Z; reset puts an empty list in
	/// every entry.
	/// </summary>
	public List<GameObject>[,] registeredObjects;
	
	/// <summary>
	/// getObjects hands back this same list on every call, so its contents change on the next call
	/// and a caller must copy it to keep them.
	/// </summary>
	List<GameObject> objectBuffer = new List<GameObject>();
	Point posBuffer = new Point();
	Rectangle gridRangeBuffer = new Rectangle();
	
	public GridManager()
	{
		// Sets up a one-unit field at the origin, so the cell array exists before any other call.
		this.reset(Vector3.Zero, 1.0f);
		objectBuffer.Capacity = 1000;
	}
	
	public List<GameObject> getObjects(GameObject pObject, int pRange)
	{
		objectBuffer.Clear();
		if(isInPlayField(pObject))
		{
			// With reset(Vector3.Zero, 1000) the field starts at -500, so X = 10 gives (10 + 500)
			// / 1000 = 0.51, truncated to column 0.
			posBuffer.X = (int) ((pObject.Position.X - gridDimensions.X) / gridZoneSize.X);
			posBuffer.Y = (int) ((pObject.Position.Z - gridDimensions.Y) / gridZoneSize.Y);
			
			// Width and Height hold the last column and row to scan, inclusive, not extents; both
			// ends are clamped to 0..count-1 so the loops stay inside the array.
			gridRangeBuffer.X = posBuffer.X - pRange > 0 ? posBuffer.X - pRange : 0;
			gridRangeBuffer.Y = posBuffer.Y - pRange > 0 ? posBuffer.Y - pRange : 0;
			gridRangeBuffer.Width = posBuffer.X + pRange < gridZoneCount.X - 1 ? posBuffer.X + pRange : gridZoneCount.X - 1;
			gridRangeBuffer.Height = posBuffer.Y + pRange < gridZoneCount.Y - 1 ? posBuffer.Y + pRange : gridZoneCount.Y - 1;
			
			for(int x = gridRangeBuffer.X; x <= gridRangeBuffer.Width; x++)
			{
				for(int y = gridRangeBuffer.Y; y <= gridRangeBuffer.Height; y++)
				{
					List<GameObject> lRegisteredObjects = registeredObjects[x,y];
					
					int lRegObjCount = lRegisteredObjects.Count;
					for(int i = 0; i < lRegObjCount; i++)
					{
						objectBuffer.Add(lRegisteredObjects[i]);	
					}
					
				}
			}	
		}
		
		// Drops the queried object, since its own cell holds it; for an object outside the field
		// the list stays empty.
		objectBuffer.Remove(pObject);
		return objectBuffer;
	}
	
	public void reset(Vector3 pOrigin, float pSize)
	{
		origin = pOrigin;
		size = pSize;
		// Centred on origin's X and Z: origin zero and size 1000 give corners -500 and 500.
		gridDimensions = new Rectangle((int)(origin.X - (size * 0.5f)), (int)(origin.Z - (size * 0.5f)), (int)(size), (int)size);
		
		gridZoneCount = new Point(1, 1);
		// Integer division of the rectangle sides, so a cell side is a whole number.
		gridZoneSize = new Vector2(gridDimensions.Width / gridZoneCount.X, gridDimensions.Height / gridZoneCount.Y);
		
		registeredObjects = new List<GameObject>[gridZoneCount.X, gridZoneCount.Y];
		for(int x = 0; x < gridZoneCount.X; x++)
		{
			for(int y = 0; y < gridZoneCount.Y; y++)
			{
				registeredObjects[x,y] = new List<GameObject>();	
			}
		}
	}
	
	public void registerObject(GameObject pObject)
	{
		if(wasInPlayField(pObject))
		{
			unRegisterObject(pObject);
		}
		
		if(isInPlayField(pObject))
		{
			int x = (int) ((pObject.Position.X - gridDimensions.X) / gridZoneSize.X);
			int z = (int) ((pObject.Position.Z - gridDimensions.Y) / gridZoneSize.Y);
			
			registeredObjects[x,z].Add(pObject);
		}
	}
	
	public void unRegisterObject(GameObject pObject)
	{
	}
	
	public bool isInPlayField(GameObject pObject)
	{
		// Points on an edge count as outside, and Y must lie strictly between -100 and 100.
		if(pObject.Position.X <= gridDimensions.Left || pObject.Position.X >= gridDimensions.Right || 
			pObject.Position.Z <= gridDimensions.Top  || pObject.Position.Z >= gridDimensions.Bottom ||
			pObject.Position.Y <= -100.0f || pObject.Position.Y >= 100.0f)
		{
			return false;	
		}
		return true;
	}
	
	public bool isInPlayFieldBorder(GameObject pObject)
	{
		// True within 10000 units of any X/Z edge and anywhere outside the field; Y is not
		// checked.
		if(pObject.Position.X <= gridDimensions.Left + 10000 || pObject.Position.X >= gridDimensions.Right - 10000 || 
			pObject.Position.Z <= gridDimensions.Top  + 10000 || pObject.Position.Z >= gridDimensions.Bottom - 10000)
		{
			return true;	
		}
		return false;
	}
	
	public bool wasInPlayField(GameObject pObject)
	{
		// The X/Z test of isInPlayField applied to LastPosition, with no Y limit.
		if(pObject.LastPosition.X <= gridDimensions.Left || pObject.LastPosition.X >= gridDimensions.Right || 
			pObject.LastPosition.Z <= gridDimensions.Top  || pObject.LastPosition.Z >= gridDimensions.Bottom)
		{
			return false;	
		}
		return true;
	}
	
	public void Draw()
	{}
	
	public void update()
	{}
}
}
