/*
 * Asset type that holds float and bool defaults as Inspector-editable arrays of key/value pairs.
 * Each attribute field names a setting key, and there is no entry type for string settings.
 */
using UnityEngine;
using System;

public class ConfigDefault : ScriptableObject 
{
	// float型のデフォルト値を保持
	[Serializable]
	public class ConfigFloatEntry
	{
		public string attribute;	// "key" 属性
		public float defaultValue;	// デフォルト値
		public ConfigFloatEntry( string _attribute, float _defaultValue )
		{
			attribute = _attribute;
			defaultValue = _defaultValue;
		}
	}
	// bool型のデフォルト値を保持
	[Serializable]
	public class ConfigBoolEntry
	{
		public string attribute;	// "key" 属性
		public bool defaultValue;	// デフォルト値
		public ConfigBoolEntry( string _attribute, bool _defaultValue )
		{
			attribute = _attribute;
			defaultValue = _defaultValue;
		}
	}

	
	[SerializeField]
	public ConfigFloatEntry[ ] configFloatDefault;
	[SerializeField]
	public ConfigBoolEntry[ ] configBoolDefault;
}
