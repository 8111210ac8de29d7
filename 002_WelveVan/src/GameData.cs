/*
 * Describes tutorial help data. GameHelpData pairs a text block with finger-gesture entries.
 * GameHelpFinger turns its string fields into an enum value and Vector3s when they are read.
 * Positions and scale are written as "x,y,z" strings and parsed with the invariant culture.
 */
using UnityEngine;

#pragma warning disable 0219

public struct GameHelpData
{
	public GameHelpFinger[] fingers;
	public GameHelpText text;
	private string _text;
	
	public string Text {
		get {
			if (_text == null) {
				_text = text.en;
			}
			return _text;
		}
	}
}

public struct GameHelpFinger
{
	public string type;
	public string[] positions;		
	public string scale;
	public bool loop;
	public bool lerp;

	private TUTORIAL_TYPE _type;
	private Vector3[] _positions;
	private Vector3 _scale;

	public TUTORIAL_TYPE Type {
		get {
			if (type != null) {
				// Re-parsed on every read while type is set, ignoring case. An unknown name makes
				// Enum.Parse throw ArgumentException.
				_type = (TUTORIAL_TYPE)System.Enum.Parse(typeof(TUTORIAL_TYPE), type, true);
			}
			return _type;
		}
	}

	public Vector3[] Positions {
		get {
			// Parsed once and then cached. Assigning through the setter replaces the cache, and
			// the strings are not read again while it is non-null.
			if (_positions == null && positions != null) {
				_positions = new Vector3[positions.Length];
				for (int i = 0; i < positions.Length; ++i) {
					// Each entry must be "x,y,z". float.Parse uses the invariant culture, so the
					// decimal separator is always '.'.
					string[] pos = positions[i].Split(',');
					float x = float.Parse(pos[0], System.Globalization.CultureInfo.InvariantCulture);
					float y = float.Parse(pos[1], System.Globalization.CultureInfo.InvariantCulture);
					float z = float.Parse(pos[2], System.Globalization.CultureInfo.InvariantCulture);
					Vector3 vect = new Vector3(x, y, z);
					_positions[i] = vect;
				}
			}
			return _positions;
		}
		set {
			_positions = value;
		}
	}

	public Vector3 Scale {
		get {
			// A zero vector counts as not yet parsed, so a scale of "0,0,0" is parsed again on
			// each read. Fewer than three comma parts throw IndexOutOfRangeException.
			if(_scale == Vector3.zero && scale != null) {
				string[] pos = scale.Split(',');
				float x = float.Parse(pos[0], System.Globalization.CultureInfo.InvariantCulture);
				float y = float.Parse(pos[1], System.Globalization.CultureInfo.InvariantCulture);
				float z = float.Parse(pos[2], System.Globalization.CultureInfo.InvariantCulture);
				_scale = new Vector3(x, y, z);
			}
			return _scale;
		}		
	}
}
