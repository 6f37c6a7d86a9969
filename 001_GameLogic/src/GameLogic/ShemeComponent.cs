using UnityEngine;
using System.Collections.Generic;

namespace GameLogic
{
    /// <summary>
    /// Base for grid pieces. Subclasses return lines to add or remove, and the caller applies them.
    /// </summary>
    public class ShemeComponent
    {
        private Vector2 _position;
        public List< LaserLineLogic > inputLaserLines;
        public List< LaserLineLogic > outputLaserLines;

        public int hash;

        // Used to save or find some things deleted.
        public bool deleted;

        /// <summary>
        /// Constructor only with position that set to (-1, -1).
        /// </summary>
        public ShemeComponent() : this( new Vector2( -1, -1 ) ){}

        /// <summary>
        /// Field initializers run before the constructor body, whichever constructor is chosen.
        /// </summary>
        public RGBColor color = RGBColor.TRANSPARENT;

        /// <summary>
        /// Constructor with position.
        /// </summary>
        /// <param name="newPosition"> Component position. </param>
        public ShemeComponent(Vector2 newPosition)
        {
            this.inputLaserLines = new List<LaserLineLogic>();
            this.outputLaserLines = new List<LaserLineLogic>();
            this.position = newPosition;
        }

        // Position getter. Also used to calculate hashcode.
        public Vector2 position
        {
            get
            {
                return _position;
            }
            set
            {
                // The hash is derived from position on every set, so moving a component changes
                // its hash. Fractional coordinates are truncated; example: (3,2) gives 3 +
                // 2*HASH_KEY.
                hash = (int)value.x + (int)value.y *
                       GameMap.HASH_KEY;
                _position = value;
            }
        }

        // Name that can be used without creating an object.
        public static string Name()
        {
            return "noSuchObject";
        }

        public static string NameForXml()
        {
            return "no";
        }

        // Name for this component. Used in map loading.
        public virtual string GetName()
        {
            return Name();
        }

        public virtual string GetNameForXml()
        {
            return NameForXml();
        }

        public virtual bool UpdateColors()
        {
            return false;
        }

        /// <summary>
        /// Callback when components are updated.
        /// </summary>
        public virtual void UpdateComponents(){}

        /// <summary>
        /// Check if laser can be connected to the component.
        /// </summary>
        /// <param name="line"> Line to check connection with. </param>
        /// <returns> True if connection can be established. </returns>
        public virtual bool CanGetThisLine( LaserLineLogic line )
        {
            // A line already attached to this component is never attached again, which stops a
            // component feeding itself.
            if ( inputLaserLines.Contains( line ) ||
                 outputLaserLines.Contains( line ) )
            {
                return false;
            }

            if ( line.isPointOnLine( position ) )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get lines to add to the output list.
        /// </summary>
        /// <returns> Lines to add. Null if nothing is added. </returns>
        public virtual List<LaserLineLogic> GetAllocLines()
        {
            return null;
        }

        /// <summary>
        /// Get lines to remove from the output list.
        /// </summary>
        /// <returns> Lines to remove. Null if nothing is removed.</returns>
        public virtual List<LaserLineLogic> GetOldLines()
        {
            return null;
        }

        public virtual bool CanBeActiveComponent()
        {
            return true;
        }

        /// <summary>
        /// Disconnect input laser. 
        /// </summary>
        /// <param name="line"> Input block's line. </param>
        public virtual void DisconnectInputLine( LaserLineLogic line )
        {
        }

        /// <summary>
        /// Uses when alocated lines for remove.
        /// </summary>
        /// <returns> Lines to remove. </returns>
        public virtual List<LaserLineLogic> GetAllOutputLaserLineForRemove()
        {
            return outputLaserLines;
        }
    }
}
