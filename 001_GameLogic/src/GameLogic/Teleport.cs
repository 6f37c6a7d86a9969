using UnityEngine;
using System.Collections.Generic;
namespace GameLogic
{
	public class Teleport : ShemeComponent
	{
		public Teleport friendTeleport;
		public Teleport ()
		{
		}
		public  new static string Name ()
		{
			return "teleport";
		}
		public  new static string NameForXml ()
		{
			return "te";
		}
		public override string GetName ()
		{
			return Teleport.Name ();
		}
		public override string GetNameForXml ()
		{
			return Teleport.NameForXml ();
		}

		//идея в том что если количество входящих лучей больше количества выходящих лучей у одного из телепортов то для оставшихся входящих лучей
		//наобходимо создать через телепорт новые выходящие лучи.
		public override List<LaserLineLogic> GetAllocLines ()
		{
			// Without a live partner, the teleport behaves like a plain component.
			if (friendTeleport == null || friendTeleport.deleted) {
				return base.GetAllocLines ();
			}
			// New outputs are made only when this side has more inputs than the partner has
			// outputs; otherwise the base allocation is used.
			if (inputLaserLines.Count > friendTeleport.outputLaserLines.Count) {
				List<LaserLineLogic> retList = new List<LaserLineLogic> ();
				for (int i = 0; i < inputLaserLines.Count; i++) {
					bool flag = true;
					for (int j = 0; j < friendTeleport.outputLaserLines.Count; j++) {
						// Vector2.Angle is never negative, so this test means the two directions
						// are within 1 degree of each other.
						float mul = Vector2.Angle (inputLaserLines [i].direction, friendTeleport.outputLaserLines [j].direction);
						if (mul > -1 && mul < 1) {
							flag = false;
						}
					}
					if (flag) {
						// The new line leaves from the partner teleport in the same direction as
						// the incoming beam, and it inherits the beam's hash codes.
						LaserLineLogic lineLogic = new LaserLineLogic (friendTeleport, inputLaserLines [i].direction);

						lineLogic.AddRangeHashCodes (inputLaserLines [i].GetHashCodes ());
						// The line is added to the partner's outputs, so on the next pass the
						// counts balance and no duplicate is created.
						friendTeleport.outputLaserLines.Add (lineLogic);
						retList.Add (lineLogic);
					}
				}
				return retList;		
			}
			return base.GetAllocLines ();
		}
		//метод возвращает все лучи которые относятся к выходным лучам телепорта (сразу исключает "отраженные" выходы
		public override List<LaserLineLogic> GetOldLines ()
		{
			// This checks this teleport's own deleted flag, not the partner's, unlike
			// GetAllocLines.
			if (friendTeleport == null || deleted) {
				return this.outputLaserLines;
			}
			if (outputLaserLines.Count == 0) {
				return base.GetOldLines ();
			}
			List<LaserLineLogic> retList = new List<LaserLineLogic> ();
			for (int i = 0; i < outputLaserLines.Count; i++) {
				//если есть отражение от самого себя
				bool flag = true;
				// An output running parallel to one of the partner's inputs is a reflection, so it
				// is left out of the result.
				for (int j = 0; j < friendTeleport.inputLaserLines.Count; j++) {
					float mul = Vector2.Angle (outputLaserLines [i].direction, friendTeleport.inputLaserLines [j].direction);
					if (mul < 1 && mul > -1) {
						flag = false;
					}
				}
				if (flag) {
					retList.Add (outputLaserLines [i]);
				}
			}
			return retList;
		} 
		//перекрашиваем все цепи которые интересуются нашим входящим направлением и детта уже относятся к телепорту
		public override bool UpdateColors ()
		{

			if (friendTeleport == null) {
				return base.UpdateColors ();
			}
			bool flag=false;
			// Each input recolours at most one matching partner output, and the break stops after
			// the first change.
			for (int i = 0; i < inputLaserLines.Count; i++) {
				for (int j = 0; j < friendTeleport.outputLaserLines.Count; j++) {
					float mul = Vector2.Angle (inputLaserLines [i].direction, friendTeleport.outputLaserLines [j].direction);
					if (mul < 1 && mul > -1 && friendTeleport.outputLaserLines [j].color != inputLaserLines [i].color) {
						flag=true;
						friendTeleport.outputLaserLines [j].color = inputLaserLines [i].color;
						break;
					}
				}
			}
			// The result is true only if some colour actually changed, so callers can repeat until
			// nothing changes.
			return flag;
		}
	}
}
