/*
 * Exposes one flag a long task checks to learn it was cancelled.
 */
namespace VALMELOR.Foundation;

public interface IProgressWithCancel
{
    bool IsCancelled { get; }
}
