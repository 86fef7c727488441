using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BelvoTec.Studio.Models;

public sealed class FireProjectManifest
{
    /// <summary>
    /// Raise this when the saved layout changes so readers can tell older archives apart.
    /// </summary>
    public int FormatVersion { get; set; } = 1;
    public string ApplicationVersion { get; set; } = string.Empty;
    public Guid ProjectId { get; set; }
    public string ProjectName { get; set; } = "Untitled Project";
    public string PanelType { get; set; } = "Advanced MxPro";
    public DateTime CreatedAtUtc { get; set; }
    public DateTime LastSavedAtUtc { get; set; }
    public FireProjectSourceManifest Source { get; set; } = new();
}

public sealed class FireProjectSourceManifest
{
    public string OriginalFileName { get; set; } = string.Empty;
    /// <summary>
    /// Path of the embedded source inside the project archive; Sha256 records the hash of that
    /// embedded file.
    /// </summary>
    public string EmbeddedPath { get; set; } = "source/original.skf";
    public string Sha256 { get; set; } = string.Empty;
}
