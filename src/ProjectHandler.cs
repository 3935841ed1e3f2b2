/*
 * Thin service over the modeler core. It makes a project the current one and runs the project
 * checks that return the problems Converter counts by severity.
 */
using Zenranix.Modeler;
using Zenranix.Modeler.Common;
using Zenranix.Modeler.Core;
using Zenranix.Modeler.Projects;
using Zenranix.Modeler.Utility;

namespace Zenranix.MxConvert
{
    [Service]
    class ProjectHandler : IProjectHandler
    {
        public void SetCurrentProject(IProject project)
        {
            ModelerCore.Instance.SetProject(project, false);
        }


        public IProblems CheckProject(IProject project)
        {
            return ProjectUtil.Check(project);
        }
    }
}
