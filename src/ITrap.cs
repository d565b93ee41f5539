/// <summary>
/// Contract for a trap: a frequency type as an int, an activation time in ticks as a long, and a
/// sync index.
/// </summary>
public interface ITrap {
    void SetTrapFrequencyType( int    newValue );
    int  GetTrapFrequencyType();
    void SetActivatedTicks( long    newValue );
    long GetActivatedTicks();
    void SetTrapSyncIndex( int    newValue );
    int  GetTrapSyncIndex();
}
