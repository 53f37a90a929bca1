/*
 * Combines parsing, repository and compilation into one interface, with two string settings.
 */
namespace OsloBase.OsloSDK
{
    public interface IOsloSDK : IMParserBase, IMRepository, IMImage
    {
        string BinPath { get; }
        string CompilationUnitPartName { get; }
    }
}
