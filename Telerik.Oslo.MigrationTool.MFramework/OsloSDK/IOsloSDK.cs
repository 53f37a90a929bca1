using OsloBase.Core;
using OsloBase.OsloSDK;

namespace Telerik.Oslo.MigrationTool.MFramework.OsloSDK
{
    /// <summary>
    /// M toolset definition
    /// </summary>
    public interface IOsloSDK : IMImage, IMParser, IMRepository
    {
        //SDK's bin path, must include the last \
        string BinPath { get; }
        //when extracting an m repository image the name of the module which represents
        //the M image private part is called CompilationUnit
        string CompilationUnitPartName { get; }
    }
}
