/*
 * Keeps a growing list of objects from a creator delegate: PopObject asks the reuser delegate
 * about each listed object in order, then initializes and returns the first it accepts, or else
 * creates, lists and initializes a new one.
 */
using System;
using System.Collections.Generic;

namespace PelbeLor.Library
{
	public class ObjectPool<T>
	{
		public List<T> m_objectPoolList;
		private Func<T> m_creator;
		private Action<T> m_initilizer;
		private Action<T> m_destroyer;
		private Func<T, bool> m_reuser;

		public ObjectPool(int initializeCount, Func<T, bool> Reuser, Func<T> CreateFunc, Action<T> InitializeFunc, Action<T> Destroyer)
		{
			m_objectPoolList = new List<T>();
			m_creator = CreateFunc;
			m_initilizer = InitializeFunc;
			m_destroyer = Destroyer;
			m_reuser = Reuser;

			CreatePoolObject(initializeCount);
		}

		public void CreatePoolObject(int count)
		{
			for(int i = 0; i < count; i++)
			{
				createPoolObject();
			}
		}

		private T createPoolObject()
		{
			T newObject = m_creator();

			m_objectPoolList.Add(newObject);

			return newObject;
		}

		public T PopObject()
		{
			foreach ( var registerObject in m_objectPoolList )
			{
				bool isReuse = m_reuser(registerObject);

				if ( isReuse )
				{
					m_initilizer(registerObject);

					return registerObject;
				}
			}

			var ret = createPoolObject();
			m_initilizer(ret);

			return ret;
		}

		/// <summary>
		/// Each listed object goes through the destroyer before the list is emptied, so the pool
		/// stays usable and later pops create fresh objects.
		/// </summary>
		public void Clear()
		{
			foreach ( var poolObj in m_objectPoolList )
			{
				m_destroyer(poolObj);
			}

			m_objectPoolList.Clear();
		}
	}
}
