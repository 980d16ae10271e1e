namespace Renrenex.Shared;

/// <summary>
/// A file on the firm's network share: FullPath and Path (its folder) are relative to the share's root.
/// </summary>
public class NetworkFile : NetworkResource
{
    public string Path { get; set; }
    public string Extention { get; set; }
}
