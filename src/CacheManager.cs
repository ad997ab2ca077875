using System;
using System.IO;
using Tools;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
///     Менеджер кэша
///     Проводит расчет размера занимаемого файлами закаша, а также их очистку
/// </summary>
public class CacheManager : Singleton<CacheManager>
{
	/// <summary>
	///     Получить путь к кэшу
	/// </summary>
	private string GetCacheDirectory()
	{
		// The cache root is the file-system local path for an empty name.
		return FileSystem.GetLocalName(string.Empty);
	}

	/// <summary>
	/// Returns direct entries only; subdirectories are not descended into.
	/// </summary>
	protected virtual string[] GetFiles()
	{
		var cachePath = GetCacheDirectory();
		return Directory.GetFileSystemEntries(cachePath);
	}

	public virtual void Recalc()
	{
		RecalcCacheSize();
	}

	/// <summary>
	///     Пересчитать размер занимаемых кэшем файлов
	/// </summary>
	/// <returns>Количество байт, занимаемых кэшем</returns>
	public virtual long RecalcCacheSize()
	{
		var size = 0L;
		foreach (var file in GetFiles())
			try
			{
				var fInfo = new FileInfo(file);

				size += fInfo.Length;
			}
			catch (Exception e)
			{
				Debug.LogErrorFormat("Unable to get info {0}", e);
			}
		return size;
	}

	/// <summary>
	///     Очистить кэш
	/// </summary>
	public virtual void ClearCache()
	{
		// Request cache is cleared alongside the files; a failure on one file is logged and the
		// rest are still deleted.
		StartCoroutine(CacheManagerUI.ClearRequestCache());

		foreach (var file in GetFiles())
			try
			{
				File.Delete(file);
			}
			catch (Exception e)
			{
				Debug.LogWarningFormat("Unable to delete {0}", e);
			}
	}

	protected virtual void Start()
	{
		RecalcCacheSize();
	}
}
