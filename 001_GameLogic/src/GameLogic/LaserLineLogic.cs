using System.Collections.Generic;
using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// Class for laser line. Contains line parameters like start point and direction.
    /// </summary>
    public class LaserLineLogic
    {
        // Color of laser.
        public RGBColor color;
        // Point from which the laser startes.
        public Vector2 startPoint;
        // Point in which the laser ends.
        public Vector2 endPoint;
        // Diraction of the laser.
        public Vector2 direction;
        // All start component case the start of a line. This one
        // includes start component.
        // Is used for color calculations.
        private List<int> hashCodes = new List<int>();
        // The component from which the line starts.
        public ShemeComponent startComponent;
        // The component in which the line ends.
        public ShemeComponent endComponent;


        /// <summary>
        /// Constructor for empty line.
        /// </summary>
        public LaserLineLogic() {}

        /// <summary>
        /// Constructor for line only with the start component.
        /// </summary>
        /// <param name="newStartComponent">Start component.</param>
        public LaserLineLogic( ShemeComponent newStartComponent ):
                this ( newStartComponent, Vector2.right ){}

        /// <summary>
        /// Constructor for line with the start component and direction.
        /// </summary>
        /// <param name="newStartComponent">Start component.</param>
        /// <param name="newDirection">Start direction.</param>
        public LaserLineLogic(
            ShemeComponent newStartComponent,
            Vector2 newDirection) 
        {
            // Get position of the component. This will be
            // the start point.
            startPoint = newStartComponent.position;
            // Prepare target.
            startComponent = newStartComponent;
            // During laser line forming.
            endComponent = null;
            // Direction is stored as given and not normalized, so a non-unit vector scales the end
            // point set just below.
            direction = newDirection;
            // Must follow the direction assignment, since the end point is computed from start
            // point and direction.
            SetLineLength( 20.0f );
            // Start color.
            color = RGBColor.RED;
        }


        /// <summary>
        /// Add hash code to hash codes list.
        /// The HashCode is stored unsorted. Must be sorted on get.
        /// </summary>
        /// <param name="newHash"> HasCode. </param>
        public void AddHashCode( int newHash )
        {
            // Duplicates are kept, so one Remove call later takes away only one matching entry.
            hashCodes.Add( newHash );
        }

        /// <summary>
        /// Add range hash codes to hash codes list.
        /// The HashCode is stored unsorted. Must be sorted on get.
        /// </summary>
        /// <param name="newHashCodes"> HasCodes. </param>
        public void AddRangeHashCodes( List<int> newHashCodes )
        {
            // Throws if the list is null, unlike RemoveRangeHashCode, which ignores null.
            newHashCodes.ForEach( ( int hashCode ) =>
                {
                    AddHashCode( hashCode );
                }
            );
        }

        /// <summary>
        /// Remove hash code from hash codes list.
        /// </summary>
        /// <param name="oldHash"> Old hash that must be removed. </param>
        public void RemoveHashCode( int oldHash )
        {
            // List.Remove drops only the first matching entry; a missing code is ignored.
            hashCodes.Remove( oldHash );
        }

        /// <summary>
        /// Remove range hash codes from hash codes list.
        /// </summary>
        /// <param name="oldHashCodes">Hash codes that must be removed.</param>
        public void RemoveRangeHashCode( List<int> oldHashCodes )
        {
            if ( oldHashCodes == null )
            {
                return;
            }

            oldHashCodes.ForEach( ( int hashCode ) =>
                {
                    RemoveHashCode( hashCode );
                }
            );
        }
        
        /// <summary>
        /// Get all stored hash codes.
        /// </summary>
        /// <returns> Hash codes. Unsorted. </returns>
        public List<int> GetHashCodes()
        {
            // Returns the live list, not a copy, so callers that change it change this line's
            // codes.
            return hashCodes;
        }

        /// <summary>
        /// Set line length from start point to end point.
        /// </summary>
        /// <param name="length"> Line length. </param>
        public void SetLineLength( float length )
        {
            // Example: start (2,3), direction (1,0), length 20 gives end (22,3).
            endPoint = startPoint + direction * length;
        }

        /// <summary>
        /// Is point on the line.
        /// </summary>
        /// <param name="point"> Checked point. </param>
        public bool isPointOnLine( Vector2 point )
        {
            // A point lies on the segment when the distance start-point plus point-end equals
            // start-end; any detour makes the sum longer.
            float dist = Vector2.Distance( startPoint, point );
            dist += Vector2.Distance( point, endPoint );

            float lineDist = Vector2.Distance( startPoint, endPoint );

            // Approximately uses a relative tolerance, so on long lines points slightly off the
            // segment can still count as on it.
            if ( Mathf.Approximately( lineDist, dist ) )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get length of the laser.
        /// </summary>
        /// <returns>Laser length.</returns>
        public float GetLaserLength()
        {
            return Vector2.Distance( startPoint, endPoint );
        }
    }
}
