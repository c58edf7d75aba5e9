namespace DataAccess
{
    /// <summary>
    /// Marker of the records that the adapters take and return.
    /// </summary>
    public interface IEntity
    {
    }
}
