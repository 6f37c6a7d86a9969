using System.Collections.Generic;
using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// A mirror reflects its first input line into at most one output line.
    /// </summary>
    public class Mirror : ShemeComponent
    {
        public Vector2 mirrorNormal;

        /// <summary>
        /// Constructor of the empty mirror.
        /// </summary>
        public Mirror() : this( Vector2.up - Vector2.right )
        {}

        /// <summary>
        /// Constructor of the mirror with the only
        /// normal vector. Position is set to (-1, -1).
        /// </summary>
        /// <param name="newNormal">Mirror normal.</param>
        public Mirror( Vector2 newNormal )
        {
            // Normalized so angle and rotation maths in this class work with a unit normal.
            mirrorNormal = newNormal.normalized;
        }

        /// <summary>
        /// Constructor of the mirror with normal and position.
        /// </summary>
        /// <param name="newNormal">Mirror normal.</param>
        /// <param name="newPosition">Mirror positon.</param>
        public Mirror( Vector2 newNormal, Vector2 newPosition ):
            base( newPosition )
        {
            mirrorNormal = newNormal.normalized;
        }

        public override bool UpdateColors()
        {
            // Only the first input's colour is copied; the mirror never changes colour itself.
            if ( inputLaserLines.Count > 0 &&
                 outputLaserLines.Count > 0 &&
                 outputLaserLines[ 0 ].color != inputLaserLines[ 0 ].color )
            {
                outputLaserLines[ 0 ].color = inputLaserLines[ 0 ].color;

                return true;
            }

            return base.UpdateColors();
        }

        // Name that can be used without creating an object.
        public static string Name()
        {
            return "mirror";
        }

        // Name for this component. Used in map loading.
        public override string GetName()
        {
            return Mirror.Name();
        }

        public static string NameForXml()
        {
            return "m";
        }

        public override string GetNameForXml()
        {
            return Mirror.NameForXml();
        }

        /// <summary>
        /// Get mirror transfrom vector from euler angle.
        /// Angle is rounded using round value. The result
        /// angle will always be a multiple of the round value.
        /// </summary>
        /// <param name="eulerAngle">Mirror angle in euler angles.</param>
        /// <returns>Mirror transform vector.</returns>
        public static Vector2 AngleToNormal( float eulerAngle )
        {
            // Snaps to 22.5 degree steps, so there are 16 possible normals.
            eulerAngle = GameMap.RoundAngle( eulerAngle, 22.5f );

            // At angle 0 the normal points left; example: 90 degrees turns (-1,0) into (0,-1).
            Vector2 normal = -Vector2.right;
            Quaternion rotation =
                Quaternion.AngleAxis( eulerAngle, Vector3.forward );
            normal = rotation * normal;

            return normal;
        }

        public override void UpdateComponents()
        {
            UpdateDirection();
        }

        /// <summary>
        /// Get get of the ray that comes into mirror. Angle is 
        /// mesured between two vectors describing normal of 
        /// the mirror and the direction of incoming light.
        /// DOES SOME SORTING.
        /// !!!!SORTING ALGORITHM!!!!!
        /// 
        /// Normal vector and frond normal of the mirror MUST define 
        /// straight angle in counter-clockwise direction.
        /// Input vector and rear normal MUST define equal or lesser 
        /// angle in counter-clockwise direction.
        /// 
        /// See in sorting algorithm in detail.
        /// </summary>
        /// <returns>Angle between normal and reflect vectors.</returns>
        public float GetAngle()
        {
            float angle = 0;
            if ( inputLaserLines.Count > 0 )
            {
                for ( int i = 0; i < inputLaserLines.Count; ++i )
                {
                    // Get -direction. This is input vector.
                    Vector2 input = inputLaserLines[ i ].direction * -1;

                    // Angle between normal and input.
                    angle = Vector2.Angle ( mirrorNormal, input );
                    // The first input facing the front of the mirror, within 90 degrees of the
                    // normal, is swapped into index 0. Later code reads only index 0.
                    if ( angle <= 90.0f || Mathf.Approximately( angle, 90.0f ) )
                    {
                        // Sort from front and rear collider of the mirror.
                        // Front normal is first laser line in the list.
                        LaserLineLogic temp = inputLaserLines[ 0 ];
                        inputLaserLines[ 0 ] = inputLaserLines[ i ];
                        inputLaserLines[ i ] = temp;

                        return angle;
                    }
                }
            }
            
            // With no front-facing input this returns the angle of the last input checked, so it
            // is above 90. With no inputs it returns 0. Callers reject both.
            return angle;
        }

        /// <summary>
        /// Get output direction depending of the input directions
        /// and normal. Expects that input lines are sorted.
        /// !!!See sorting algorithm.
        /// </summary>
        /// <returns> Output directions. </returns>
        public Vector2 GetOutputDirection()
        {
            Vector2 directionNormalized = Vector2.zero;
            if ( inputLaserLines.Count > 0 )
            {
                // Get -direction. This is input vector.
                Vector2 input = inputLaserLines[ 0 ].direction * -1;
                // Angle between normal and input.
                float angle = Vector2.Angle ( mirrorNormal, input );

                // If the angle is more that 90 degree. There isn't
                // enough room to reflect the light.
                if ( !(angle > 90.0f ||
                       Mathf.Approximately( angle, 90.0f ) ||
                       Mathf.Approximately( angle, 0.0f ) )
                   )
                {
                    // Calculate direction.
                    Vector3 cross = Vector3.Cross( mirrorNormal, input );
                    // The z of the cross product tells which side of the normal the input lies on,
                    // and so which way to rotate.
                    float sign = cross.z;

                    // To resive mirror sign we should rotate normal by angle in
                    // opposite direction.
                    directionNormalized =
                        Quaternion.AngleAxis( angle, Vector3.back * sign ) *
                        mirrorNormal;
                }
                else
                {
                    // Input lying on the normal or glancing along the surface has no valid
                    // reflection; right is used as a fallback.
                    return Vector2.right;
                }
            }

            // Stays zero only when there are no input lines.
            return directionNormalized;
        }

        /// <summary>
        /// Update directions of the output component.
        /// </summary>
        public void UpdateDirection()
        {
            if ( inputLaserLines.Count > 0 &&
               outputLaserLines.Count > 0 )
            {
                Vector2 directionNormalized = GetOutputDirection();

                // Get output laser line.
                outputLaserLines[ 0 ].direction =
                    directionNormalized;

                // Add all input hashCodes and laser codes to output line.
                outputLaserLines[ 0 ].AddRangeHashCodes(
                    inputLaserLines[ 0 ].GetHashCodes() );
            }
        }

        public override List<LaserLineLogic> GetAllocLines()
        {
            if ( inputLaserLines.Count < 1 )
            {
                // Return null. If the mirror has 0 input lines then
                // no output is created.
                return null;
            }

            // One output at most; later calls must not add a second line.
            if ( outputLaserLines.Count >= 1 )
            {
                // Mirror MUST have only one laser line.
                return null;
            }

            float angle = GetAngle();
            // Same rejection rule as GetOutputDirection, so an output is never made for an input
            // it cannot reflect.
            if ( angle > 90.0f || Mathf.Approximately( angle, 90.0f ) || Mathf.Approximately( angle, 0.0f ) )
            {
                // Not enough room for reflection.
                return null;
            }

            // Create output line. Start of the laser MUST be the mirror.
            LaserLineLogic outputLaserLine =
                new LaserLineLogic( this );

            // Add all nesessary hash and laser codes.
            // !!!! SORTING ALGORITHM !!!!
            // RefractedRays[0] must have the same
            // hash codes as InputRays[0].
            outputLaserLine.AddRangeHashCodes( inputLaserLines[ 0 ].GetHashCodes() );

            // Add the directed line.
            outputLaserLines.Add(
                outputLaserLine );

            // The line is added to outputLaserLines before UpdateDirection, which only runs when
            // an output exists.
            List<LaserLineLogic> returnLines = new List<LaserLineLogic>();
            returnLines.Add( outputLaserLine );

            // Sort and update the directions.
            UpdateDirection();
            // Update line length.
            outputLaserLine.SetLineLength( 20.0f );

            return returnLines;
        }

        public override List<LaserLineLogic> GetOldLines()
        {
            if ( outputLaserLines.Count >= 1 )
            {
                // Check if angle of the mirror changed and light
                // comes to mirror with only one collider.
                float angle = GetAngle();

                // New directions. Forward comparison needed to handles if directions
                // was changed in update listener. If the mirror was connected to other
                // components and didnt change position.
                Vector2 newDirection = GetOutputDirection();

                // Any change in reflected direction drops all outputs, so the caller rebuilds them
                // through GetAllocLines.
                if ( angle > 90.0f ||
                     Mathf.Approximately( angle, 0.0f ) || 
                     Mathf.Approximately( angle, 90.0f ) ||
                     newDirection == Vector2.zero ||
                     newDirection != outputLaserLines[ 0 ].direction )
                {
                    // Return all output lines. Mirror has no room for reflection
                    // so all output lines must be deleted.
                    return outputLaserLines;
                }

                // If we stay here then all good. New directions are equal
                // the old one. Angle is ok. No need for any action.
                if ( outputLaserLines.Count >= 2 )
                {
                    // ONLY FOR MIRROR! Should delete all lines except of the
                    // first output line.
                    return outputLaserLines.GetRange( 1, outputLaserLines.Count - 1 );
                }
            }
            
            // Null means nothing to remove.
            return base.GetOldLines();
        }

        public override bool CanBeActiveComponent()
        {
            return true;
        }

        /// <summary>
        /// Returns false and changes nothing when the new normal matches the current one.
        /// </summary>
        public bool SetNormal( Vector2 newDirection )
        {
            float angle =
                Vector2.Angle( mirrorNormal.normalized, newDirection.normalized );

            if ( Mathf.Approximately( angle, 0.0f ) )
            {
                return false;
            }

            mirrorNormal = newDirection.normalized;
            // Re-aims the existing output right away. UpdateDirection also appends the input's
            // hash codes again, so duplicates pile up.
            UpdateDirection();

            return true;
        }
    }
}
