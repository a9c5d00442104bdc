/*
 * Reads typed values from XML attributes and wraps file-system calls. The attribute readers share
 * one shape: find the attribute, fall back to the default when it is absent, otherwise parse its
 * text; they differ in whether absence throws and whether the text must be letters, digits and
 * underscores only. FileUtils adds parent-directory creation and whole-file reads and writes over
 * System.IO.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Bravonex.Helper
{
public static class XElementExtensions
{
	public static string AttributeString(this XElement x, XName key)
	{
		return x.AttributeString(key, null);
	}

	public static string AttributeString(this XElement x, XName key, string defaultValue)
	{
		XAttribute attr = x.Attribute (key);
		return (attr != null) ? attr.Value : defaultValue;
	}
	
	// not null
	public static string AttributeNNString(this XElement x, XName key)
	{
		string str = x.AttributeString (key, null);
		if (str == null)
			throw new InvalidOperationException(x.Name + " must have attribute:" + key.ToString());
		return str;
	}
	
	// not null
	public static string AttributeNNStrictString(this XElement x, XName key)
	{
		string str = x.AttributeString (key, null);
		if (str == null)
			throw new InvalidOperationException(x.Name + " must have attribute:" + key.ToString());

		// The pattern also matches the empty string, so key="" passes.
		if (!Regex.IsMatch(str, @"^[0-9a-zA-Z_]*$"))
			throw new InvalidOperationException(x.Name + " must be stict:" + key.ToString());
		
		return str;
	}
	
	public static string AttributeStrictString(this XElement x, XName key)
	{
		return x.AttributeStrictString (key, null);
	}
	
	public static string AttributeStrictString(this XElement x, XName key, string defaultValue)
	{
		string str = x.AttributeString (key, defaultValue);
		// A missing attribute with a null default skips the check and returns null.
		if (str != null && !Regex.IsMatch(str, @"^[0-9a-zA-Z_]*$"))
			throw new InvalidOperationException(x.Name + " must be stict:" + key.ToString());
		
		return str;
	}

	/// <summary>
	/// With a null default, a missing attribute makes .Value throw InvalidOperationException, which
	/// is how the one-argument overload enforces presence.
	/// </summary>
	private static int AttributeInt_(this XElement x, XName key, int? defaultValue)
	{
		var attr = x.Attribute (key);
		return (attr != null) ? int.Parse(attr.Value) : defaultValue.Value;
	}

	public static int AttributeInt(this XElement x, XName key)
	{
		return AttributeInt_ (x, key, null);
	}

	public static int AttributeInt(this XElement x, XName key, int defaultValue)
	{
		return AttributeInt_ (x, key, defaultValue);
	}

	private static float AttributeFloat_(this XElement x, XName key, float? defaultValue)
	{
		var attr = x.Attribute (key);
		// Invariant culture parses "1.5" the same way under locales that use a comma as the
		// decimal separator.
		return (attr != null) ? float.Parse (attr.Value, CultureInfo.InvariantCulture) : defaultValue.Value;
	}

	public static float AttributeFloat(this XElement x, XName key)
	{
		return AttributeFloat_ (x, key, null);
	}

	public static float AttributeFloat(this XElement x, XName key, float defaultValue)
	{
		return AttributeFloat_ (x, key, defaultValue);
	}
	
	/// <summary>
	/// Passing null selects this overload, so a missing attribute returns null instead of throwing.
	/// </summary>
	public static float? AttributeFloat(this XElement x, XName key, float? defaultValue)
	{
		var attr = x.Attribute (key);
		return (attr != null) ? (float?)float.Parse (attr.Value, CultureInfo.InvariantCulture) : defaultValue;
	}

	public static bool AttributeBool(this XElement x, XName key, bool defaultValue)
	{
		var attr = x.Attribute (key);
		// bool.Parse accepts "true" or "false" in any letter case; "1" throws FormatException.
		return (attr != null) ? bool.Parse (attr.Value) : defaultValue;
	}

	public static bool AttributeBool(this XElement x, XName key)
	{
		return AttributeBool (x, key, false);
	}
	
	public static Rect? AttributeRect(this XElement e, XName key)
	{
		var attr = e.Attribute(key);
		if (attr == null) return null;
		
		// "(10, 20), (64, 32)" gives x 10, y 20, width 64, height 32; the match is unanchored, so
		// extra text around it is tolerated.
		var match = Regex.Match(attr.Value, @"\s*\(\s*(?<x>-?\d+)\s*,\s*(?<y>-?\d+)\s*\)\s*,\s*\(\s*(?<w>-?\d+)\s*,\s*(?<h>-?\d+)\s*\)");
		if (!match.Success) throw new Exception(e.Name + " has invalid rect attribute:" + key.ToString());
		
		var x = int.Parse(match.Groups["x"].Value);
		var y = int.Parse(match.Groups["y"].Value);
		var w = int.Parse(match.Groups["w"].Value);
		var h = int.Parse(match.Groups["h"].Value);
		
		return new Rect(x, y, w, h);
	}
	
}

public class FileUtils
{
	public FileUtils()
	{
	}

	public static bool Exists(string path)
	{
		return File.Exists (path);
	}

	public static void MkPath(string path)
	{
		// File.Exists is false for a directory, so an existing directory still reaches
		// CreateDirectory, which does nothing when the directory already exists.
		if (!Exists (path))
			Directory.CreateDirectory (path);
	}

	public static string DirName(string path)
	{
		// Splits on forward slashes only: "a/b/c.txt" gives "a/b", and a bare name gives ".".
		int index = path.LastIndexOf ("/");

		if (index >= 0)
			return path.Substring (0, index); // exclude index character
		else
			return ".";
	}

	public static void Delete(string path)
	{
		File.Delete (path);
	}

	public static string[] GetFiles(string path)
	{
		return Directory.GetFiles (path);
	}

	public static long Size(string path)
	{
		return new FileInfo (path).Length;
	}
	
	/// <summary>
	/// Creates the parent directory first; FileMode.Create then truncates any existing file, so the
	/// file ends up holding exactly these bytes.
	/// </summary>
	public static void WriteAllBytes(string path, byte[] bytes)
	{
		// Generate path
		MkPath (DirName (path));
		// Write file
		using (FileStream stream = File.Open (path, FileMode.Create))
			stream.Write (bytes, 0, bytes.Length);
	}

	public static byte[] ReadAllBytes(string path)
	{
		byte[] buffer = null;

		// FileMode.Open throws when the file is missing instead of creating it.
		using (FileStream stream = File.Open(path, FileMode.Open))
		{
			buffer = new byte[stream.Length];
			stream.Read(buffer, 0, buffer.Length);
		}

		return buffer;
	}
}

} // / namespace Bravonex.Helper
