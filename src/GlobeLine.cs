/*
 * Holds a line renderer and the texture tiling its material gets.
 */
using UnityEngine;

public class GlobeLine 
{
	public LineRenderer line;
	public Vector2 uvScale;
	
	public void SetMaterial(Material mat)
	{
		this.line.material = mat;
		this.line.material.mainTextureScale = this.uvScale;
	}
}
