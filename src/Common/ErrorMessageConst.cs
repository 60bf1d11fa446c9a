/*
 * Holds message texts for a missing connection definition. The error text is a composite format
 * string whose {0} and {1} are filled by string.Format, and the class is visible only inside its
 * assembly.
 */
namespace RALRIZA.Common
{
    internal class ErrorMessageConst
    {
        public const string cConnectionStringErrorMessage 
            = "Connection definition is missing. Request Ignored. Check Connection in configuration file. ConnectionString = {0}. RepeaterModeString={1} ";
        public const string cConnectionStringWarningMessageForRepeater
            = "Connection definition is missing or no full . Force try use definition for Repeater Mode.";
    }
}
