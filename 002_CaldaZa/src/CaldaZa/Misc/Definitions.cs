/*
 * Holds the upper bound that typed font sizes are clamped to.
 */
namespace CaldaZa.Misc
{
    public class Definitions
    {
        public const double MaxFontSize = 35791d; 
    }
}
