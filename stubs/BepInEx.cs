// Stand-in for the BepInEx mod loader: the plugin attribute, the plugin base class and its config file,
// which keeps "key = value" lines under "[section]" headers, as BepInEx does.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
	public class BepInPlugin(string GUID, string Name, string Version) : Attribute
	{
		public string GUID = GUID, Name = Name, Version = Version;
	}

	public abstract class BaseUnityPlugin : MonoBehaviour
	{
		public ConfigFile Config { get; }

		protected BaseUnityPlugin() => Config = new ConfigFile(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
	}
}

namespace BepInEx.Configuration
{
	public class ConfigFile(string path)
	{
		// The value in the file when the key is there; else the default, written with its description.
		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
		{
			string current = null;
			foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : [])
			{
				if (line.StartsWith('['))
				{
					current = line.Trim('[', ']');
				}
				else if (current == section && line.Split('=', 2) is [string name, string value] && name.Trim() == key)
				{
					return new ConfigEntry<T> { Value = (T)Convert.ChangeType(value.Trim(), typeof(T), CultureInfo.InvariantCulture) };
				}
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.AppendAllText(path, string.Format(CultureInfo.InvariantCulture, "[{0}]\n## {1}\n{2} = {3}\n\n", section, description, key, defaultValue));
			return new ConfigEntry<T> { Value = defaultValue };
		}
	}

	public class ConfigEntry<T>
	{
		public T Value { get; set; }
	}
}
