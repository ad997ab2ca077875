/*
 * Per-platform bundle location and update stamp for a car's salon; Android reads the Andr fields
 * and every other platform the iOS fields.
 */
using System;
using UnityEngine;
using LitJson;


[Serializable]
public class SalonData
{
	public string bundleIOS;
	public string udateIOS;
	public string bundleAndr;
	public string udateAndr;

	/// <summary>
	/// True only when the current platform's bundle string is neither null nor empty.
	/// </summary>
	public bool IsValid()
	{
		return !String.IsNullOrEmpty(GetBundle());
	}

	public string GetBundle()
	{
		switch (Application.platform)
		{
		default:
			return bundleIOS;
		case RuntimePlatform.Android:
			return bundleAndr;
		}
	}

	public string GetUDate()
	{
		switch (Application.platform)
		{
		default:
			return udateIOS;
		case RuntimePlatform.Android:
			return udateAndr;
		}
	}

	public ResourceObject GetResource()
	{
		return new ResourceObject(GetBundle(), GetUDate());
	}
}
