using UnityEngine;

/// <summary>
/// One beam of a level's stored solution: its colour code and its start and end cells.
/// </summary>
public class LaserLineXMLData {
	public string color;
	public float xStartPoint;
	public float yStartPoint;
	public float xEndPoint;
	public float yEndPoint;
}
