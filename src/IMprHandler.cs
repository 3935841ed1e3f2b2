/*
 * Version-checks, loads with conversion, and saves the mpr project file.
 */
using Zenranix.Modeler.Core;

namespace Zenranix.MxConvert
{
    public interface IMprHandler
    {
        string CheckMprVersion(string mprFilePath);
        IProject LoadMpr(string mprFilePath);
        void SaveMpr(IProject project, string mprFilePath);
    }
}
