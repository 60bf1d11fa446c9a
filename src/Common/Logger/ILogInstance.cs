/*
 * Lets an object expose a LogHelper that callers can both read and replace.
 */
namespace RALRIZA.Common.Logger
{
    public interface ILogInstance
    {
        LogHelper logHelper { get; set; }
    }
}
