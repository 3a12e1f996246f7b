namespace VALMELOR.Model.IO {
    /// <summary>
    /// Store calls AfterLoaded once the object is populated and its children are attached.
    /// </summary>
    public interface IStoreAware {
        void AfterLoaded();
    }
}
