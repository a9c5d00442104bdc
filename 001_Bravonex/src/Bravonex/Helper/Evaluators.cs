/*
 * Turns optional strings from script attributes into typed values through Evaluate<T>. The preset
 * variants return their preset when the string is null or does not parse, the NN variants parse
 * strictly and throw, and EvaluateNInt returns null. Floats use the invariant culture, so "1.5"
 * reads the same on every device locale; colors come from hex codes, and VariableBool evaluates a
 * script token.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Bravonex.Helper
{

public class EvaluateInt : Evaluate<int>
{
	private string str;
	private int preset;

	public EvaluateInt(string str, int preset)
	{
		this.str = str;
		this.preset = preset;
	}

	public int Eval()
	{
		int value = 0;
		// TryParse leaves value at 0 on failure, but the preset is returned instead: "-7" gives
		// -7, while "12a" or null give the preset.
		if (str != null && int.TryParse(str, out value))
			return value;

		return preset;
	}
}

public class EvaluateNInt : Evaluate<int?>
{
	private string str;

	public EvaluateNInt(string str)
	{
		this.str = str;
	}

	public int? Eval()
	{
		int value = 0;
		// A missing or unparsable string gives null rather than 0, so a caller can tell an absent
		// value from a parsed zero.
		if (str != null && int.TryParse(str, out value))
			return value;

		return null;
	}
}

public class EvaluateNNInt : Evaluate<int>
{
	private string str;

	public EvaluateNNInt(string str)
	{
		this.str = str;
	}

	public int Eval()
	{
		// Throws on null, empty or non-numeric text, and parses with the current culture.
		return int.Parse(str);
	}
}

public class EvaluateFloat : Evaluate<float>
{
	private string str;
	private float preset;

	public EvaluateFloat(string str, float preset)
	{
		this.str = str;
		this.preset = preset;
	}

	public float Eval()
	{
		float value = 0f;
		// AllowThousands with the invariant culture lets "1,234.5" read as 1234.5.
		if (str != null && float.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
			return value;

		return preset;
	}
}

public class EvaluateNNFloat : Evaluate<float>
{
	private string str;

	public EvaluateNNFloat(string str)
	{
		this.str = str;
	}

	public float Eval()
	{
		return float.Parse(str, CultureInfo.InvariantCulture);
	}
}

public class EvaluateVector2 : Evaluate<Vector2>
{
	private EvaluateFloat x;
	private EvaluateFloat y;

	public EvaluateVector2(string x, string y, Vector2 preset)
	{
		// Each axis falls back on its own: x "3", y null and preset (1,2) give (3,2).
		this.x = new EvaluateFloat(x, preset.x);
		this.y = new EvaluateFloat(y, preset.y);
	}

	public Vector2 Eval()
	{
		return new Vector2(x.Eval(), y.Eval());
	}
}

public class EvaluateNNVector2 : Evaluate<Vector2>
{
	private EvaluateNNFloat x;
	private EvaluateNNFloat y;

	public EvaluateNNVector2(string x, string y)
	{
		this.x = new EvaluateNNFloat(x);
		this.y = new EvaluateNNFloat(y);
	}

	public Vector2 Eval()
	{
		return new Vector2(x.Eval(), y.Eval());
	}
}

public class EvaluateBool : Evaluate<bool>
{
	private string str;
	private bool preset;

	public EvaluateBool(string str, bool preset)
	{
		this.str = str;
		this.preset = preset;
	}

	public bool Eval()
	{
		bool value = false;
		// Accepts "true" or "false" in any case; "1" or "yes" give the preset.
		if (str != null && bool.TryParse(str, out value))
			return value;

		return preset;
	}
}

public class EvaluateString : Evaluate<string>
{
	private string str;

	public EvaluateString(string str)
	{
		this.str = str;
	}

	public string Eval()
	{
		return str;
	}
}

public class EvaluateColor : Evaluate<Color>
{
	private string str;
	private Color preset;

	public EvaluateColor(string str)
	{
		this.str = str;
	}

	public EvaluateColor(Color preset)
	{
		this.preset = preset;
	}

	public Color Eval()
	{
		// Built from a string, preset keeps the default Color, which a null string returns.
		return str != null ? GetColor(str) : preset;
	}

	// "#RRGGBB"
	protected virtual Color GetColor(string s)
	{
		// The first character, the '#', is dropped before hex parsing: "#FF8000" gives r 1, g
		// 128/255, b 0, and alpha stays 1 from Color.white.
		s = s.Substring(1);
		var code = uint.Parse(s, NumberStyles.HexNumber);

		var color = Color.white;
		color.r = ((code & 0xFF0000) >> 16) / 255f;
		color.g = ((code & 0x00FF00) >> 8) / 255f;
		color.b = (code & 0x0000FF) / 255f;
		return color;
	}
}

public class EvaluateColorPlus : EvaluateColor
{
	public EvaluateColorPlus(string str) : base(str)
	{
	}

	public EvaluateColorPlus(Color preset) : base(preset)
	{
	}

	// "#RRGGBBAA"
	protected override Color GetColor(string s)
	{
		s = s.Substring(1);
		var code = uint.Parse(s, NumberStyles.HexNumber);

		var color = Color.white;
		// "#FF000080" gives r 1, g 0, b 0, a 128/255.
		color.r = ((code & 0xFF000000) >> 24) / 255f;
		color.g = ((code & 0x00FF0000) >> 16) / 255f;
		color.b = ((code & 0x0000FF00) >> 8) / 255f;
		color.a = (code & 0x000000FF) / 255f;
		return color;
	}
}

public class VariableBool : Evaluate<bool>
{
	private Bravonex.Lib.Xkomachi.Token token;

	public VariableBool(Bravonex.Lib.Xkomachi.Token token)
	{
		this.token = token;
	}

	public bool Eval()
	{
		// The token's result must implement IBoolType; any other result throws.
		var value = token.Eval() as Bravonex.Lib.Xkomachi.IBoolType;
		if (value != null)
			return value.ToBool();

		throw new Exception();
	}
}

} // / namespace Bravonex.Helper
