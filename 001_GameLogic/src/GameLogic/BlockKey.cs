/*
 * ShemeComponent named "blockkey" ("bk" in XML) that becomes active when an incoming laser line
 * has its color. Each UpdateColors call recomputes that flag before running the base color update.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameLogic
{
public class BlockKey : ShemeComponent
{
	public bool isActive = false;
	public bool drag = false;
	public List<ShemeComponent> dependentComponents;
	public List<ShemeComponent> needToDrawComponent;
	
	public BlockKey()
	{
		dependentComponents = new List<ShemeComponent>();
		needToDrawComponent = new List<ShemeComponent>();
	}
	
	public static string Name()
	{
		return "blockkey";
	}
	public static string NameForXml()
	{
		return "bk";
	}
	public override string GetName()
	{
		return Name();
	}
	public override string GetNameForXml()
	{
		return NameForXml();
	}
	
	/// <summary>
	/// Stops at the first line whose color matches; with no input lines, or none matching, the key
	/// ends up inactive.
	/// </summary>
	void UpdateState()
	{
		foreach(LaserLineLogic line in inputLaserLines)
		{
			if(line.color == color)
			{
				isActive = true;
				return;
			}
		}
		
		isActive = false;
	}
	
	public override bool UpdateColors()
	{
		UpdateState();
		return base.UpdateColors();
	}
	
}
}
