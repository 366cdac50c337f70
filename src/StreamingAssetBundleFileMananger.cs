/*
 * Build-time step that mirrors every file in AssetBundles/<platform> into StreamingAssets/BG, so
 * bundles ship with the player. The target folder is deleted first, then recreated and filled.
 */
using UnityEngine;
using System.IO;
using AssetBundles;

public class StreamingAssetBundleFileMananger : MonoBehaviour
{
#region 빌드시 StreamingAssets에 번들 copy
    public static void PreStreamingAssetCopy()
    {
        string sourceDirName = Path.Combine("AssetBundles", Utility.GetPlatformName());
        string targetDirName = Path.Combine(Application.streamingAssetsPath, "BG");
        // Deleting first keeps bundles that no longer exist in the source from lingering in the
        // build. If the source folder is missing, the target stays deleted and empty.
        deleteStreamingAssetDir();

        DirectoryInfo dirInfo = new DirectoryInfo(sourceDirName);
        if (dirInfo.Exists)
        {
            try
            {
                // Only top-level files are copied; subfolders of the source folder are not
                // included.
                string[] assetBundles = Directory.GetFiles(sourceDirName);

                DirectoryInfo dirDestInfo = new DirectoryInfo(targetDirName);
                if (!dirDestInfo.Exists)
                    dirDestInfo.Create();

                foreach (string assetBundle in assetBundles)
                {
                    string assetBundleName = Path.GetFileName(assetBundle);
                    string destPath = Path.Combine(targetDirName, assetBundleName);

                    // Overwrites same-named files; an IOException stops the remaining copies
                    // and is logged and rethrown so the build reports it.
                    File.Copy(assetBundle, destPath, true);
                }
            }
            catch (IOException e) { Debug.LogException(e); throw; }
        }
    }

    /// <summary>
    /// Deletes recursively; an IOException is swallowed, so any leftover files are simply
    /// overwritten by the later copy.
    /// </summary>
    static void deleteStreamingAssetDir()
    {
        DirectoryInfo dirInfo = new DirectoryInfo(Path.Combine(Application.streamingAssetsPath, "BG"));
        if (dirInfo.Exists)
        {
            try { dirInfo.Delete(true); }
            catch (IOException e) { }
        }
    }
#endregion
}
