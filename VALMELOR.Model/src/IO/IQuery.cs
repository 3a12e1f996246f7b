/*
 * Lets callers fetch a stored data object by its integer ID.
 */
namespace VALMELOR.Model.IO
{
    public interface IQuery
    {
        VALMELOR.Logical.IData GetById(int id);
    }
}
