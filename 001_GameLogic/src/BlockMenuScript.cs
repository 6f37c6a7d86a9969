/*
 * Palette item whose drags create objects named by Block.Name().
 */
using UnityEngine;
using GameLogic;

public class BlockMenuScript : GraphicsMenuScript
{
	public override string BaseName()
	{
		return Block.Name();
	}
}
