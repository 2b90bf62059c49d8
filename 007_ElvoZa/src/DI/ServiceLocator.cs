/*
 * Holds the one application-wide Ninject kernel, built from ElvoZaStandardModule on first use of
 * the class.
 */
using Ninject;

namespace ElvoZa.DI
{
    public class ServiceLocator
    {
        public static IKernel Kernel { get; private set; }

        static ServiceLocator()
        {
            Kernel = new StandardKernel(new ElvoZaStandardModule());
        }
    }
}
