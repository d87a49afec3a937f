/*
 * Defines hex color strings as constants for use in code, and mirrors six of them as read-only
 * instance properties, which data binding can reach where constants cannot.
 */
namespace ElsaVel.Constants
{
    public class Colors
    {
        public const string WHITE = "#FFFFFF";
        public const string BLACK = "#000000";
        public const string MAINGREEN = "#45cb5e";
        public const string DARKBLUE = "#0e4375";
        public const string DEEPGRAY = "#BDBDBD";
        /// <summary>
        /// Same value as MAINGREEN, so both names give the same color.
        /// </summary>
        public const string DARKMAINGREEN = "#45cb5e";


        public const string CUSTOM_QUESTION_COLOUR_TOP = "#45cb5e";
        public const string CUSTOM_QUESTION_COLOUR_BOTTOM = "#2fad46";


        public string White => WHITE; 
        public string Black => BLACK;
        public string MainGreen => MAINGREEN;
        public string DarkBlue => DARKBLUE;
        public string DeepGray => DEEPGRAY;
        public string DarkMainGreen => DARKMAINGREEN;

    }
}
