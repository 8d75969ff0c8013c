/*
 * Returns a new colour with white channels and zero alpha.
 */
using UnityEngine;

public class ColorHelper 
{
	public static Color ClearWhite()
	{
		return new Color (1,1,1,0);
	}
}
