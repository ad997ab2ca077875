using System.Collections;

/// <summary>
/// An owner of bundle downloads: BundleDownloader runs its ProceedBundle when a download ends.
/// </summary>
public interface IBundleDownloaded
{
    IEnumerator ProceedBundle(BundleDownloadingArgs args);
}
