/// <summary>
/// Where the consent service places the end user; sent to Java as its int value. Anything other
/// than the real location is for development builds only.
/// </summary>
public enum DebugLocation
{
    UseRealUserLocation = 0,
    /// <summary>
    /// Same as UseRealUserLocation, for production code.
    /// </summary>
    Disabled = 0,
    SimulateRequiringConsentEeaUser = 1,
    SimulateNotRequiringConsentNonEeaUser = 2
}
