using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a new launch of the game: a reset world, the game's statics as a new process
/// has them, and an empty data folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	static Dictionary<FieldInfo, object> ms_vStatics;

	protected GameTest()
	{
		UnityHost.Reset();
		RestoreGameStatics();
		UnityHost.DataFolder = Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N"));
		UnityHost.Reset();
	}

	/// <summary>
	/// The first call records every static field of the game assembly after its type initialiser
	/// (collections by their items); later calls put those values back.
	/// </summary>
	protected static void RestoreGameStatics()
	{
		if (ms_vStatics == null)
		{
			ms_vStatics = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(SystemManager).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters)
				{
					continue;
				}
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsLiteral)
					{
						object value = field.GetValue(null);
						ms_vStatics[field] = value is ICollection && !(value is Array) ? new ArrayList((ICollection)value) : value;
					}
				}
			}
			return;
		}
		foreach (KeyValuePair<FieldInfo, object> item in ms_vStatics)
		{
			object value = item.Key.GetValue(null);
			if (item.Value is ArrayList)
			{
				IDictionary vDictionary = value as IDictionary;
				IList vList = value as IList;
				if (vDictionary != null)
				{
					vDictionary.Clear();
					foreach (DictionaryEntry entry in (ArrayList)item.Value)
					{
						vDictionary.Add(entry.Key, entry.Value);
					}
				}
				else if (vList != null)
				{
					vList.Clear();
					foreach (object entry in (ArrayList)item.Value)
					{
						vList.Add(entry);
					}
				}
			}
			else if (!item.Key.IsInitOnly)
			{
				item.Key.SetValue(null, item.Value);
			}
		}
	}

	/// <summary>The device pauses the game and it quits; then a new launch over the same data folder.</summary>
	protected static void Relaunch()
	{
		UnityHost.SetPaused(true);
		UnityHost.RunFrames(1);
		string sData = UnityHost.DataFolder;
		UnityHost.Reset();
		RestoreGameStatics();
		UnityHost.DataFolder = sData;
		UnityHost.Reset();
	}

	public void Dispose()
	{
		UnityHost.Reset();
	}
}
