/*
 * ShemeComponent subclass whose name is "blockPlaceIndicator", written as "bp" in XML; the
 * instance getters return these static names.
 */
using UnityEngine;


namespace GameLogic
{
public class BlockPlaceIndicator : ShemeComponent
{
	public static string Name()
	{
		return "blockPlaceIndicator";
	}
	public static string NameForXml()
	{
		return "bp";
	}
	public override string GetName()
	{
		return Name();
	}
	public override string GetNameForXml()
	{
		return NameForXml();
	}
}	
	
}
