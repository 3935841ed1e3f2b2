/*
 * Unpacks mpk archives, finds the single mpr inside, and packs a project back into an mpk.
 */
using Zenranix.Modeler.Core;

namespace Zenranix.MxConvert
{
    public interface IMpkHandler
    {
        void UnpackMpk(string mpkFilePath, string targetDirectory);
        string GetMprFilePath(string baseDirectory);
        void CreateMpk(IProject project, string mpkFilePath);
    }
}
