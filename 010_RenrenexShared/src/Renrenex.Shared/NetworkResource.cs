namespace Renrenex.Shared;

/// <summary>
/// A file or folder on the firm's network share.
/// </summary>
public abstract class NetworkResource : DbDocument
{
    public string Name { get; set; }
    public string FullPath { get; set; }
}
