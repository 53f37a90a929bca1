/*
 * Declares compilation of one M file, given the paths for T-SQL and image output.
 */
namespace OsloBase.OsloSDK
{
    public interface IMImage
    {
        bool CompileMFile(string fileName , string mFileFullPath, string tsqlOutput, string imageOutput, string outputPath);
    }
}
