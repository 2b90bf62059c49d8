/*
 * Starts a process for the given path through System.Diagnostics.Process.
 */
using System.Diagnostics;

namespace ElvoZa.Service.Impl
{
    public class ProcessService : IProcessService
    {
        public void StartProcess(string path)
        {
            Process.Start(path);
        }
    }
}
