/*
 * A list of EventInfo outcomes that LogginEventLog.WriteEventLog writes in one call.
 */
using System.Collections.Generic;

namespace RALRIZA.BrimeNex.Priority.Entities.Entities
{
    public class EventInfoList : List<EventInfo>
    {
    }
}
