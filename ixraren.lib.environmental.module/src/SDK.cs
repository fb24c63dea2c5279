/*
 * Reads settings from "key=value" command-line arguments and from environment variables: listen
 * address and port, access point, node name, a development flag, log level and database
 * credentials. The database variable, named from a prefix, is split into "key=value" pieces and
 * parsed with the same regex as the command line. PostgreDbStringBuilder holds the parts and
 * renders them as a URL or as a semicolon-separated key/value string.
 */
#pragma warning disable CS1591
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Npgsql;

namespace ixraren.lib.environmental.module
{
    internal partial record struct ArgumentRegex
    {
        /// <summary>
        /// Re-reads the process command line on every access; element 0 is the executable path.
        /// </summary>
        public readonly string this[string id] => Get(Environment.GetCommandLineArgs(), id);

        /// <summary>
        /// The match is not anchored. For example, "--port=80" matches from "port", giving key
        /// "port" and value "80". For "a=b=c", the key is "a" and the value is "b=c".
        /// </summary>
        [GeneratedRegex(@"(\w*)=(\S*)")]
        private static partial Regex ArgumentsRegex();

        public static string Get(string[] args, string id)
        {
            var regex = ArgumentsRegex();
            foreach (var arg in args)
            {
                var match = regex.Match(arg);
                // The first matching argument wins, and the key comparison is case-sensitive.
                if (match.Success && match.Groups[1].Value == id) return match.Groups[2].Value;
            }

            // A missing key gives an empty string, never null.
            return "";
        }
    }

    public static class IxrarenEnvironment
    {
        /// <summary>
        /// A default struct value is enough, because the indexer uses no instance state.
        /// </summary>
        private static ArgumentRegex _argumentRegex;
        /// <summary>
        /// A field, so it is evaluated once at type initialization. Ip and Port are properties and
        /// are re-read on every access.
        /// </summary>
        public static string AccessPoint = _argumentRegex["access_point"];

        public static string Ip => _argumentRegex["ip"];
        public static string Port => _argumentRegex["port"];


        public static string NodeName => Environment.GetEnvironmentVariable("NGP_NODE_NAME") ?? "";

        public static bool IsDevEnvironment =>
            string.Equals(Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT"), "development",
                StringComparison.OrdinalIgnoreCase)
            || string.Equals(Environment.GetEnvironmentVariable("IXRAREN_ENV"), "development",
                StringComparison.OrdinalIgnoreCase);


        /// <summary>
        /// Only exact uppercase names map to a level. Lowercase "debug", unknown values and an
        /// unset variable all fall back to Information.
        /// </summary>
        public static LogLevel LoggingLevel =>
            Environment.GetEnvironmentVariable("NGP_LOG_LEVEL") switch
            {
                "TRACE" => LogLevel.Trace,
                "ALL" => LogLevel.Trace,
                "DEBUG" => LogLevel.Debug,
                "INFO" => LogLevel.Information,
                "WARN" => LogLevel.Warning,
                "ERROR" => LogLevel.Error,
                "OFF" => LogLevel.None,
                var _ => LogLevel.Information
            };

        public static PostgreDbStringBuilder GetDbConnect(string prefix)
        {
            // The prefix is uppercased, so "users" reads USERS_NGP_DATABASE_CONNECTION.
            var pd = Environment.GetEnvironmentVariable($"{prefix.ToUpper()}_NGP_DATABASE_CONNECTION");
            if (string.IsNullOrEmpty(pd)) return new PostgreDbStringBuilder("postgres", "postgres", "localhost", "5432", "am_db");
            // For example, "host=db user=app dbname=x" gives host "db". Any key that is absent,
            // such as password, becomes "".
            var args = pd.Split(' ');
            return new PostgreDbStringBuilder(ArgumentRegex.Get(args, "user"), ArgumentRegex.Get(args, "password"),
                ArgumentRegex.Get(args, "host"), ArgumentRegex.Get(args, "port"), ArgumentRegex.Get(args, "dbname"));
        }
    }

    public readonly record struct PostgreDbStringBuilder
    {
        public string Username { get; init; }
        public string Password { get; init; }
        public string Hostname { get; init; }
        public string Port { get; init; }
        public string Database { get; init; }

        public string SslMode { get; init; }

        /// <summary>
        /// URL form, which leaves out SslMode.
        /// </summary>
        public string ConnectionString => $"postgres://{Username}:{Password}@{Hostname}:{Port}/{Database}";

        /// <summary>
        /// Npgsql key/value form, which includes SslMode and asks for detailed server errors.
        /// </summary>
        public string EFConnectionString =>
            $"Host={Hostname};Port={Port};Username={Username};Password={Password};Database={Database};SSL Mode={SslMode};Include Error Detail=true";

        /// <summary>
        /// SslMode defaults to "prefer" when not given, which is the case for both GetDbConnect
        /// paths.
        /// </summary>
        public PostgreDbStringBuilder(string Username, string Password, string Hostname, string Port,
            string Database, string SslMode = "prefer")
        {
            this.Username = Username;
            this.Password = Password;
            this.Hostname = Hostname;
            this.Port = Port;
            this.Database = Database;
            this.SslMode = SslMode;
        }

        /// <summary>
        /// Null parts are replaced with defaults. The port number is turned into text, and the
        /// SslMode enum name is lowercased, so Require becomes "require".
        /// </summary>
        public PostgreDbStringBuilder(NpgsqlConnectionStringBuilder builder)
            : this(builder.Username ?? "postgres", builder.Password ?? "postgres", builder.Host ?? "localhost",
                builder.Port.ToString(), builder.Database ?? "postgres", builder.SslMode.ToString().ToLower())
        {
        }

        /// <summary>
        /// Allows positional unpacking, e.g. var (u, p, h, port, db, ssl) = builder.
        /// </summary>
        public void Deconstruct(out string Username, out string Password, out string Hostname, out string Port,
            out string Database, out string SslMode)
        {
            Username = this.Username;
            Password = this.Password;
            Hostname = this.Hostname;
            Port = this.Port;
            Database = this.Database;
            SslMode = this.SslMode;
        }
    }
}
