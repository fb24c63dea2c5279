using System;
using System.Reflection;

namespace ixraren.lib.environmental.module;

/// <summary>
/// Provides server metadata snapshotted at construction time — constant for the lifetime of the process.
/// Register as singleton.
/// </summary>
public sealed class ServerInfoService
{
    /// <summary>
    /// Built once in the constructor, so every GetInfo call returns the same instance.
    /// </summary>
    private readonly ServerInfoData _data;

    public ServerInfoService()
    {
        // Falls back to an empty string when there is no entry assembly or it lacks an
        // informational version attribute, so Version is never null.
        var version = Assembly.GetEntryAssembly()
            ?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion ?? string.Empty;
        var nodeName = Environment.MachineName;
        _data = new ServerInfoData(version, nodeName);
    }

    public ServerInfoData GetInfo() => _data;
}
