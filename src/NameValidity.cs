/// <summary>
/// Byte results of validating a name, with Ok at 0 and the specific rejection reasons after it,
/// ending with MaxChangeReached.
/// </summary>
public enum NameValidity : byte
{
    Ok,
    IsNull,
    TooShort,
    TooLong,
    ContainsIllegalChars,
    Banned,
	NotValid,
	ReservedName,
    MaxChangeReached,
    Valid = Ok
}
