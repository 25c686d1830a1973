/*
 * Extension helpers for collections and Images, plus bool storage in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public static class MyUtils
{

	/// <summary>
	/// Returns default(T) for an empty collection. Otherwise it picks a uniform index in
	/// 0..Count-1, because the integer overload of Random.Range excludes its upper bound.
	/// </summary>
	public static T RandomElement<T>(this ICollection<T> list)
	{ 
		if (list.Count < 1)
			return default(T);
		return list.ElementAt(UnityEngine.Random.Range(0, list.Count));
	}

	public static AudioSource GetElementAtName(this ICollection<AudioSource> list, string name)
	{
		if (list.Count < 1)
			return null;
		return list.FirstOrDefault(s => s.clip.name == name);
	}

	public static AudioSource GetEmptySrc(this ICollection<AudioSource> list)
	{
		if (list.Count < 1)
			return null;
		return list.FirstOrDefault(s => s.clip == null);
	}

	public static AudioSource GetNotPlaying(this ICollection<AudioSource> list)
	{
		if (list.Count < 1)
			return null;
		return list.FirstOrDefault(s => !s.isPlaying);
	}

	public static void ToGray(this Image img, float time)
	{
		// Lerp weights the current colour by time: 0 gives full gray, 1 keeps the colour, and 0.25
		// moves three quarters of the way to gray.
		img.color = Color.Lerp(Color.gray, img.color, time);
	}

	public static void ToWhite(this Image img, float time)
	{
		img.color = Color.Lerp(Color.white, img.color, time);
	}

	public static void ToColor(this Image img, Color color, float time)
	{
		img.color = Color.Lerp(color, img.color, time);
	}

	public static void SaveBool(string name, bool value)
	{
		PlayerPrefs.SetInt(name, value ? 1 : 0);
	}

	/// <summary>
	/// A missing key is first stored as 0 and then reported as false, so later HasKey checks
	/// succeed. Any stored value other than 1 reads as false.
	/// </summary>
	public static bool LoadBool(string name)
	{
		if (!PlayerPrefs.HasKey(name))
		{
			SaveBool (name, false);
			return false;
		}

		return PlayerPrefs.GetInt (name) == 1;
	}
}
