/*
 * Partial resource class whose constructor here takes no arguments and does nothing.
 */
namespace ElvoZa.Resources
{
    public partial class Definitions
    {
        public Definitions()
        {
        }
    }
}
