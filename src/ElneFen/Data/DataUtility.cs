/*
 * Builds a T through its parameterless constructor, then sets each plist key's same-named public
 * property by reflection.
 */
using System;

namespace ElneFen.Data
{
	public class DataUtility<T> 
	{
		public static T LoadFromPlist(PList plist)
        {
            T result = (T)Activator.CreateInstance(typeof(T));
            Type type = typeof(T);

			foreach(var kvp in plist)
			{

				type.GetProperty(kvp.Key).SetValue(result, kvp.Value,null);
			}

			return result;
		}
	}
}
