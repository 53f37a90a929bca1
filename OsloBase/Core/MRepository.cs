using System.Data.SqlClient;

namespace OsloBase.Core
{
    /// <summary>
    /// <para>MRepository class: the connection to a repository database, kept in step with its connection string.</para>
    /// </summary>
    public class MRepository
    {
        private readonly SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();

        public string ConnectionString
        {
            get { return connectionStringBuilder.ConnectionString; }
            set { connectionStringBuilder.ConnectionString = value; }
        }

        /// <summary>
        /// Server name.
        /// </summary>
        public string DataSource
        {
            get { return connectionStringBuilder.DataSource; }
            set { connectionStringBuilder.DataSource = value; }
        }

        /// <summary>
        /// Database name.
        /// </summary>
        public string InitialCatalog
        {
            get { return connectionStringBuilder.InitialCatalog; }
            set { connectionStringBuilder.InitialCatalog = value; }
        }

        /// <summary>
        /// True for Windows authentication, false for SQL authentication with UserID and Password.
        /// </summary>
        public bool IntegratedSecurity
        {
            get { return connectionStringBuilder.IntegratedSecurity; }
            set { connectionStringBuilder.IntegratedSecurity = value; }
        }

        public string UserID
        {
            get { return connectionStringBuilder.UserID; }
            set { connectionStringBuilder.UserID = value; }
        }

        public string Password
        {
            get { return connectionStringBuilder.Password; }
            set { connectionStringBuilder.Password = value; }
        }
    }
}
