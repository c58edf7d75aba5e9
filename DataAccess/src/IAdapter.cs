namespace DataAccess
{

    /// <summary>
    /// Storage adapters implement this; each operation reports success through its boolean result.
    /// </summary>
    public interface IAdapter
    {
        /// <summary>
        /// Удаление записи
        /// </summary>
        bool Delete(IEntity entity);

        /// <summary>
        /// Обновление записи
        /// </summary>
        bool Update(IEntity entity);
    }
}
