public struct BanAndWarningInfo {

    ///The reason given for the reason for the ban or warning against this users account
    public string reason;

    ///The player who gave out the ban or warning against this users account.
    public string byWho;

    ///The amount of time that passed since that ban or warning was given - in days or hours
    ///as appropriate
    public string howLongAgo;

    public BanAndWarningInfo(string _reason, string _byWho, string _howLongAgo)
    {
        reason = _reason;
        byWho = _byWho;
        howLongAgo = _howLongAgo;
    }
}
