/*
 * Parsing contract: parse an M file, prepare raw code, and list a data source's blocks filtered by
 * status.
 */
using System;
using OsloBase.Core;

namespace OsloBase.OsloSDK
{
    public interface IMParserBase
    {
        MFile Parse(MFile mfile, string fileName);
        String PrepareInitialMCode(string code);
        MBlockCollection GetMBlocks(MDataSource dataSource, MStatus filterStatus);
    }
}
