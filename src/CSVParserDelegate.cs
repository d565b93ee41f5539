using UnityEngine;

/// <summary>
/// Callback shape that receives the full text of one CSV input to parse.
/// </summary>
public delegate void CSVParserDelegate(string inputString);
