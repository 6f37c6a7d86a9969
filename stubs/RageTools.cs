// Stand-in for the RageTools vector-shape plug-in (RageSpline, RageIkHandle): nothing is drawn here,
// so a spline keeps the colours, widths and styles it is given and RefreshMesh builds no mesh.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class RageSpline : MonoBehaviour
{
	public enum Fill { None, Solid, Gradient, Landscape }
	public enum Outline { None, Loop, Free }

	public Color fillColor1 = Color.white;
	public Color fillColor2 = Color.white;
	public Color outlineColor1 = Color.black;
	public Color outlineColor2 = Color.black;
	public float OutlineWidth = 1f;
	public float antiAliasingWidth = 1f;
	public Fill fill = Fill.Solid;
	public Outline outline = Outline.Loop;

	public void SetFillColor1(Color color) { fillColor1 = color; }
	public void SetFillColor2(Color color) { fillColor2 = color; }
	public void SetOutlineColor1(Color color) { outlineColor1 = color; }
	public void SetOutlineColor2(Color color) { outlineColor2 = color; }
	public void SetOutlineWidth(float width) { OutlineWidth = width; }
	public void SetAntialiasingWidth(float width) { antiAliasingWidth = width; }
	public void SetFill(Fill fill) { this.fill = fill; }
	public void SetOutline(Outline outline) { this.outline = outline; }
	public void RefreshMesh() { }
	public void RefreshMesh(bool refreshFillTriangulation, bool refreshEdgeTriangulation, bool refreshPhysics) { }
}

public class RageIkHandle : MonoBehaviour
{
	// The RageIk script that made this handle.
	public MonoBehaviour RageIk;
}
