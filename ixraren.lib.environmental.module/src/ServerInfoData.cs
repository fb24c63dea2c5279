namespace ixraren.lib.environmental.module;

/// <summary>Server info snapshot — version and node name.</summary>
public record ServerInfoData(string Version, string NodeName);
