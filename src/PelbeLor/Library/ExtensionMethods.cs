/*
 * Extension helpers for Unity UI and transforms. They show or hide an Image's sprite and set one
 * axis of a local position or scale while keeping the other axes. Small list, bool and time
 * utilities are included too.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PelbeLor.Library
{
	public static class ExtensionMethods
	{
		#region RectTransform
		public static void ChangePosition(this RectTransform rect, Vector3 pos)
		{
			rect.anchoredPosition3D = pos;
		}
		#endregion

		#region UI.Imgae
		public static void DisableSprite(this Image image)
		{
			image.color = Color.clear;
			image.sprite = null;
		}
		/// <summary>
		/// A null sprite hides the image instead of assigning null. Otherwise the color goes back
		/// to white, which undoes DisableSprite's clear color.
		/// </summary>
		public static void EnableSprite(this Image image, Sprite sprite, bool useNativeSize = false, bool useSpritePivot = false)
		{
			if (null == sprite)
			{
				image.DisableSprite();
				return;
			}

			image.color = Color.white;
			image.sprite = sprite;

			if(useNativeSize)
			{
				image.SetNativeSize();
			}

			if(useSpritePivot)
			{
			}
		}
		#endregion

		#region Transform
		public static void LocalPositionSetX(this Transform tr, float x)
		{
			tr.localPosition = new Vector3(x, tr.localPosition.y, tr.localPosition.z);
		}
		public static void LocalPositionSetY(this Transform tr, float y)
		{
			tr.localPosition = new Vector3(tr.localPosition.x, y, tr.localPosition.z);
		}
		public static void LocalPositionSetZ(this Transform tr, float z)
		{
			tr.localPosition = new Vector3(tr.localPosition.x, tr.localPosition.y, z);
		}
		public static void LocalScaleSetX(this Transform tr, float x)
		{
			tr.localScale = new Vector3(x, tr.localScale.y, tr.localScale.z);
		}
		public static void LocalScaleSetY(this Transform tr, float y)
		{
			tr.localScale = new Vector3(tr.localScale.x, y, tr.localScale.z);
		}
		#endregion

		public static int GetLastIndex(this System.Collections.Generic.List<int> list)
		{
			return GetLastIndex<int>(list);
		}

		/// <summary>
		/// Returns 0 for both an empty list and a one-element list, so callers can't tell those
		/// apart by this value.
		/// </summary>
		public static int GetLastIndex<T>(this System.Collections.Generic.List<T> list)
		{
			if(list.Count > 0)
			{
				return list.Count - 1;
			}
			return 0;
		}

		public static bool ReverseValue(this bool b)
		{
			if (b)
				b = false;
			else
				b = true;

			return b;
		}

		/// <summary>
		/// Shifts the time by the local UTC offset. With local time at UTC+9, UtcNow - Now is -9h,
		/// so 12:00 becomes 21:00.
		/// </summary>
		public static DateTime TimeDifferenceApplied(this DateTime utcNowTime)
		{
			return utcNowTime - (DateTime.UtcNow - DateTime.Now);
		}
	}

}
