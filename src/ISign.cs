/// <summary>
/// Contract for a sign whose text can be set and read.
/// </summary>
public interface ISign {
    void SetText( string    newValue );
    string GetText();
}
