/*
 * Downloads a platform-specific plist of server settings, decides whether the client may play, and
 * publishes the chosen endpoints to NetworkConfig. ServerStatus.Load fetches the file as a
 * coroutine, NetworkConfigData and its nested ServerConfigData and ServerStatusData parse it, and
 * GetConfig picks the entry for the running client version. Outcomes that block play are reported
 * through the DisplayAlertPopup callback, whose buttons mostly quit the application. Versions on
 * both sides are compared as integers made by Version.ParseVersion, so the file and the client
 * must use the same dotted format.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ElneFen.Data;
using PelbeLor.Library;
using BPProtocol;
using BPClient.Logic;

using ElneFen;

public class ServerStatus
{
	public const string kServerStatusUrl = "https://login.example/status/";
	public const string kFileNameIOS = "NetworkConfig_KAKAO_IOS.xml";
	public const string kFileNameAOS = "NetworkConfig_KAKAO_AOS.xml";
    public const string kFileNameTAPTAPAOS = "networkconfig_taptap.xml";

	public struct BPMessagePopupData
	{
		public string       message;
		public BPMessageType messageType;
		public string       okayButtonString;
		public string       cancelButtonString;
		public Action       okayButtonAction;
		public Action       cancelButtonAction;
	}
	
	public Action<BPMessagePopupData> DisplayAlertPopup;

	/// <summary>
	/// Set true only when Load reaches its end, including when play was refused; it stays false
	/// after a download error or a missing version entry.
	/// </summary>
	public bool loaded = false;
	/// <summary>
	/// Starts true and is only ever cleared, so a closed, maintenance or outdated result from Load
	/// stays in force for this instance.
	/// </summary>
	private bool m_canPlay = true;

	public bool CanPlay()
	{
		return m_canPlay;
	}
	
	/// <summary>
	/// The failed callback is used only for a download error, as the OK action of the network error
	/// popup; the other refusals quit instead.
	/// </summary>
	public IEnumerator Load(Action failed)
	{
		string url = NetworkConfig.ServerStatusUrl;
		switch(ApplicationMain.Platform)
		{
		case DevicePlatformType.kIphone:
			url += kFileNameIOS;
			break;
		case DevicePlatformType.kAndroid:
			url += kFileNameAOS;
			break;
        case DevicePlatformType.kAndroidChinaTapTap:
            url += kFileNameTAPTAPAOS;
            break;
		}		
		
		// The random query value, between 1 and 99,999,999, makes each request URL differ so a
		// cached copy of the file is not served.
		var www = new UnityEngine.WWW(url + "?p=" + UnityEngine.Random.Range(1, 100000000));
		
		yield return www;
		
		// On a download error loaded stays false and m_canPlay stays true, so callers can tell
		// this case apart only by loaded.
		if(false == string.IsNullOrEmpty(www.error))
		{				
			displayPopup(LogicDataManager.Instance.StringBagStorage.GetString("error.message.network1"), BPMessageType.kOk, failed, null);
			yield break;
		}

        // Allowing DTD processing lets the reader accept the DOCTYPE header a plist carries, and
        // the null resolver keeps it from loading any external DTD or entity.
        var settings = new System.Xml.XmlReaderSettings();
        settings.ProhibitDtd = false;
        settings.XmlResolver = null;

		var configPList = new PList(System.Xml.XmlReader.Create(new System.IO.StringReader(www.text.Trim()), settings));
		var networkConfigData = NetworkConfigData.LoadFromPlist(configPList);
		
		var clientVersion = ElneFen.Version.ParseVersion(ApplicationMain.ClientVersion);
		
		// Null means no server entry has a version at or below the client's, e.g. entries 1.1 and
		// 2.0 for client 1.0.
		var serverConfigData = networkConfigData.GetConfig(clientVersion);
		if(null == serverConfigData)
		{
			displayPopup("Unknown error", BPMessageType.kOk, getQuitApplicationAction(), getQuitApplicationAction());
			m_canPlay = false;
			yield break;
		}

		UIManager.Instance.StoreURL = serverConfigData.storeURL;
		var notice = networkConfigData.GetSystemNotice(clientVersion);
		var state = networkConfigData.GetServerState(clientVersion);
		// Only kLive leaves play allowed; the other states still fall through to the endpoint
		// assignments below, so loaded ends up true as well.
		switch(state)
		{
		case ServerStateType.kInvalid:
			displayPopup("Unknown error", BPMessageType.kOk, getQuitApplicationAction(), getQuitApplicationAction());
			m_canPlay = false;
			break;

		case ServerStateType.kClose:
			displayPopup(string.IsNullOrEmpty(notice) ? SystemString.kServerClosed : notice, BPMessageType.kOk, getQuitApplicationAction(), getQuitApplicationAction());
			m_canPlay = false;
			break;

		case ServerStateType.kMaintenance:
			displayMaintenancePopup(string.IsNullOrEmpty(notice) ? SystemString.kServerMaintenance : notice);
			m_canPlay = false;
			break;

		case ServerStateType.kLive:
			if(string.Empty != notice)
			{
				displayPopup(notice, BPMessageType.kOk, null, null);			
			}
			break;
		}

		NetworkConfig.RequestUrl = serverConfigData.request;
		NetworkConfig.AssetBundleDownloadPath = serverConfigData.assetBundle;
		NetworkConfig.AssetBundleDownloadSecondPath = serverConfigData.assetBundle_china;
		NetworkConfig.EventPopUp = serverConfigData.eventPopUp;
		
		// The per-version status wins here, whereas GetServerState and GetSystemNotice check the
		// top-level status first.
		var statusData = null != serverConfigData.status ? serverConfigData.status : networkConfigData.status;
		if(null != statusData)
		{
			BPClient.Logic.StringBagStorage.IsJapanLanguageEnabled = statusData.japanLive;
		}
		
		// Client 1.2.3 (10203) below a minimum of 1.3.0 (10300) shows the update popup, whose OK
		// opens the store and quits.
		if(null != statusData && clientVersion < statusData.minClientVersion)
		{
			m_canPlay = false;
			displayPopup(LogicDataManager.Instance.StringBagStorage.GetString("error.message.update"), BPMessageType.kOk, 
			             () => { 
								UnityEngine.Application.OpenURL(serverConfigData.storeURL);
								quitApplication();
							  }, quitApplication, LogicDataManager.Instance.StringBagStorage.GetString("error.message.update.button"), null);
		}
		
		loaded = true;
		
		yield return null;
	}

	/// <summary>
	/// Nothing is shown and no action runs when DisplayAlertPopup has no subscriber, so it must be
	/// set before Load; empty button labels become the shared OK and close strings.
	/// </summary>
	private void displayPopup(string message, BPMessageType messageType, Action okayButtonAction, Action cancelButtonAction, string okayButtonString = null, string cancelButtonString = null)
	{
		if(null != DisplayAlertPopup)
		{
			if(string.IsNullOrEmpty(okayButtonString))
			{
				okayButtonString = LogicDataManager.Instance.StringBagStorage.GetString("common.ui.ok");
			}
			
			if(string.IsNullOrEmpty(cancelButtonString))
			{
				cancelButtonString = LogicDataManager.Instance.StringBagStorage.GetString("common.ui.close");
			}
			
			BPMessagePopupData bpMessagePopupData;
			bpMessagePopupData.message = message;
			bpMessagePopupData.messageType = messageType;
			bpMessagePopupData.okayButtonString = okayButtonString;
			bpMessagePopupData.cancelButtonString = cancelButtonString;
			bpMessagePopupData.okayButtonAction = okayButtonAction;
			bpMessagePopupData.cancelButtonAction = cancelButtonAction;
			
			DisplayAlertPopup(bpMessagePopupData);
		}
	}
	
	private Action getQuitApplicationAction()
	{
		return () => { 
			quitApplication();
		};
	}
	
	/// <summary>
	/// Unlike displayPopup the labels are fixed: OK opens an external info page and then quits, and
	/// cancel quits.
	/// </summary>
	private void displayMaintenancePopup(string message)
	{
		if(null != DisplayAlertPopup)
		{
			BPMessagePopupData bpMessagePopupData;
			bpMessagePopupData.message = message;
			bpMessagePopupData.messageType = BPMessageType.kOkAndCancel;
			bpMessagePopupData.okayButtonString = LogicDataManager.Instance.StringBagStorage.GetString("error.message.maintanance.info");
			bpMessagePopupData.cancelButtonString = LogicDataManager.Instance.StringBagStorage.GetString("common.ui.close");
			bpMessagePopupData.okayButtonAction = () => { 
				UnityEngine.Application.OpenURL(@"https://www.facebook.com/ExamplePuzzleGame");
				quitApplication();
			};
			bpMessagePopupData.cancelButtonAction = getQuitApplicationAction();
			
			DisplayAlertPopup(bpMessagePopupData);
		}
	}
	
	private void quitApplication()
	{
		UnityEngine.Application.Quit ();
	}
}

public class NetworkConfigData
{
	public ServerStatusData status;
	public Dictionary<int, ServerConfigData> serverConfigDict;
			
	/// <summary>
	/// Returns the entry with the largest key not above version, whatever the dictionary order:
	/// with keys 10000, 10200 and 10500 and version 10300, the first key at or below 10300 seeds
	/// the result and 10200 wins. Null when the dictionary is empty or every key exceeds version.
	/// </summary>
	public ServerConfigData GetConfig(int version)
	{
		int currentKey = 0;
		ServerConfigData ret = null;
		foreach(var kv in serverConfigDict)
		{
			if(null == ret)
			{
				if(kv.Key > version)
				{
					continue;
				}

				ret = kv.Value;
				currentKey = kv.Key;
			}

			if(currentKey < kv.Key && kv.Key <= version)
			{
				ret = kv.Value;
				currentKey = kv.Key;
			}
		}
		
		return ret;		
	}
	
	/// <summary>
	/// The top-level status overrides every per-version one; without it, GetConfig(version) must
	/// not be null, as Load ensures, because its status field is read next.
	/// </summary>
	public ServerStateType GetServerState(int version)
	{
		if(null != status)
		{
			return status.state;
		}
		
		var serverConfigData = GetConfig(version);
		if(null != serverConfigData.status)
		{
			return serverConfigData.status.state;
		}
		
		return ServerStateType.kInvalid;
	}
	
	/// <summary>
	/// Same precedence as GetServerState; a notice equal to the empty string is skipped, and the
	/// empty string is returned when no status yields any other notice.
	/// </summary>
	public string GetSystemNotice(int version)
	{
		if(null != status)
		{
			if(string.Empty != status.notice)
			{
				return status.notice;
			}
		}
		
		var serverConfigData = GetConfig(version);
		if(serverConfigData.status != null)
		{
			if(string.Empty != serverConfigData.status.notice)
			{
				return serverConfigData.status.notice;
			}
		}
		
		return string.Empty;
	} 
	
	/// <summary>
	/// Dictionary.Add throws on duplicate keys, so version strings that parse alike, such as 1.2
	/// and 01.02 (both 102), cannot coexist under server.
	/// </summary>
	public static NetworkConfigData LoadFromPlist(PList plist)
	{
		var ret = new NetworkConfigData();
		
		ret.serverConfigDict = new Dictionary<int, ServerConfigData>();
		if(plist.ContainsKey("status"))
		{
			ret.status = ServerStatusData.LoadFromPlist((PList)plist["status"]);
		}
		
		foreach(var serverConfigValue in (PList)plist["server"])
		{
			var version = ElneFen.Version.ParseVersion(serverConfigValue.Key);
			ret.serverConfigDict.Add(version, ServerConfigData.LoadFromPlist((PList)serverConfigValue.Value));
		}
		
		return ret;
	}
}

public class ServerConfigData
{
	public ServerStatusData status;

	public string request;
	public string storeURL;
	public string assetBundle;
	public string assetBundle_china;
	public string eventPopUp;

	public static ServerConfigData LoadFromPlist(PList plist)
	{
		var ret = new ServerConfigData();
		
		if(plist.ContainsKey("status"))
		{
			ret.status = ServerStatusData.LoadFromPlist((PList)plist["status"]);
		}
		
		ret.request = (string)plist["request"];
		ret.storeURL = (string)plist["storeURL"];
		ret.assetBundle = (string)plist["assetBundle"];
		ret.assetBundle_china = (string)plist["assetBundle_china"];
		ret.eventPopUp = (string)plist["eventPopUp"];

		return ret;
	}
}

public class ServerStatusData
{
	public string notice;
	public ServerStateType state;
	
	public int minDataVersion;
	public int minClientVersion;
	
	public bool japanLive;

	/// <summary>
	/// japanLive is true only when the stored number is exactly 1; minClientVersion goes through
	/// ParseVersion so it compares with the client's version.
	/// </summary>
	public static ServerStatusData LoadFromPlist(PList plist)
	{
		return new ServerStatusData()
		{
			notice = (string)plist["notice"],
			state = (ServerStateType)(int)plist["state"],
			minDataVersion = (int)plist["minDataVersion"],
			minClientVersion = ElneFen.Version.ParseVersion((string)plist["minClientVersion"]),
			japanLive = 1 == (int)plist["japanLive"],
		};
	}
}

/// <summary>
/// Fallback texts used by Load when a closed or maintenance status carries no notice.
/// </summary>
class SystemString
{
	public static readonly string kServerClosed      = "Server Closed.";
	public static readonly string kServerMaintenance = "Maintenance Mode.";
}

namespace ElneFen 
{
	public static class Version
	{
		/// <summary>
		/// Concatenates the dot-separated parts, padding one-character parts with a leading zero,
		/// then parses the digits: 1.2.10 becomes 01, 02, 10, i.e. 10210. int.Parse throws on
		/// non-numeric parts.
		/// </summary>
		public static int ParseVersion(string versionString)
		{
			string version = string.Empty;
			foreach(string item in versionString.Split('.'))
			{
				version += (item.Length == 1 ? "0" : string.Empty) + item;
			}
			return int.Parse(version);
		}
	}
}
