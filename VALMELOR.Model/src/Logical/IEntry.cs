/*
 * A memberless marker; DataIO reports properties whose type implements it.
 */
namespace VALMELOR.Logical {
    public interface IEntry {
    }
}
