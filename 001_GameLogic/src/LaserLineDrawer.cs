using UnityEngine;
using System.Collections.Generic;
using GameLogic;

/// <summary>
/// Draws the traced beams (LineSetup) and the level's solution beside the board (HintLineSetup):
/// one line per beam, from its start cell to its end point where that lies on the grid, or to the
/// edge of the grid for a beam whose end point lies outside it, in the beam's colour.
/// </summary>
public class LaserLineDrawer : MonoBehaviour {
	public float lineWidth = 3;

	private List<LineRenderer> beams = new List<LineRenderer>();
	private List<LineRenderer> hintBeams = new List<LineRenderer>();

	public void LineSetup(List<LaserLineLogic> lines) {
		Draw(lines, beams, false);
	}

	public void HintLineSetup(List<LaserLineLogic> lines) {
		Draw(lines, hintBeams, true);
	}

	private void Draw(List<LaserLineLogic> lines, List<LineRenderer> drawn, bool hint) {
		Settings settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
		foreach (LineRenderer beam in drawn) {
			Destroy(beam.gameObject);
		}
		drawn.Clear();
		foreach (LaserLineLogic line in lines) {
			Vector2 end = OnGrid(line.endPoint, settings) ? line.endPoint : GridEdge(line, settings);
			Vector2 from = hint ? settings.HintMapToPos(line.startPoint) : settings.MapToPos(line.startPoint);
			Vector2 to = hint ? settings.HintMapToPos(end) : settings.MapToPos(end);
			LineRenderer beam = new GameObject("LaserLine").AddComponent<LineRenderer>();
			beam.transform.parent = transform;
			beam.SetVertexCount(2);
			beam.SetPosition(0, new Vector3(from.x, from.y, 21));
			beam.SetPosition(1, new Vector3(to.x, to.y, 21));
			beam.SetColors(line.color._color, line.color._color);
			beam.SetWidth(lineWidth * settings.scale, lineWidth * settings.scale);
			drawn.Add(beam);
		}
	}

	private static bool OnGrid(Vector2 point, Settings settings) {
		return point.x >= 0 && point.y >= 0 && point.x < settings.gridWidth && point.y < settings.gridHeight;
	}

	/// <summary>
	/// Where a free beam leaves the grid: cells are centred on whole coordinates, so the grid's
	/// border lies half a cell outside the first and last cells.
	/// </summary>
	private static Vector2 GridEdge(LaserLineLogic line, Settings settings) {
		Vector2 direction = (line.endPoint - line.startPoint).normalized;
		float[] start = { line.startPoint.x, line.startPoint.y };
		float[] step = { direction.x, direction.y };
		float[] size = { settings.gridWidth, settings.gridHeight };
		float length = float.MaxValue;
		for (int i = 0; i < 2; i++) {
			if (step[i] > 0.0001f) {
				length = Mathf.Min(length, (size[i] - 0.5f - start[i]) / step[i]);
			}
			else if (step[i] < -0.0001f) {
				length = Mathf.Min(length, (-0.5f - start[i]) / step[i]);
			}
		}
		return line.startPoint + direction * length;
	}
}
