/*
 * Replication-only counterpart of the worker factory. It reads the connection string stored under
 * the replicateURL key; if that string is present it builds and initializes a TRep. Otherwise it
 * returns null and fills the error message.
 */
using EM.DataInterfaces;

namespace RALRIZA.Common
{
    public static class CreatorRep<TRep>
        where TRep : EM.DataInterfaces.IDataMarker1, new()
    {
        public static EM.DataInterfaces.IDataMarker CreateWorker(string replicateURL, ref string connectionStringErrorMessage)
        {
            EM.DataInterfaces.IDataMarker ret = null;
            connectionStringErrorMessage = string.Empty;
            string replicateConnectionString = string.Empty;
            replicateConnectionString = SingletonT<AppConfiguration>.Instance.GetConnectConfig   (replicateURL);
            if (!string.IsNullOrEmpty(replicateConnectionString))
            {
               
                    ret = new TRep();
                    ((EM.DataInterfaces.IDataMarker1)ret).CreateByParameters(replicateConnectionString);
                }
               
            else
            {
                // The second format argument is empty because this path has no replication-flag
                // key to report.
                connectionStringErrorMessage = string.Format(ErrorMessageConst.cConnectionStringErrorMessage, replicateURL, string.Empty);
            }
            return ret;
        }
    }
}
