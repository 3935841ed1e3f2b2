/*
 * Makes a project current and collects its problems for reporting.
 */
using Zenranix.Modeler.Common;
using Zenranix.Modeler.Core;

namespace Zenranix.MxConvert
{
    public interface IProjectHandler
    {
        void SetCurrentProject(IProject project);
        IProblems CheckProject(IProject project);
    }
}
