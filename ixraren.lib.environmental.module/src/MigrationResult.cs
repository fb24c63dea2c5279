namespace ixraren.lib.environmental.module;

/// <summary>Result of a migration run: exit code and captured output.</summary>
public record MigrationResult(int ExitCode, string Output)
{
    /// <summary>Whether the migration process exited successfully (exit code 0).</summary>
    public bool Succeeded => ExitCode == 0;
}
