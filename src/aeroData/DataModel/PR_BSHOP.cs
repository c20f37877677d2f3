/*
 * Names three shop kinds, with PR_BSHOP_UNDEF as the default zero value.
 */
namespace aeroData.DataModel
{
    public enum PR_BSHOP
    {
        PR_BSHOP_UNDEF,
        PR_BSHOP_TELREBEX,
        PR_BSHOP_OTHER
    }
}
