/*
 * Exception type for errors while writing or reading model objects.
 */
namespace VALMELOR.Model.IO {
    internal class ModelIOException : Exception {
        public ModelIOException() { }

        public ModelIOException(string message) : base(message) { }
    }
}
