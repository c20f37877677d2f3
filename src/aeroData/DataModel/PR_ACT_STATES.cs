/*
 * Names five activation states, with PR_UNDEFINED as the default zero value.
 */
namespace aeroData.DataModel
{
    public enum PR_ACT_STATES
    {
        PR_UNDEFINED,
        PR_NOT_ACTIVATED,
        PR_REQUIRES_REACTIVATION,
        PR_OK,
        PR_ERROR
    }
}
