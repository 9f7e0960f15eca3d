/*
 * Vector helpers. Set and Reverse change one component of a Vector3 copy, Abs takes component-wise
 * absolute values, and Middle averages two Vector2 points.
 */
using UnityEngine;

public static class VectorExtension
{
	public enum Axe
	{
		X,Y,Z,
		XY, XZ, YZ,
		XYZ
	}

	public static Vector3 Set( this Vector3 v, float value, Axe axe )
	{
		switch (axe)
		{
			case Axe.X :
				v = new Vector3( value, v.y, v.z );
				break;
			case Axe.Y :
				v = new Vector3( v.x, value, v.z ); 
				break;
			case Axe.Z :
				v = new Vector3( v.x, v.y, value ); 
				break;
			// Combined axes (XY, XZ, YZ, XYZ) reach this default, so the vector comes back
			// unchanged.
			default :
				break;
		}

		return v;
	}

	public static Vector3 Reverse( this Vector3 v, Axe axe )
	{
		switch (axe)
		{
			case Axe.X :
				v = new Vector3( -v.x, v.y, v.z );
				break;
			case Axe.Y :
				v = new Vector3( v.x, -v.y, v.z ); 
				break;
			case Axe.Z :
				v = new Vector3( v.x, v.y, -v.z ); 
				break;
			// As in Set, combined axes leave every component unchanged.
			default :
				break;
		}
		
		return v;
	}

	public static Vector3 Abs( this Vector3 v )
	{
		return new Vector3( Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z) ); 
	}

  public static Vector2 Middle (Vector2 v1, Vector2 v2)
  {
    // For example, (0, 2) and (4, 6) give (2, 4).
    return new Vector2( (v1.x + v2.x) / 2f, (v1.y + v2.y) / 2f);
  }

}
