namespace EM.DataInterfaces
{
    /// <summary>
    /// Marks a data worker built by Creator or CreatorRep; the workers themselves are the caller's
    /// types.
    /// </summary>
    public interface IDataMarker
    {
    }
}
