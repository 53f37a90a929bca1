namespace OsloBase.OsloSDK
{
    public interface IMImage
    {
        bool ComplieMFile(string fileName , string mFileFullPath, string tsqlOutput, string imageOutput, string outputPath);
    }
}
