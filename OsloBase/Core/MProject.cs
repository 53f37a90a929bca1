/*
 * Models a comparison project between a source and a destination: it records name, dates and
 * version, derives its kind from the pair of source types, and writes itself as XML. Both
 * constructors build the file name and pick the kind. Only the one taking data sources stores
 * them, fills Content with the XML and marks the project Invalid when either source is invalid.
 * ToString, Save and SaveAs all read the sources' paths, types and names, so they need Source and
 * Destination set first.
 */
using System;
using System.IO;
using System.Security;

namespace OsloBase.Core
{
    public class MProject : MBase
    {
        /// <summary>
        /// The steps must run in this order: the types are set before SetProjectType, and the kind
        /// is set before ToString, which reads Type.Name. Validation comes last so it can override
        /// the None status.
        /// </summary>
        public MProject(string name, string folderPath, DateTime creationDate, MDataSource source, MDataSource destination, string version, DateTime lastCompareDate)
        {
            this.Name = name;
            // Every asterisk is stripped from the pattern, so folder "C:\p", name "a" and a
            // pattern "*.ext" give "C:\p\a.ext".
            this.FileName = folderPath + "\\" + name + this.FilePattern.Replace("*", string.Empty);
            this.Status = MStatus.None;
            this.Source = source;
            this.SourceType = source.Type;
            this.Destination = destination;
            this.DestinationType = destination.Type;
            this.CreationDate = creationDate;
            this.LastCompareDate = lastCompareDate;
            this.Version = version;
            this.SetProjectType();
            this.Content = this.ToString();
            ValidateProjectDataSources(this.Source, this.Destination); 
        }

        /// <summary>
        /// Sets only the types, leaving Source, Destination and Content unassigned. Source and
        /// Destination must be assigned before ToString, Save or SaveAs, or ToXml throws a
        /// NullReferenceException.
        /// </summary>
        public MProject(string name, string folderPath, DateTime creationDate, Type sourceType, Type destinationType, string version, DateTime lastCompareDate)
        {
            this.Name = name;
            this.FileName = folderPath + "\\" + name + this.FilePattern.Replace("*", string.Empty);
            this.Status = MStatus.None;
            this.SourceType = sourceType;
            this.DestinationType = destinationType;
            this.CreationDate = creationDate;
            this.LastCompareDate = lastCompareDate;
            this.Version = version;
            this.SetProjectType();
        }

        private string fileName;
        public string FileName
        {
            get
            {
                return fileName;
            }

            set
            {
                fileName = value;
            }

        }
        
        private string typeName;
        public string TypeName
        {
           get
           {
               return typeName;
           }

           set
           {
               typeName = value;
           }
        }

        private DateTime creationDate;
        public DateTime CreationDate
        {
            get
            {
               return creationDate;
            }

            set
            {
               creationDate = value;
            }
        }

        private DateTime lastCompareDate;
        public DateTime LastCompareDate
        {
            get
            {
               return lastCompareDate;
            }

            set
            {
               lastCompareDate = value;
            }
        }

        private string version;
        public string Version
        {
            get
            {
               return version;
            }

            set
            {
               version = value;
            }
        }

        /// <summary>
        /// Comes from the resource file; the constructors remove its asterisks to get the file
        /// suffix.
        /// </summary>
        public string FilePattern
        {
            get
            {
                return Resources.Resources.MProjectPattern;
            }
        }

        MDataSource source;
        public MDataSource Source
        {
           get
           {
               return source;
           }

           set
           {
               source = value;
           }
        }

        Type sourceType;
        public Type SourceType
        {
            get
            {
                return sourceType;
            }

            // Only the constructors set this, so assigning Source later leaves SourceType and the
            // derived kind as they were.
            private set
            {
                sourceType = value;
            }
        }
        
        MDataSource destination;
        public MDataSource Destination
        {
            get
            {
                return destination;
            }

            set
            {
                destination = value;
            }
        }

        Type destinationType;
        public Type DestinationType
        {
            get
            {
                return destinationType;
            }
            
            // Like SourceType, this is fixed at construction and does not follow later changes to
            // Destination.
            private set
            {
                destinationType = value;
            }
        }

        /// <summary>
        /// Returns the project's XML rather than a name, and the data-source constructor stores
        /// this result in Content.
        /// </summary>
        public override string ToString()
        {
            return ToXml(this);
        }

        /// <summary>
        /// File.CreateText creates FileName or overwrites it, and the directory must already exist.
        /// </summary>
        public void Save()
        {
            using (StreamWriter SW = File.CreateText(this.FileName))
            {
                SW.Write(ToXml(this));
            }
        }

        /// <summary>
        /// Works like Save but writes to the given path; FileName is left unchanged, so a later
        /// Save still writes to the original file.
        /// </summary>
        public void SaveAs(string fileName)
        {
            using (StreamWriter SW = File.CreateText(fileName))
            {
                SW.Write(ToXml(this));
            }
        }

        /// <summary>
        /// Only ever sets Invalid; when both sources are valid, the status set earlier stays as it
        /// is.
        /// </summary>
        private void ValidateProjectDataSources(MDataSource source, MDataSource destination)
        {
            if (source.Status.Equals(MStatus.Invalid) || destination.Status.Equals(MStatus.Invalid))
                Status = MStatus.Invalid;
        }

        /// <summary>
        /// Fills the template by replacing every occurrence of each placeholder token with its
        /// value. Names and paths go in escaped for XML, and dates use the current culture's long
        /// date format, so the time of day is dropped.
        /// </summary>
        private string ToXml(MProject mproject)
        {
            string xml = Resources.Resources.ProjectTemplate;
            xml = xml.Replace(Resources.Resources.MProjectName, SecurityElement.Escape(mproject.Name));
            xml = xml.Replace(Resources.Resources.MProjectType, mproject.Type.Name);
            xml = xml.Replace(Resources.Resources.MProjectDataSource1Path, SecurityElement.Escape(mproject.Source.SourcePath));
            xml = xml.Replace(Resources.Resources.MProjectDataSource2Path, SecurityElement.Escape(mproject.Destination.SourcePath));
            xml = xml.Replace(Resources.Resources.MProjectDataSource1Type, mproject.Source.Type.Name);
            xml = xml.Replace(Resources.Resources.MProjectDataSource2Type, mproject.Destination.Type.Name);
            xml = xml.Replace(Resources.Resources.MProjectDataSource1Name, SecurityElement.Escape(mproject.Source.Name));
            xml = xml.Replace(Resources.Resources.MProjectDataSource2Name, SecurityElement.Escape(mproject.Destination.Name));
            xml = xml.Replace(Resources.Resources.MProjectCreationDate, mproject.CreationDate.ToLongDateString());
            xml = xml.Replace(Resources.Resources.MProjectLastCompareDate, mproject.LastCompareDate.ToLongDateString());
            xml = xml.Replace(Resources.Resources.MProjectVersion, mproject.Version);
            return xml;
        }

        /// <summary>
        /// Checks the nine source and destination pairs in order using exact type equality, so a
        /// subclass of MFile matches no branch. A pair that matches none leaves Type and TypeName
        /// as they were.
        /// </summary>
        private void SetProjectType()
        {
            //MFile to MFile Project
            if (this.SourceType.Equals(typeof(MFile)) && this.DestinationType.Equals(typeof(MFile)))
            {
                this.Type = typeof(MProjectTypes.MFileToMFile);
                this.TypeName = MProjectTypes.MFileToMFile.Name;
            }
            else
            //MFile to MFileCollection Project
            if (this.SourceType.Equals(typeof(MFile)) && this.DestinationType.Equals(typeof(MFileCollection)))
            {
                this.Type = typeof(MProjectTypes.MFileToMFileCollection);
                this.TypeName = MProjectTypes.MFileToMFileCollection.Name;
            }
            else
            //MFileCollection To MFileCollection Project
            if (this.SourceType.Equals(typeof(MFileCollection)) && this.DestinationType.Equals(typeof(MFileCollection)))
            {
                this.Type = typeof(MProjectTypes.MFileCollectionToMFileCollection);
                this.TypeName = MProjectTypes.MFileCollectionToMFileCollection.Name;
            }
            else
            //MFileCollection to MFile Project
            if (this.SourceType.Equals(typeof(MFileCollection)) && this.DestinationType.Equals(typeof(MFile)))
            {
                this.Type = typeof(MProjectTypes.MFileCollectionToMFile);
                this.TypeName = MProjectTypes.MFileCollectionToMFile.Name;
            }
            else
            //Repository to Repository
            if (this.SourceType.Equals(typeof(MRepository)) && this.DestinationType.Equals(typeof(MRepository)))
            {
                this.Type = typeof(MProjectTypes.RepositoryToRepository);
                this.TypeName = MProjectTypes.RepositoryToRepository.Name;
            }
            else
            //MFile to Repository
            if (this.SourceType.Equals(typeof(MFile)) && this.DestinationType.Equals(typeof(MRepository)))
            {
                this.Type = typeof(MProjectTypes.MFileToRepository);
                this.TypeName = MProjectTypes.MFileToRepository.Name;
            }
            else
            //Repository to MFile
            if (this.SourceType.Equals(typeof(MRepository)) && this.DestinationType.Equals(typeof(MFile)))
            {
                this.Type = typeof(MProjectTypes.RepositoryToMFile);
                this.TypeName = MProjectTypes.RepositoryToMFile.Name;
            }
            else
            //Repository to MFileCollection
            if (this.SourceType.Equals(typeof(MRepository)) && this.DestinationType.Equals(typeof(MFileCollection)))
            {
                this.Type = typeof(MProjectTypes.RepositoryToMFileCollection);
                this.TypeName = MProjectTypes.RepositoryToMFileCollection.Name;
            }
            else
            //MFileCollection To Repository
            if (this.SourceType.Equals(typeof(MFileCollection)) && this.DestinationType.Equals(typeof(MRepository)))
            {
                this.Type = typeof(MProjectTypes.MFileCollectionToRepository);
                this.TypeName = MProjectTypes.MFileCollectionToRepository.Name;
            }
        }
    }
}
