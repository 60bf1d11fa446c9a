/*
 * Checks which worker Creator builds from config. The direct worker takes a connection string and
 * timeout, and the replicated one takes only a connection string. A flag key chooses between them,
 * with a fallback to whichever connection is defined, and a message is passed by ref. Each worker
 * records what CreateByParameters received so the test can read it back.
 */
using EM.DataInterfaces;
using Xunit;

namespace RALRIZA.Common.Tests
{
    [Collection("Shared")]
    public class CreatorTests
    {
        public class DirectWorker : IDataMarker2
        {
            public string ConnectionString;
            public int TimeOut;
            public void CreateByParameters(string connectionString, int connectionTimeOut)
            {
                ConnectionString = connectionString;
                TimeOut = connectionTimeOut;
            }
        }

        public class ReplicatedWorker : IDataMarker1
        {
            public string ConnectionString;
            public void CreateByParameters(string connectionString)
            {
                ConnectionString = connectionString;
            }
        }

        private const string Direct = "<add name=\"SqlServerConnection\" connectionString=\"Server=direct\" />";
        private const string Replicated = "<add name=\"RepUrl\" connectionString=\"Server=rep\" />";

        /// <summary>
        /// The error text expected when no usable connection is found: {0} names the connections
        /// tried and {1} the flag key.
        /// </summary>
        private const string Missing = "Connection definition is missing. Request Ignored. Check Connection in configuration file. ConnectionString = {0}. RepeaterModeString={1} ";

        private static IDataMarker Create(ref string message)
        {
            // IsReplicate is the flag key and RepUrl the replicated connection name. The tests
            // expect the direct one under SqlServerConnection.
            return Creator<DirectWorker, ReplicatedWorker>.CreateWorker("IsReplicate", "RepUrl", ref message);
        }

        [Fact]
        public void DirectWorkerGetsConnectionStringAndTimeout()
        {
            SharedConfig.Set("<add key=\"SqlServerConnectionTimeOut\" value=\"45\" />", Direct + Replicated);
            string message = "old";
            DirectWorker worker = Assert.IsType<DirectWorker>(Create(ref message));
            Assert.Equal("Server=direct", worker.ConnectionString);
            Assert.Equal(45, worker.TimeOut);
            // A successful build clears the message that was passed in.
            Assert.Equal("", message);

            SharedConfig.Set("<add key=\"SqlServerConnectionTimeOut\" value=\"soon\" />", Direct);
            // A timeout that is not a number is expected to become 30 seconds.
            Assert.Equal(30, Assert.IsType<DirectWorker>(Create(ref message)).TimeOut);
        }

        [Fact]
        public void ReplicatedWorkerWhenTheFlagIsTrue()
        {
            SharedConfig.Set("<add key=\"IsReplicate\" value=\"TRUE\" />", Direct + Replicated);
            string message = "old";
            Assert.Equal("Server=rep", Assert.IsType<ReplicatedWorker>(Create(ref message)).ConnectionString);
            Assert.Equal("", message);
        }

        [Fact]
        public void AMissingConnectionFallsBackToTheOther()
        {
            SharedConfig.Set("", Replicated);
            string message = "";
            Assert.Equal("Server=rep", Assert.IsType<ReplicatedWorker>(Create(ref message)).ConnectionString);
            // With no flag the direct connection is wanted, but only the replicated one exists. It
            // is built, and this notice is left in the message.
            Assert.Equal("Connection definition is missing or no full . Force try use definition for Repeater Mode.", message);

            // The reverse fallback: the flag asks for replication, only the direct connection
            // exists, so the direct worker is built with its timeout.
            SharedConfig.Set("<add key=\"IsReplicate\" value=\"true\" /><add key=\"SqlServerConnectionTimeOut\" value=\"45\" />", Direct);
            DirectWorker worker = Assert.IsType<DirectWorker>(Create(ref message));
            Assert.Equal("Server=direct", worker.ConnectionString);
            Assert.Equal(45, worker.TimeOut);
        }

        [Fact]
        public void NothingDefinedGivesNullAndTheError()
        {
            SharedConfig.Set("<add key=\"IsReplicate\" value=\"true\" />", "");
            string message = "";
            Assert.Null(Create(ref message));
            Assert.Equal(string.Format(Missing, "RepUrl or SqlServerConnection", "IsReplicate"), message);
        }

        [Fact]
        public void CreatorRepBuildsOnlyTheReplicatedWorker()
        {
            SharedConfig.Set("", Direct + Replicated);
            string message = "old";
            // CreatorRep reads only the replicated connection. When that connection is missing, it
            // returns null and the message names an empty flag.
            Assert.Equal("Server=rep", Assert.IsType<ReplicatedWorker>(CreatorRep<ReplicatedWorker>.CreateWorker("RepUrl", ref message)).ConnectionString);
            Assert.Equal("", message);

            SharedConfig.Set("", Direct);
            Assert.Null(CreatorRep<ReplicatedWorker>.CreateWorker("RepUrl", ref message));
            Assert.Equal(string.Format(Missing, "RepUrl", ""), message);
        }
    }
}
