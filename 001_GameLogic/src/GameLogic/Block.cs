/*
 * ShemeComponent subclass reporting "block" as its name and "b" as its XML name.
 */
using UnityEngine;

namespace GameLogic
{
public class Block : ShemeComponent
{
	public static string Name()
	{
		return "block";
	}
	public static string NameForXml()
	{
		return "b";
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
