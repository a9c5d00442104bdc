/*
 * Keeps sounds and BGM tracks as named child objects and applies per-type volume preferences to
 * them. A child object's name is the sound name with slashes replaced by underscores, and lookups
 * go through the same conversion. Load matches the children against a list of records. Children
 * that match no record are destroyed, matching ones are reused, and missing ones are created from
 * an audio factory. Each then gets its count and volume from its record.
 */
using Bravonex;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using Bravonex.Record;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BravonexSoundPlayer : BravonexBehaviour, Bravonex.Prefabable
{
	public enum Type : int
	{
		sound = 0,
		bgm = 1,
	}

	Dictionary<Type, float> volumePreferences;

	string SerializeName(string str)
	{
		// For example, "se/door" becomes the object name "se_door", so names that differ only by
		// '/' versus '_' share an object name.
		return str.Replace('/', '_');
	}
	
	public BravonexSound FindSound(string name)
	{
		var obj = transform.FindChild(SerializeName(name));
		return obj != null ? obj.GetComponent<BravonexSound>(): null;
	}
	
	public BravonexSound AddSound(string _name, string src, AssetFactory<AudioClip> _audio)
	{
		var sound = Prefab<BravonexSound>.Create(SerializeName(_name), gameObject);
		
		sound.Name = _name;
		sound.Type = Type.sound;
		sound.VolumePreference = volumePreferences[Type.sound];
		sound.SetAudio(src, _audio.Create());
		
		return sound;
	}
	
	public BravonexBGM AddBGM(string _name, string src, float loopStart, float loopEnd, AssetFactory<AudioClip> _audio)
	{
		var bgm = Prefab<BravonexBGM>.Create(SerializeName(_name), gameObject);
		
		bgm.Name = _name;
		bgm.Type = Type.bgm;
		bgm.LoopStart = loopStart;
		bgm.LoopEnd = loopEnd;
		
		bgm.VolumePreference = volumePreferences[Type.bgm];
		bgm.SetAudio(src, _audio.Create());
		
		return bgm;
	}
	
	public void Stop(string name, float duration)
	{
		// This compares the unconverted Name, and every sound with that name is stopped, not just
		// the first.
		var sounds = GetComponentsInChildren<BravonexSound>().Where(s => s.Name == name);
		foreach(var sound in sounds)
		{
			sound.StopAndDestroy(duration);
		}
	}
	
	public void StopAll(float duration)
	{
		var sounds = GetComponentsInChildren<BravonexSound>();
		foreach(var sound in sounds)
		{
			sound.StopAndDestroy(duration);
		}
	}

	public void Load(List<Bravonex.Record.Sound> records)
	{
		var foundSounds = new List<BravonexSound>();
		foreach(var sound in GetComponentsInChildren<BravonexSound>())
		{
			if(!records.Exists(rec => sound.IsIdenticalResource(rec)))
			{
				// Destroy is deferred to the end of the frame, so these objects still exist during
				// this call, but they are left out of foundSounds.
				Destroy(sound.gameObject);
			}
			else
			{
				foundSounds.Add(sound);
			}
		}
		
		foreach(var rec in records)
		{
			var sound = foundSounds.FirstOrDefault(s => s.IsIdenticalResource(rec));
			
			if(sound == null)
			{
				var audio = BravonexAssetCache.Instance.CreateFactoryByStorategy<AudioClip>(Bravonex.Asset.CreateAudio.New(Manager.RemoteRoot, rec.Src));
				
				switch(rec.Type)
				{
				case Type.sound:
					sound = AddSound(rec.Name, rec.Src, audio);
					break;
				case Type.bgm:
					sound = AddBGM(rec.Name, rec.Src, rec.LoopStart, rec.LoopEnd, audio);
					break;
				}
			}
			
			// Reused and newly created sounds alike receive the record's count and volume here.
			sound.SetCount(-1);
			sound.ChangeVolume(rec.Volume, 0.0f);
		}
	}
	
	void UpdatePreference()
	{
		foreach(var sound in GetComponentsInChildren<BravonexSound>())
		{
			sound.VolumePreference = volumePreferences[sound.Type];
		}
	}
	
	public float GetVolume(Type type)
	{
		float volume;
		// An unknown type yields 0, because TryGetValue leaves the default value.
		volumePreferences.TryGetValue(type, out volume);
		return volume;
	}
	
	public void SetVolume(Type type, float volume)
	{
		if(volumePreferences.ContainsKey(type))
		{
			volumePreferences[type] = volume;
		}
		else
		{
			volumePreferences.Add(type, volume);
		}
		// Existing children are refreshed at once, and sounds created later read the preference in
		// AddSound or AddBGM.
		UpdatePreference();
	}

	void Awake()
	{
		// Both types start at 1.0, so the lookups in AddSound and AddBGM find an entry.
		volumePreferences = new Dictionary<Type, float>();
		volumePreferences.Add(Type.sound, 1.0f);
		volumePreferences.Add(Type.bgm, 1.0f);
	}

	public void OnCreate()
	{
	}  
}
