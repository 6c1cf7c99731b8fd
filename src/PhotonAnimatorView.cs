/*
 * Declares object ownership options and three levels of log verbosity.
 */
using UnityEngine;

public enum OwnershipOption
{
    Fixed,
    Takeover,
    Request,
}

public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}
