/*
 * Pairs one wheel block's object with its quad mesh; setColour paints all four vertices.
 */
using UnityEngine;

public class ColourBlock
{
	public GameObject blockObject;
	public Mesh mesh;
	
	public void setColour(Color newColour)
	{
		Color[] colours = new Color[4]; 
		for (int i = 0; i < 4; i++)
		{
			colours[i] = newColour;
		}
		
		mesh.colors = colours;
	}
}
