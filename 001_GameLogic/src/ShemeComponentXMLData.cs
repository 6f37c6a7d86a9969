using UnityEngine;

/// <summary>
/// One piece of a level file: its cell, colour code (RGBColor.NameForXML), piece tag (NameForXml),
/// direction (laser direction or mirror normal) and, for a prism, its lock.
/// </summary>
public class ShemeComponentXMLData {
	public int x;
	public int y;
	public string color;
	public string name;
	public float xDirection;
	public float yDirection;
	public bool lockAttribute;
}
