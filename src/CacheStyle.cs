/// <summary>
/// How a request or bundle uses the local cache; code compares the values by order (below Save reads
/// the cache, Download and above skip it).
/// </summary>
public enum CacheStyle
{
    None,
    Ignore,
    Read,
    Write,
    Download,
    Save
}
