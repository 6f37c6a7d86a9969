/*
 * Wraps a Unity Color and defines a palette of thirteen named colors plus a transparent one, each
 * built fresh on every access from the static colorModel, which picks between two sets of
 * component values. Short text codes turn into palette colors through the string constructor and
 * back into codes through NameForXML. MixColor combines two palette colors into a third through
 * per-color lookup tables. For each named color, Dismix returns the pair that MixColor combines
 * back into it. All matching goes through the == operator on the wrapped Color, so every lookup
 * depends on the colorModel in force at the moment of the call.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace GameLogic
{
    /// <summary>
    /// Instances compare by their wrapped Color value, not by reference, in Equals and in both the
    /// == and != operators.
    /// </summary>
    public class RGBColor : IEquatable<RGBColor>
    {
        /// <summary>
        /// Every comparison reads this field, so changing it on an instance changes which palette
        /// name that instance matches.
        /// </summary>
        public Color _color;
        static Dictionary<string, int> cr;
        public enum ColorModel {
            PIGMENT_BASE, LIGHT_BASE
        }
        /// <summary>
        /// Static and shared by all callers, with LIGHT_BASE as the default. The palette properties
        /// read it on every access, so switching it changes what later lookups return but leaves
        /// colors already built untouched.
        /// </summary>
        public static ColorModel colorModel = ColorModel.LIGHT_BASE;
        public RGBColor(float rc, float gc, float bc)
        {
            _color = new Color(rc, gc, bc);
        }
        public RGBColor(float rc, float gc, float bc, float ac)
        {
            _color = new Color(rc, gc, bc, ac);
        }

        /// <summary>
        /// Copies the Color of the palette entry for the current colorModel. Any code not listed
        /// falls to TRANSPARENT, including null and the "t" that NameForXML returns for unmatched
        /// colors.
        /// </summary>
        public RGBColor(string xmlColorName)
        {
            switch (xmlColorName)
            {
                case "r":
                    _color = RED._color;
                    break;
                case "o":
                    _color = ORANGE._color;
                    break;
                case "y":
                    _color = YELLOW._color;
                    break;
                case "ch":
                    _color = CHARTREUSE._color;
                    break;
                case "g":
                    _color = GREEN._color;
                    break;
                case "aq":
                    _color = AQUAMARINE._color;
                    break;
                case "cy":
                    _color = CYAN._color;
                    break;
                case "az":
                    _color = AZURE._color;
                    break;
                case "b":
                    _color = BLUE._color;
                    break;
                case "v":
                    _color = VIOLET._color;
                    break;
                case "m":
                    _color = MAGENTA._color;
                    break;
                case "ro":
                    _color = ROSE._color;
                    break;
                case "w":
                    _color = WHITE._color;
                    break;
                default:
                    _color = TRANSPARENT._color;
                    break;
            }
        }

        /// <summary>
        /// RED and TRANSPARENT are the only palette entries that ignore colorModel. Every palette
        /// getter returns a new instance, so a caller can change its _color without affecting the
        /// palette.
        /// </summary>
        public static RGBColor RED
        {
            get { return new RGBColor(1, 0, 0); }
        }

        public static RGBColor ORANGE
        {
            get {
                // Under PIGMENT_BASE orange is (1, 80/255, 0), about (1, 0.31, 0); under
                // LIGHT_BASE it is (1, 0.5, 0).
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    return new RGBColor(255f / 255f, 80f / 255f, 0f / 255f);
                }
                else {
                    return new RGBColor(1f, 0.5f, 0f);
                }
            }
        }

        public static RGBColor YELLOW
        {
            get
            {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    return new RGBColor(255f / 255f, 127f / 255f, 0f / 255f);
                }
                else {
                    // Copies Unity's built-in yellow component by component; the three-argument
                    // constructor gives alpha 1.
                    return new RGBColor(Color.yellow.r, Color.yellow.g, Color.yellow.b);
                }
            }
        }

        public static RGBColor CHARTREUSE
        {
            get
            {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    return new RGBColor(255f / 255f, 170f / 255f, 0f / 255f);
                }
                else
                {
                return new RGBColor(0.5f, 1f, 0f);
                }
            }
        }

        public static RGBColor GREEN
        {
            get {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    // PIGMENT_BASE green reuses the Color.yellow components that LIGHT_BASE uses
                    // for YELLOW. So a yellow built under LIGHT_BASE compares equal to GREEN once
                    // colorModel is switched to PIGMENT_BASE.
                    return new RGBColor(Color.yellow.r, Color.yellow.g, Color.yellow.b);
                }
                else {
                    return new RGBColor(0, 1, 0);
                }
            }
        }

        public static RGBColor AQUAMARINE
        {
            get {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    return new RGBColor(172f / 255f, 229f / 255f, 0f / 255f);
                }
                else {
                    return new RGBColor(102f / 255f, 255f / 255f, 0.702f);
                }
            }
        }

        public static RGBColor CYAN
        {
            get {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    return new RGBColor(0f / 255f, 204f / 255f, 0f / 255f);
                }
                else {
                    return new RGBColor(0f / 255f, 255f / 255f, 255f / 255f);
                }
            }
        }

        public static RGBColor AZURE
        {
            get {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    return new RGBColor(0f / 255f, 153f / 255f, 204f / 255f);
                }
                else {
                    return new RGBColor(0f, 0.5f, 1f);
                }
            }

        }

        public static RGBColor BLUE
        {
            get {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    return new RGBColor(0f / 255f, 85f / 255f, 204f / 255f);
                }
                else {
                    return new RGBColor(0f / 255f, 0f / 255f, 255f / 255f);
                }
            }
        }


        public static RGBColor VIOLET
        {
            get {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    return new RGBColor(34f / 255f, 0f / 255f, 204f / 255f);
                }
                else
                {
                    return new RGBColor(0.5f, 0f, 1f);
                }
            }
        }


        public static RGBColor MAGENTA
        {
            get {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    return new RGBColor(136f / 255f, 0f / 255f, 204f / 255f);
                }
                else {
                    return new RGBColor(255f / 255f, 0f / 255f, 255f / 255f);
                }
            }
        }

        public static RGBColor ROSE
        {
            get {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    return new RGBColor(217f / 255f, 0f / 255f, 126f / 255f);
                }
                else {
                    return new RGBColor(1f, 0f, 0.5f);
                }
            }
        }

        public static RGBColor WHITE
        {
            get {
                if (colorModel == ColorModel.PIGMENT_BASE)
                {
                    // Under PIGMENT_BASE this entry holds red 51/255, about 0.2, with green and
                    // blue at 0; under LIGHT_BASE it is full white.
                    return new RGBColor(51f / 255f, 0f / 255f, 0f / 255f);
                }
                else {
                    return new RGBColor(1f, 1f, 1f); //(255, 255, 255)
                }
            }
        }

        public static RGBColor TRANSPARENT
        {
            // Same RGB as LIGHT_BASE WHITE but with alpha 0, so == tells the two apart by alpha
            // alone.
            get { return new RGBColor(1, 1, 1, 0); }
        }

        /// <summary>
        /// Tests the palette entries in a fixed order, building each one anew under the current
        /// colorModel, and returns the code of the first match. A color that matches none returns
        /// "t", which the string constructor reads back as TRANSPARENT. A color built under the
        /// other colorModel may get a different code, or "t".
        /// </summary>
        public string NameForXML()
        {
            if (this == RGBColor.RED)
            {
                return "r";
            }
            else if (this == RGBColor.ORANGE)
            {
                return "o";
            }
            else if (this == RGBColor.YELLOW)
            {
                return "y";
            }
            else if (this == RGBColor.CHARTREUSE)
            {
                return "ch";
            }
            else if (this == RGBColor.GREEN)
            {
                return "g";
            }
            else if (this == RGBColor.AQUAMARINE)
            {
                return "aq";
            }
            else if (this == RGBColor.CYAN)
            {
                return "cy";
            }
            else if (this == RGBColor.AZURE)
            {
                return "az";
            }
            else if (this == RGBColor.BLUE)
            {
                return "b";
            }
            else if (this == RGBColor.VIOLET)
            {
                return "v";
            }
            else if (this == RGBColor.MAGENTA)
            {
                return "m";
            }
            else if (this == RGBColor.ROSE)
            {
                return "ro";
            }
            else if (this == RGBColor.WHITE)
            {
                return "w";
            }
            else
            {
                return "t";
            }
        }

        /// <summary>
        /// Dispatches on the first color to a per-color table. Only RED, GREEN, BLUE, YELLOW, CYAN
        /// and MAGENTA have tables, and any other first color gives WHITE. The tables are not
        /// symmetric: MixColor(RED, BLUE) gives MAGENTA through MixRed, but MixColor(CYAN, RED)
        /// gives WHITE because MixCyan has no RED entry.
        /// </summary>
        public static RGBColor MixColor(RGBColor first, RGBColor second)
        {
            if (first == RGBColor.RED)
            {
                return MixRed(second);
            }
            else if (first == RGBColor.GREEN)
            {
                return MixGreen(second);
            }
            else if (first == RGBColor.BLUE)
            {
                return MixBlue(second);
            }
            // A plain if here behaves the same as else if, since every earlier branch returns.
            if (first == RGBColor.YELLOW)
            {
                return MixYellow(second);
            }
            else if (first == RGBColor.CYAN)
            {
                return MixCyan(second);
            }
            else if (first == RGBColor.MAGENTA)
            {
                return MixMagenta(second);
            }
            else
            {
                return RGBColor.WHITE;
            }
        }

        /// <summary>
        /// Example: RED with GREEN gives YELLOW, and RED with YELLOW gives ORANGE. Any second color
        /// not listed, such as CYAN, gives WHITE.
        /// </summary>
        private static RGBColor MixRed(RGBColor color)
        {
            if (color == RGBColor.RED)
            {
                return RGBColor.RED;
            }
            if (color == RGBColor.GREEN)
            {
                return RGBColor.YELLOW;
            }
            if (color == RGBColor.YELLOW)
            {
                return RGBColor.ORANGE;
            }
            if (color == RGBColor.BLUE)
            {
                return RGBColor.MAGENTA;
            }
            if (color == RGBColor.MAGENTA)
            {
                return RGBColor.ROSE;
            }
            else
            {
                return RGBColor.WHITE;
            }
        }

        /// <summary>
        /// Each table returns its own color when mixed with itself. YELLOW combines only with RED
        /// and GREEN here; every other partner gives WHITE.
        /// </summary>
        private static RGBColor MixYellow(RGBColor color)
        {
            if (color == RGBColor.YELLOW)
            {
                return RGBColor.YELLOW;
            }
            if (color == RGBColor.RED)
            {
                return RGBColor.ORANGE;
            }
            if (color == RGBColor.GREEN)
            {
                return RGBColor.CHARTREUSE;
            }
            else
            {
                return RGBColor.WHITE;
            }
        }

        /// <summary>
        /// GREEN with BLUE gives CYAN, and GREEN with CYAN gives AQUAMARINE. These match the pairs
        /// that Dismix returns for CYAN and AQUAMARINE.
        /// </summary>
        private static RGBColor MixGreen(RGBColor color)
        {
            if (color == RGBColor.GREEN)
            {
                return RGBColor.GREEN;
            }
            if (color == RGBColor.RED)
            {
                return RGBColor.YELLOW;
            }
            if (color == RGBColor.YELLOW)
            {
                return RGBColor.CHARTREUSE;
            }
            if (color == RGBColor.BLUE)
            {
                return RGBColor.CYAN;
            }
            if (color == RGBColor.CYAN)
            {
                return RGBColor.AQUAMARINE;
            }
            else
            {
                return RGBColor.WHITE;
            }
        }

        /// <summary>
        /// CYAN pairs only with GREEN, giving AQUAMARINE, and with BLUE, giving AZURE; RED and the
        /// rest give WHITE.
        /// </summary>
        private static RGBColor MixCyan(RGBColor color)
        {
            if (color == RGBColor.CYAN)
            {
                return RGBColor.CYAN;
            }
            if (color == RGBColor.GREEN)
            {
                return RGBColor.AQUAMARINE;
            }
            if (color == RGBColor.BLUE)
            {
                return RGBColor.AZURE;
            }
            else
            {
                return RGBColor.WHITE;
            }
        }

        /// <summary>
        /// BLUE with MAGENTA gives VIOLET, which is the pair Dismix returns for VIOLET in the same
        /// order.
        /// </summary>
        private static RGBColor MixBlue(RGBColor color)
        {
            if (color == RGBColor.BLUE)
            {
                return RGBColor.BLUE;
            }
            if (color == RGBColor.RED)
            {
                return RGBColor.MAGENTA;
            }
            if (color == RGBColor.GREEN)
            {
                return RGBColor.CYAN;
            }
            if (color == RGBColor.CYAN)
            {
                return RGBColor.AZURE;
            }
            if (color == RGBColor.MAGENTA)
            {
                return RGBColor.VIOLET;
            }
            else
            {
                return RGBColor.WHITE;
            }
        }
        /// <summary>
        /// MAGENTA with RED gives ROSE, and MAGENTA with BLUE gives VIOLET; GREEN and the rest give
        /// WHITE.
        /// </summary>
        private static RGBColor MixMagenta(RGBColor color)
        {
            if (color == RGBColor.MAGENTA)
            {
                return RGBColor.MAGENTA;
            }
            if (color == RGBColor.BLUE)
            {
                return RGBColor.VIOLET;
            }
            if (color == RGBColor.RED)
            {
                return RGBColor.ROSE;
            }
            else
            {
                return RGBColor.WHITE;
            }
        }

        /// <summary>
        /// Always returns a new two-element list. For each color with an entry below, passing the
        /// two elements to MixColor in list order gives the input back. For example, VIOLET splits
        /// into BLUE and MAGENTA, and MixBlue(MAGENTA) is VIOLET. Colors without an entry, such as
        /// RED, WHITE or any unnamed color, come back as the same color twice.
        /// </summary>
        public static List<RGBColor> Dismix(RGBColor color)
        {
            List<RGBColor> retVal = new List<RGBColor>();
            if (color == RGBColor.ORANGE)
            {
                retVal.Add(RGBColor.RED);
                retVal.Add(RGBColor.YELLOW);
                return retVal;
            }
            if (color == RGBColor.YELLOW)
            {
                retVal.Add(RGBColor.RED);
                retVal.Add(RGBColor.GREEN);
                return retVal;
            }
            if (color == RGBColor.CHARTREUSE)
            {
                retVal.Add(RGBColor.YELLOW);
                retVal.Add(RGBColor.GREEN);
                return retVal;
            }
            if (color == RGBColor.AQUAMARINE)
            {
                retVal.Add(RGBColor.GREEN);
                retVal.Add(RGBColor.CYAN);
                return retVal;
            }
            if (color == RGBColor.CYAN)
            {
                retVal.Add(RGBColor.GREEN);
                retVal.Add(RGBColor.BLUE);
                return retVal;
            }
            if (color == RGBColor.AZURE)
            {
                retVal.Add(RGBColor.CYAN);
                retVal.Add(RGBColor.BLUE);
                return retVal;
            }
            if (color == RGBColor.VIOLET)
            {
                retVal.Add(RGBColor.BLUE);
                retVal.Add(RGBColor.MAGENTA);
                return retVal;
            }
            if (color == RGBColor.MAGENTA)
            {
                retVal.Add(RGBColor.BLUE);
                retVal.Add(RGBColor.RED);
                return retVal;
            }
            if (color == RGBColor.ROSE)
            {
                retVal.Add(RGBColor.MAGENTA);
                retVal.Add(RGBColor.RED);
                return retVal;
            }
            // For RED, GREEN, BLUE and WHITE the doubled pair still mixes back to the input, since
            // each mixes to itself. TRANSPARENT or an unnamed color mixes to WHITE instead.
            retVal.Add(color);
            retVal.Add(color);

            return retVal;
        }

        /// <summary>
        /// Compares the wrapped values with Color.Equals. rhs must not be null, since its field is
        /// read directly.
        /// </summary>
        public bool Equals(RGBColor rhs)
        {
            return _color.Equals(rhs._color);
        }

        /// <summary>
        /// Both operands are dereferenced, so comparing with null throws NullReferenceException
        /// rather than returning false. Every palette lookup in this class goes through this
        /// operator.
        /// </summary>
        public static bool operator ==(RGBColor lhs, RGBColor rhs)
        {
            return (lhs._color == rhs._color);
        }

        /// <summary>
        /// Built on Color's != so that it stays the opposite of ==.
        /// </summary>
        public static bool operator !=(RGBColor lhs, RGBColor rhs)
        {
            return (lhs._color != rhs._color);
        }
    }

}
