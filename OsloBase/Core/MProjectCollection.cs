/*
 * Loads project definitions from XML files into a collection. LoadMProjects finds project files
 * under a path, ToMProject turns each file into an MProject, and only usable projects are added.
 * ToMProject reads three tables in order: project metadata, then the source data source, then the
 * destination. GetMDataSourceType maps each stored type name to a class. When load is set, both
 * data sources are read in full through MDataSourceHandler; otherwise the project keeps only their
 * types.
 */
using System;
using System.Collections.Generic;
using OsloBase.Resources;
using System.Data;
using OsloBase.OsloSDK;
using OsloBase.CoreHandler;
using System.IO;
using Telerik.Oslo.MigrationTool.Common;

namespace OsloBase.Core
{
    public class MProjectCollection : MCollection<MProject>
    {
        public void LoadMProjects(String path, bool load, IMWrapper wrapper)
        {
            List<string> files = IOHandler.GetFiles(path, Resources.Resources.MProjectPattern);
            for (int a = 0; a < files.Count; a++)
            {

                MProject project = ToMProject(files[a], load, wrapper);
                // Null means the project's types were unknown or its paths were missing; such
                // projects are skipped without an error.
                if (project != null && !project.Status.Equals(MStatus.Invalid))
                {
                    this.Add(project);
                }
            }
        }


        #region  MProject

        /// <summary>
        /// Matches the simple class name, for example "MFileCollection"; any other name, including
        /// the same name in different case, gives null.
        /// </summary>
        private Type GetMDataSourceType(string typeName)
        {
            Type type = null;
            if (typeof(MFile).Name.Equals(typeName))
            {
                type = typeof(MFile).UnderlyingSystemType;
            }
            else
            {
                if (typeof(MFileCollection).Name.Equals(typeName))
                {
                    type = typeof(MFileCollection).UnderlyingSystemType;
                }
                else
                {
                    if (typeof(MRepository).Name.Equals(typeName))
                    {
                        type = typeof(MRepository).UnderlyingSystemType;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// An XML file that yields no tables returns null. Otherwise there must be at least three
        /// tables, each with a first row, or the Tables[1], Tables[2] or Rows[0] lookups throw.
        /// </summary>
        private MProject ToMProject(string projectXmlFile, bool load, IMWrapper wrapper)
        {
            DataSet projectDs = new DataSet();
            projectDs.ReadXml(projectXmlFile);
            MProject mProj = null;

            if (projectDs.Tables.Count > 0)
            {
                string mProjectName = Convert.ToString(projectDs.Tables[0].Rows[0]["name"]);
                string version = Convert.ToString(projectDs.Tables[0].Rows[0]["Version"]);

                Type sourceDataSourceType = GetMDataSourceType(Convert.ToString(projectDs.Tables[1].Rows[0]["type"]));
                string sourcePath = Convert.ToString(projectDs.Tables[1].Rows[0]["SourcePath"]);
                string sourceName = Convert.ToString(projectDs.Tables[1].Rows[0]["name"]);
                
                Type destinationDataSourceType = GetMDataSourceType(Convert.ToString(projectDs.Tables[2].Rows[0]["type"]));
                string destinationPath = Convert.ToString(projectDs.Tables[2].Rows[0]["SourcePath"]);
                string destinationName = Convert.ToString(projectDs.Tables[2].Rows[0]["name"]);


                // The dates are converted before the validity checks below, so a date that cannot
                // be parsed throws even for a project that would otherwise be skipped.
                DateTime creationDate = Convert.ToDateTime(projectDs.Tables[0].Rows[0]["CreationDate"]);
                DateTime lastCompared = Convert.ToDateTime(projectDs.Tables[0].Rows[0]["LastCompared"]);
                // The project's parent is the folder that holds its XML file.
                string parent = Path.GetDirectoryName(projectXmlFile);


                if (sourceDataSourceType == null || destinationDataSourceType == null) { return null; }
                // For a repository type Exists always returns true, so only file and folder paths
                // are actually checked here.
                if (!MDataSource.Exists(sourcePath, sourceDataSourceType)) { return null; }
                if (!MDataSource.Exists(destinationPath, destinationDataSourceType)) { return null; }

                if (load)
                {
                    // The parent argument is null, so these data sources are built with no link
                    // back to the project; ContentType marks which side is being loaded.
                    MDataSource mSource = MDataSourceHandler.ExtractMDataSource(sourceDataSourceType, sourcePath, sourceName, null, ContentType.Source, wrapper);
                    MDataSource mDestination = MDataSourceHandler.ExtractMDataSource(destinationDataSourceType, destinationPath, destinationName, null, ContentType.Destination, wrapper);
                    mProj = new MProject(mProjectName, parent, creationDate, mSource, mDestination, version, lastCompared);
                }
                else
                {
                    mProj = new MProject(mProjectName, parent, creationDate, sourceDataSourceType, destinationDataSourceType, version, lastCompared);
                }
            }
            return mProj;
        }

        #endregion
    }
}
