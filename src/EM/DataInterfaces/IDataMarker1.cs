namespace EM.DataInterfaces
{
    /// <summary>
    /// A replicated worker, opened from its connection string alone.
    /// </summary>
    public interface IDataMarker1 : IDataMarker
    {
        void CreateByParameters(string connectionString);
    }
}
