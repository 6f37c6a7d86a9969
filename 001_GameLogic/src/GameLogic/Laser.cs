/*
 * A laser is a scheme component that emits a single line along laserDirection. It creates that
 * line the first time it is asked to allocate, turns it when rotated, and copies its own colour
 * onto it during colour passes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GameLogic {
	[System.Serializable]
	public class Laser : ShemeComponent {
        public Vector2 laserDirection = DefaultDirection();

		/// <summary>
		/// Runs the field initializer, then normalizes (-1,1) to about (-0.707, 0.707), and sets
		/// the colour to red.
		/// </summary>
		public Laser() : this(DefaultDirection()) {
		}

		public Laser(Vector2 newDirection) {
			laserDirection = newDirection.normalized;
			color = RGBColor.RED;
		}

		/// <summary>
		/// Unlike the other constructors, this one leaves the colour as the base class sets it.
		/// </summary>
		public Laser(Vector2 newDirection, Vector2 newPosition) : base(newPosition) {
			laserDirection = newDirection.normalized;
		}

		public static string Name(){
			return "laser";
		}

		public static string NameForXml(){
			return "l";
		}

		public override string GetName (){
			return Name ();
		}

		public override string GetNameForXml (){
			return NameForXml ();
		}

        /// <summary>
        /// Snaps the angle to 45° steps and rotates the up vector about z. Example: 100 rounds to
        /// 90, which turns (0,1) into (-1,0).
        /// </summary>
        public static Vector2 AngleToNormal(float eulerAngle) {
            float angle = GameMap.RoundAngle(eulerAngle, 45f);
            Vector2 result = Vector2.up;
            Quaternion quat = Quaternion.AngleAxis (angle, Vector3.forward);
            result = quat * result;
            return result;
		}

		/// <summary>
		/// The new direction is stored unnormalized, and a line must already exist in
		/// outputLaserLines[0].
		/// </summary>
		public bool RotationMove(Vector2 newDirection) {
			float newAngle = Vector2.Angle(laserDirection, newDirection);
			if (!Mathf.Approximately (newAngle, 0f)) {
				laserDirection = newDirection;
				outputLaserLines[0].direction = newDirection;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only the first call creates a line. Later calls return null while a line is held.
		/// </summary>
		public override List<LaserLineLogic> GetAllocLines() {
			if (outputLaserLines.Count == 0) {
				LaserLineLogic newLine = new LaserLineLogic (this, laserDirection);
				newLine.color = color;
				List<LaserLineLogic> result = new List<LaserLineLogic> ();
				result.Add (newLine);
				outputLaserLines.Add (newLine);
				return result;
			}
			return null;
		}

		public override bool UpdateColors() {
			if (outputLaserLines.Count == 0) {
				return base.UpdateColors ();
			}
			// Reports a change only when the line's colour actually differs, which lets
			// GameMap.UpdateColors stop.
			if (color != outputLaserLines [0].color) {
				outputLaserLines [0].color = color;
				return true;
			}
			return base.UpdateColors ();
		}

        public static Vector2 DefaultDirection() {
			return Vector2.up - Vector2.right;
		}
	}
}
