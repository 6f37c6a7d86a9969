/*
 * Turns a component name string into a new scheme component. GenerateEmpty accepts the long names
 * returned by Name(), and GenerateEmptyFromXmlName accepts the short tags from NameForXml().
 * GenerateWithDirection takes the long names and passes a direction only to the Mirror and Laser
 * constructors. An unknown name returns null, so callers must check the result.
 */
using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// Factory for sheme components.
    /// </summary>
    public class ShemeFactory
    {
        /// <summary>
        /// Generate component with no special features.
        /// </summary>
        /// <param name="name"> Component name. </param>
        /// <returns> Sheme component. </returns>
        static public ShemeComponent GenerateEmpty( string name )
        {
            ShemeComponent newComponent = null;

            // Matching is exact and case-sensitive, so "blockkey" and "blockPlaceIndicator" must
            // be spelled exactly as written here.
            switch ( name )
            {
                case "mirror":
                    // The default Mirror normal is (-1, 1) normalized, about (-0.71, 0.71), at
                    // position (-1, -1).
                    newComponent = new Mirror();
                    break;
                case "prism":
                    newComponent = new Prism();
                    break;
                case "block":
                    newComponent = new Block();
                    break;
                case "teleport":
                    newComponent = new Teleport();
                    break;
                case "target":
                    newComponent = new Target();
                    break;
                case "laser":
                    newComponent = new Laser();
                    break;
                case "blockkey":
                    newComponent = new BlockKey();
                    break;
                case "blockPlaceIndicator":
                    newComponent = new BlockPlaceIndicator();
                    break;
            }
            
            // Null when no case matched.
            return newComponent;
        }

        /// <summary>
        /// Generate empty comonent from xml name.
        /// </summary>
        /// <param name="name"> Xml name </param>
        /// <returns> Generated component. </returns>
        static public ShemeComponent GenerateEmptyFromXmlName( string name )
        {
            ShemeComponent newComponent = null;

            // These tags match the NameForXml values, such as "m" for Mirror and "p" for Prism.
            // The two-letter "te" and "bk" are separate cases from "t" and "b".
            switch ( name )
            {
                case "m":
                    newComponent = new Mirror();
                    break;
                case "p":
                    newComponent = new Prism();
                    break;
                case "b":
                    newComponent = new Block();
                    break;
                case "te":
                    newComponent = new Teleport();
                    break;
                case "t":
                    newComponent = new Target();
                    break;
                case "l":
                    newComponent = new Laser();
                    break;
                case "bk":
                    newComponent = new BlockKey();
                    break;
                case "bp":
                    newComponent = new BlockPlaceIndicator();
                    break;
            }
            
            return newComponent;
        }

        /// <summary>
        /// Generate component with default constructor and direction from another component.
        /// </summary>
        /// <param name="name"> Component name.</param>
        /// <param name="newDirection"> Component direciton. </param>
        /// <returns> Sheme component.</returns>
        static public ShemeComponent GenerateWithDirection( string name, Vector2 newDirection )
        {
            ShemeComponent newComponent = null;

            switch ( name )
            {
                case "mirror":
                    // Mirror stores the normalized vector as its normal, so a direction of (2, 0)
                    // becomes (1, 0).
                    newComponent = new Mirror( newDirection );
                    break;
                case "prism":
                    // In this case, and in every case except mirror and laser, the direction is
                    // ignored and the parameterless constructor is used.
                    newComponent = new Prism();
                    break;
                case "block":
                    newComponent = new Block();
                    break;
                case "teleport":
                    newComponent = new Teleport();
                    break;
                case "target":
                    newComponent = new Target();
                    break;
                case "laser":
                    // The laser is the second component that receives the direction.
                    newComponent = new Laser( newDirection );
                    break;
                case "blockkey":
                    newComponent = new BlockKey();
                    break;
                case "blockPlaceIndicator":
                    newComponent = new BlockPlaceIndicator();
                    break;
            }
            
            return newComponent;
        }
    }
}
