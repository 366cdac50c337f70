using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;
using PelbeLor.Library;

public class AssetBundleDownLoader : TMonoSingleton<AssetBundleDownLoader>
{
    public static bool UseAssetBundle = false;

    public Dictionary<string, AssetBundle> m_bundleStorage;
    private int m_maxNumberOfTryOn = 5;

    private int m_currentNumberOfTryOn = 0;

    const string editorPath = "Android";
    const string androidPath = "Android";
    const string iosPath = "iOS";

    string m_url;
    string m_firsturl;
    string m_secondurl;

    AssetBundleManifest m_assetBundleManifest;
    AssetBundle m_serverBundle;

    string m_fontAssetVariant = string.Empty;

    public override void Initialize()
    {
        m_bundleStorage = new Dictionary<string, AssetBundle>();

        m_assetBundleManifest = null;
    }

    public override void Destroy()
    {
    }

    public void SetFontAssetVariant(string var)
    {
        if (var == "en")
        {
            var = "cn";
        }
        m_fontAssetVariant = var;
    }

    public void SetURL(string url, string url2)
    {
#if UNITY_EDITOR
        url = url + editorPath + "/";
        url2 = url2 + editorPath + "/";
#elif UNITY_ANDROID
        url = url + androidPath + "/";
        url2 = url2 + androidPath + "/";
#elif UNITY_IOS
        url = url + iosPath + "/";
        url2 = url2 + iosPath + "/";
#endif
        m_url = url;
        m_firsturl = url;
        m_secondurl = url2;
    }

    public IEnumerator CheckNewVersion(Action<bool> result)
    {
        string wwwUrl = m_url + GetPlatformName();
        WWW www = new WWW(wwwUrl + "?p=" + UnityEngine.Random.Range(1, 100000000));

        float timeout = (float)NetworkConfig.TimeOutAssetBundle.TotalSeconds;

        while (www.isDone == false)
        {
            yield return null;

            timeout -= Time.deltaTime;

            if (0f > timeout)
            {
                retryOtherURLCheckVersion(result);
                yield break;
            }
        }

        if (string.IsNullOrEmpty(www.error) == false)
        {
            retryOtherURLCheckVersion(result);
            yield break;
        }
        m_currentNumberOfTryOn = 0;
        m_serverBundle = www.assetBundle;

        UseAssetBundle = true;
        www.Dispose();
        m_assetBundleManifest = m_serverBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

        CheckCurrentBundleManifestNewVersion(result);
    }

    public void CheckCurrentBundleManifestNewVersion(Action<bool> result)
    {
        string[] assetBundleNames = getAllAssetBundles();

        bool isNewVersion = false;

        for (int index = 0; index < assetBundleNames.Length; index++)
        {
            string assetBundleName = assetBundleNames[index];
            isNewVersion = !Caching.IsVersionCached(m_url + assetBundleName, m_assetBundleManifest.GetAssetBundleHash(assetBundleName));
            if (isNewVersion)
            {
                break;
            }
        }
        
        result(isNewVersion);
    }
    
    private void retryOtherURLCheckVersion(Action<bool> result)
    {
        if (++m_currentNumberOfTryOn > m_maxNumberOfTryOn)
        {
            m_currentNumberOfTryOn = 0;
            result(false);
            return;
        }

        //recover
        m_url = m_url == m_firsturl ? m_secondurl : m_firsturl;

        StartCoroutine(CheckNewVersion(result));
    }

    private bool getDownloadSize(string url, out float downloadSize)
    {
        downloadSize = 0;

        ServicePointManager.ServerCertificateValidationCallback = ((p1, p2, p3, p4) => { return p4 == SslPolicyErrors.None; });

        var httpReq = WebRequest.Create(url);
        try
        {
            httpReq.Method = "HEAD";
            using (var httpRes = httpReq.GetResponse())
            {
                int contentLength;
                if (int.TryParse(httpRes.Headers.Get("Content-Length"), out contentLength))
                {
                    downloadSize = contentLength / 1024;
                }
                else
                {
                    downloadSize = -1;
                }
            }
            return true;
        }
        catch (WebException)
        {
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private string[] getAllAssetBundles()
    {
        return m_assetBundleManifest.GetAllAssetBundles(); ;
    }

    public IEnumerator Download(Action<AssetBundleDownLoadProgressInfo> progress)
    {
        string[] assetBundleNames = getAllAssetBundles();


        int loadedAssetBundleCount = 0;
        int totalAssetBundleCount = 0;
        for (int index = 0; index < assetBundleNames.Length; index++)
        {
            string assetBundleName = assetBundleNames[index];
            if (!Caching.IsVersionCached(m_url + assetBundleName, m_assetBundleManifest.GetAssetBundleHash(assetBundleName)))
            {
                totalAssetBundleCount++;
            }
        }

        for (int i = 0; i < assetBundleNames.Length; i++)
        {
            string assetBundleName = assetBundleNames[i];
            if (m_bundleStorage.ContainsKey(assetBundleName))
            {
                continue;
            }

            string assetBundleURL = m_url + assetBundleName;

            bool isNewVersion = !Caching.IsVersionCached(assetBundleURL, m_assetBundleManifest.GetAssetBundleHash(assetBundleName));

            WWW www = WWW.LoadFromCacheOrDownload(assetBundleURL, m_assetBundleManifest.GetAssetBundleHash(assetBundleName));


            AssetBundleDownLoadProgressInfo info;
            info.current = loadedAssetBundleCount;
            info.total = totalAssetBundleCount;
            info.currentProgress = 0;

            float downloadSize = -1f;
            if (getDownloadSize(assetBundleURL, out downloadSize))
            {
                info.currentSize = downloadSize;
            }
            else
            {
                info.currentSize = -1;
            }
            info.isNewVersion = isNewVersion;
            progress(info);

            while (!www.isDone)
            {
                yield return null;
                info.currentProgress = www.progress;

                progress(info);

                if (!string.IsNullOrEmpty(www.error))
                {
                    www.Dispose();
                    yield return null;

                    UnloadAllBundles();
                    if (++m_currentNumberOfTryOn > m_maxNumberOfTryOn)
                    {
                        m_currentNumberOfTryOn = 0;
                        yield break;
                    }
                    yield return StartCoroutine(Download(progress));
                    yield break;
                }
            }

            if (www.assetBundle != null)
            {
                m_bundleStorage.Add(assetBundleName, www.assetBundle);
            }

            www.Dispose();

            if (isNewVersion)
            {
                loadedAssetBundleCount++;
            }

            info.current = loadedAssetBundleCount;

            info.currentProgress = 1;
            progress(info);
        }
        m_currentNumberOfTryOn = 0;
    }

    public IEnumerator LoadAsyncAsset(string bundleName, string assetName, Action<float> progress)
    {
        AssetBundle bundle;
        if (m_bundleStorage.TryGetValue(bundleName, out bundle))
        {
            AssetBundleRequest request = bundle.LoadAssetAsync(assetName);

            while (!request.isDone)
            {
                if (progress != null)
                {
                    progress(request.progress);
                }

                yield return null;
            }
            if (progress != null)
            {
                progress(request.progress);
            }
            yield return null;
        }
    }

    public T GetAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object

    {
        AssetBundle bundle;
        if (m_bundleStorage.TryGetValue(bundleName, out bundle))
        {
            return bundle.LoadAsset<T>(assetName);    
        }
        return default(T);
    }

    public void UnloadBundle(string bundleName)
    {
        AssetBundle bundle;
        if (m_bundleStorage.TryGetValue(bundleName, out bundle))
        {
            bundle.Unload(false);
            m_bundleStorage.Remove(bundleName);
        }
    }

    public void UnloadAllBundles()
    {
        if (null != m_bundleStorage)
        {
            foreach (KeyValuePair<string, AssetBundle> kvp in m_bundleStorage)
            {
                if (kvp.Value == null)
                {
                    continue;
                }
                kvp.Value.Unload(false);
            }
            m_bundleStorage.Clear();
        }
    }

    public void ClearLoadedBundles()
    {
        UnloadAllBundles();
        if (null != m_serverBundle)
        {
            m_serverBundle.Unload(true);
        }
    }

    public string GetBundleVersion(string bundleName)
    {
        if (null != m_assetBundleManifest)
        {
            return m_assetBundleManifest.GetAssetBundleHash(bundleName).ToString();
        }
        else
        {
            return string.Format("localversion_{0}", Application.version);
        }
    }

    public string GetPlatformName()
    {
        return GetPlatformForAssetBundles(Application.platform);
    }

    private string GetPlatformForAssetBundles(RuntimePlatform platform)
    {
        switch (platform)
        {
            case RuntimePlatform.Android:
                return androidPath;
            case RuntimePlatform.IPhonePlayer:
                return iosPath;
            case RuntimePlatform.WebGLPlayer:
                return "WebGL";
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.OSXWebPlayer:
                return "WebPlayer";
            case RuntimePlatform.WindowsPlayer:
                return "Windows";
            case RuntimePlatform.OSXPlayer:
                return "OSX";
            default:
                return null;
        }
    }

    public string GetLocalAssetBundlePath()
    {
        return "file://" + Application.dataPath.Replace("Assets", string.Empty) + "BundleFiles/";
    }
}
