using System;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.Progress;

namespace Zenranix.CommandLine.Shared
{
    /// <summary>
    /// Runs a process's steps in order on the calling thread, so all are done when Run returns.
    /// </summary>
    class ProcessRunner
    {
        public void Run([NotNull] Process process)
        {
            foreach (Action step in process.Steps)
            {
                step();
            }
        }
    }
}
