/*
 * Explicit codes where 0 means undefined and 1 and 2 name versions.
 */
namespace aeroData.DataModel
{
    public enum PR_FS_TYPE
    {
        UNDEF = 0,
        FSXVersion = 1,
        FS9Version = 2
    }
}
