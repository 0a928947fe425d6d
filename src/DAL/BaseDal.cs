namespace Checkup.DAL
{
    /// <summary>
    /// Base of the entity data-access classes; no adapter calls a member of it.
    /// </summary>
    public class BaseDal<T>
    {
        public BaseDal()
        {
        }
    }
}
