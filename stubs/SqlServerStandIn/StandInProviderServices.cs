// Stand-in for SQL Server, which cannot be had here: runs the project's commands on PostgreSQL.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.SqlServer;
using System.Linq;

namespace SqlServerStandIn
{
    /// <summary>
    /// Registers the stand-in with EF under the invariant name System.Data.SqlClient; named by
    /// the entityFramework section's codeConfigurationType. (DbProviderFactories cannot be used:
    /// it always answers System.Data.SqlClient with the framework's own SqlClientFactory.)
    /// </summary>
    public sealed class StandInDbConfiguration : DbConfiguration
    {
        public StandInDbConfiguration()
        {
            SetProviderFactory("System.Data.SqlClient", StandInProviderFactory.Instance);
            SetProviderServices("System.Data.SqlClient", StandInProviderServices.Instance);
        }
    }

    /// <summary>
    /// The EF6 provider services registered under the invariant name System.Data.SqlClient. EF's
    /// own SQL Server provider makes the T-SQL; its commands are turned into StandInCommands.
    /// </summary>
    public sealed class StandInProviderServices : DbProviderServices
    {
        public static readonly StandInProviderServices Instance = new StandInProviderServices();

        static DbProviderServices SqlServer => SqlProviderServices.Instance;

        protected override string GetDbProviderManifestToken(DbConnection connection) => "2012";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlServer.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return new StandInCommandDefinition(SqlServer.CreateCommandDefinition(providerManifest, commandTree));
        }

        /// <summary>Makes a StandInCommand out of each command of EF's SQL Server definition.</summary>
        sealed class StandInCommandDefinition : DbCommandDefinition
        {
            readonly DbCommandDefinition inner;

            public StandInCommandDefinition(DbCommandDefinition inner)
            {
                this.inner = inner;
            }

            public override DbCommand CreateCommand()
            {
                var source = inner.CreateCommand();
                var command = new StandInCommand { CommandText = source.CommandText, CommandType = source.CommandType };
                var parameters = source.Parameters.Cast<DbParameter>().ToList();
                source.Parameters.Clear();
                parameters.ForEach(p => command.Parameters.Add(p));
                return command;
            }
        }
    }
}
