namespace EM.DataInterfaces
{
    /// <summary>
    /// A direct worker, opened from its connection string and a timeout in seconds.
    /// </summary>
    public interface IDataMarker2 : IDataMarker
    {
        void CreateByParameters(string connectionString, int connectionTimeOut);
    }
}
