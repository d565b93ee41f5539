/*
 * Contract for a portal: the world and entry point it leads to (empty target world means this
 * world, empty target entry point means the world's start), its name and its own entry point id,
 * and a locked flag.
 */
public interface IPortal
{
    void SetTargetWorldID(string newValue);
    string GetTargetWorldID();
    void SetTargetEntryPointID(string newValue);
    string GetTargetEntryPointID();
    void SetName(string newValue);
    string GetName();
    void SetEntryPointID(string newValue);
    string GetEntryPointID();
    void SetIsLocked(bool newValue);
    bool GetIsLocked();
}
