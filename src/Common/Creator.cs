/*
 * Creates a data-access worker from configuration, choosing between a direct connection built as
 * TImpl (given a connection string and a timeout) and a replicated one built as TRep (given a
 * replicate connection string). The replication flag is read under the key the caller passes in. A
 * missing direct string switches to replication and sets a warning message, while a missing
 * replicate string switches back to direct. If the mode finally chosen has no connection string,
 * the method returns null and fills the error message.
 */
using System;
using EM.DataInterfaces;
using RALRIZA.BrimeNex.Priority.Common;

namespace RALRIZA.Common
{
   public static  class Creator<TImpl, TRep>
       where TImpl : EM.DataInterfaces.IDataMarker2, new()
       where TRep : EM.DataInterfaces.IDataMarker1, new()
   {
       public static EM.DataInterfaces.IDataMarker CreateWorker(string isReplicateString, string replicateURL,ref string connectionStringErrorMessage)
       {
           EM.DataInterfaces.IDataMarker ret = null;
           connectionStringErrorMessage = string.Empty;
           // The setting is compared in lower case, so "True" and "TRUE" both enable replication;
           // a missing setting defaults to "False".
           bool isReplicate = SingletonT<AppConfiguration>.Instance.GetAppConfig(isReplicateString, System.Boolean.FalseString).ToLower() == "true";
           int connectionTimeOut = 30;

           // The direct definition is read in both modes, since replication falls back to it.
           string connectionString = SingletonT<AppConfiguration>.Instance.GetConnectConfig(Constants.SQL_SERVER_CONNECTION);
           try
           {
               // If Convert throws, for example on non-numeric text, the empty catch leaves the
               // timeout at 30.
               connectionTimeOut = Convert.ToInt32(SingletonT<AppConfiguration>.Instance.GetAppConfig(Constants.SQL_SERVER_CONNECTION_TIME_OUT));
           }
           catch { }
           if (!isReplicate)
           {
               if (string.IsNullOrEmpty(connectionString))
               {
                   isReplicate = true;
                   connectionStringErrorMessage = ErrorMessageConst.cConnectionStringWarningMessageForRepeater;
               }
           }

           string replicateConnectionString = string.Empty;
           if (isReplicate)
           {
               replicateConnectionString = SingletonT<AppConfiguration>.Instance.GetConnectConfig(replicateURL);
               if (string.IsNullOrEmpty(replicateConnectionString))
               {
                   // Without a replicated definition the direct one is tried; the final check
                   // rejects the request when that is missing too.
                   isReplicate = false;
               }
           }

           // Once the two fallbacks above have run, isReplicate can only be true when the
           // replicate string is non-empty, so this test fails only when direct mode is chosen and
           // the direct string is empty. For example, with both strings empty, isReplicate is set
           // true, then reset to false, and the error branch runs.
           if (!(
           ((string.IsNullOrEmpty(connectionString) || isReplicate) &&
            ((string.IsNullOrEmpty(replicateConnectionString) || !isReplicate)))))
           {
               if (isReplicate)
               {
                   ret = new TRep();
                   ((EM.DataInterfaces.IDataMarker1)ret).CreateByParameters(replicateConnectionString);

               }
               else
               {
                   ret = new TImpl();
                   ((EM.DataInterfaces.IDataMarker2)ret).CreateByParameters(connectionString, connectionTimeOut);
               }




           }
           else
           {
               // The message names both configuration keys, because either one would have been
               // enough.
               connectionStringErrorMessage = string.Format (ErrorMessageConst.cConnectionStringErrorMessage, replicateURL + " or SqlServerConnection", isReplicateString);
           }
           return ret;
       }
   }
}
