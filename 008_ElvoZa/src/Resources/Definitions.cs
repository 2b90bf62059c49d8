namespace ElvoZa.Resources
{
    public class Definitions
    {
        public Definitions()
        {
        }

        /// <summary>
        /// File limit for the free edition.
        /// </summary>
        public static int FreewareMaxFileCount = 5;
    }
}
