/*
 * Defines six trace levels, numbered from Absolute at 0 up to Low at 5.
 */
namespace RALRIZA.Common.Logger
{
    public enum TraceLevel
    {
        Absolute = 0,
        High = 1,
        AboveNormal = 2,
        Normal = 3,
        BelowNormal = 4,
        Low =5
    }
}
