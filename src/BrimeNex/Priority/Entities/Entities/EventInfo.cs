using System;

namespace RALRIZA.BrimeNex.Priority.Entities.Entities
{
    /// <summary>
    /// One outcome for LogginEventLog: a success is written as Information, a failure with its
    /// exception as Error.
    /// </summary>
    public class EventInfo
    {
        public bool Succeeded { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
    }
}
