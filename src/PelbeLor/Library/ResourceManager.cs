/*
 * Caches loaded Unity resources by the hash code of their path and records, per scene, which path
 * hashes were loaded there, persisting that table in PlayerPrefs. Initialize must run before any
 * load, since it builds the caches and reads or creates the saved table. Synchronous loads fill
 * the cache at once, while async requests wait in a separate dictionary until Update moves
 * finished assets into the cache. On a scene change, cached entries not recorded for the next
 * scene are dropped.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PelbeLor.Library
{
	public class ResourceManager : TMonoSingleton<ResourceManager>
	{
		/// <summary>
		/// Keyed by string.GetHashCode of the path, so two paths with the same hash share one
		/// entry.
		/// </summary>
		private Dictionary<int, object> m_cachePool;
		private Dictionary<int, ResourceRequest> m_asyncPool;
		private Dictionary<int, List<int>>       m_resourceHashDataDict;
		private void Update()
		{
			List<int> removeReosurce = null;

			// Finished keys are collected first and removed after the loop, because removing from
			// m_asyncPool while enumerating it would throw.
			foreach(var element in m_asyncPool)
			{
				if(element.Value.isDone)
				{
					addPool(element.Key, element.Value.asset);

					if(removeReosurce == null)
						removeReosurce = new List<int>();

					removeReosurce.Add(element.Key);
				}
			}

			if(removeReosurce != null)
			{
				foreach(var element in removeReosurce)
				{
					m_asyncPool.Remove(element);
				}
			}
		}

		public override void Initialize()
		{
			m_cachePool = new Dictionary<int, object>();
			m_asyncPool = new Dictionary<int, ResourceRequest>();

			loadResourceHashCodes();
		}

		private const string m_kResourceHashStringKey = "ResourceHashCodes";

		private void saveResourceHashCodes()
		{
			// The table is stored as a Base64 string of its binary serialized form.
			PlayerPrefs.SetString(m_kResourceHashStringKey, BinaryUtil<Dictionary<int, List<int>>>.Serialize(m_resourceHashDataDict).BytesToBase64String());
			PlayerPrefs.Save();
		}

		private void loadResourceHashCodes()
		{
			if(PlayerPrefs.HasKey(m_kResourceHashStringKey))
			{
				m_resourceHashDataDict = BinaryUtil<Dictionary<int, List<int>>>.Deserialize(PlayerPrefs.GetString(m_kResourceHashStringKey).Base64StringToBytes());
			}
			else
			{
				m_resourceHashDataDict = new Dictionary<int, List<int>>();				
				saveResourceHashCodes();
			}
		}

		public override void Destroy()
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}

		public bool IsLoaded(string path)
		{
			return m_cachePool.ContainsKey(path.GetHashCode());
		}

		public T Load<T>(string path) where T : UnityEngine.Object
		{
			var pathHashCode = path.GetHashCode();
			addSecneResourceHashCode(pathHashCode);

			if(!m_cachePool.ContainsKey(pathHashCode))
				load<T>(path);

			return (T)m_cachePool[pathHashCode];
		}

		private void addSecneResourceHashCode(int hashCode)
		{
			List<int> resourceHashCodes;
			// Hashes are filed under the scene that is current at load time, so the table learns
			// each scene's resources as they are used.
			m_resourceHashDataDict.TryGetValue((int)SceneManager.Instance.CurrentScene, out resourceHashCodes);

			if(resourceHashCodes == null)
			{
				resourceHashCodes = new List<int>();
				m_resourceHashDataDict.Add((int)SceneManager.Instance.CurrentScene, resourceHashCodes);
			}

			//중복이면 추가하지 않는다
			if(resourceHashCodes.Contains(hashCode))
				return;

			resourceHashCodes.Add(hashCode);
		}

		public void ChangeSceneClearResources(SceneType nextScene)
		{
			//현재 캐쉬된 정보를 공유된 리소스를 포함한 상태로 저장한다
			saveResourceHashCodes();

			List<int> hashCodeList;
			m_resourceHashDataDict.TryGetValue((int)nextScene, out hashCodeList);

			// When the next scene has no recorded list, nothing is removed and the whole cache is
			// kept.
			if(hashCodeList != null)
			{
				//지워져야 하는 패스를 가지고 있는 리스트
				List<int> removeHashCodes = new List<int>();

				//현재 캐쉬되어 있는 리소스들을 다음씬에서 사용되지 않는다면 지울수 있도록 한다
				foreach(var hashCode in m_cachePool.Keys)
				{
					if(!hashCodeList.Contains(hashCode))
						removeHashCodes.Add(hashCode);
				}

				foreach(var removeHashCode in removeHashCodes)
				{
					m_cachePool.Remove(removeHashCode);
				}
			}
		}

		private void load<T>(string path) where T : UnityEngine.Object
		{
			addPool(path.GetHashCode(), Resources.Load<T>(path));
		}

		private void addPool(int hashCode, object obj)
		{
			m_cachePool[hashCode] = obj;
		}		

		public ResourceRequest LoadAsync(string path)
		{
			var pathHashCode = path.GetHashCode();

			if(m_cachePool.ContainsKey(pathHashCode))
				return null;

			if(m_asyncPool.ContainsKey(pathHashCode))
				return m_asyncPool[pathHashCode];

			return loadAsync(path);
		}

		private ResourceRequest loadAsync(string path)
		{
			ResourceRequest result = Resources.LoadAsync(path);

			m_asyncPool.Add(path.GetHashCode(), result);

			return result;
		}

	}
}
