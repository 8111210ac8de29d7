using System;
using System.Collections.Generic;

/// <summary>
/// Pay table of one symbol set: pays[i] is the multiplier of the bet per line for i + 1 matching
/// symbols in a row from the first reel; 0 means no pay.
/// </summary>
[Serializable]
public class PaysWrapper
{
	public List<int> pays = new List<int>();
}
