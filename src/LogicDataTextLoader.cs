/*
 * Abstracts where logic-data text assets come from: one loader takes them from the "logicdata"
 * asset bundle through a downloader singleton, the other from Unity's Resources folder.
 */
using UnityEngine;

public abstract class LogicDataTextLoader 
{
    public abstract TextAsset LoadTextAsset(string path);
}

public class TextAssetBundleLoader : LogicDataTextLoader
{
    public TextAssetBundleLoader()
    {
    }

    public override TextAsset LoadTextAsset(string assetName)
    {
        return PelbeLor.Library.TMonoSingleton<AssetBundleDownLoader>.Instance.GetAsset<TextAsset>("logicdata", assetName);
    }
}

public class TextResourcesLoader : LogicDataTextLoader
{
    public TextResourcesLoader() 
    {
    }

    public override TextAsset LoadTextAsset(string path)
    {
        // Resources.Load returns null when no asset exists at path.
        return Resources.Load<TextAsset >(path);
    }
}
