namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Only Valid is positive. The codes -2 to -5 share their names and numbers with
    /// ResponseStatus.
    /// </summary>
    public enum UIStatus
    {
        Valid = 1,
        InternalError = -2, // Note: This is taken to be equiv to RES_ERR (-2) from C++
        NotAuthorized = -3, // RES_NOT_AUTHORIZED (-3) from C++
        VersionUpdateRequired = -4, // RES_VERSION_UPDATE_REQUIRED (-4) from C++
        Timeout = -5, // RES_TIMEOUT (-5) from C++
        UserClosedUI = -6, // RES_USER_CLOSED_UI (-6) from C++
        UiBusy = -12, // RES_UI_BUSY (-12) from C++
    }
}
