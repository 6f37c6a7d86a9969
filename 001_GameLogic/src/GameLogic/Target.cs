/*
 * Target logic: on each color update, targetComplete becomes true when at least one incoming laser
 * line has the target's color; then the base update runs. New targets start red.
 */
using UnityEngine;
namespace GameLogic
{
	public class Target: ShemeComponent
	{
		public bool targetComplete;//статус выигрыша для конкретной цели
		public Target()
		{
			this.color = RGBColor.RED;
		}
		new public static string Name()
		{
			return "target";
		}
		new public static string NameForXml()
		{
			return "t";
		}
		public override string GetName()
		{
			return Target.Name();
		}
		public override string GetNameForXml()
		{
			return Target.NameForXml();
		}
		public void UpdateTarget()
		{
			//если лазер попал в цель
			targetComplete=false;
			for(int i=0;i<inputLaserLines.Count;i++)
			{
				if(inputLaserLines[i].color==color)
				{
					targetComplete=true;
				}	
			}
		}
		public override bool UpdateColors ()
		{
			UpdateTarget();
			return base.UpdateColors ();
		}
	}
}
