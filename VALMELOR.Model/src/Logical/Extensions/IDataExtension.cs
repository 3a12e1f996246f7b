using System.Runtime.CompilerServices;

namespace VALMELOR.Logical.Extensions {
    /// <summary>
    /// Keeps each object's IO state beside the object, so the state never becomes a column.
    /// </summary>
    public static class IDataExtension {
        private class IOState {
            public bool Saved;
            public bool Saving;
            public bool Modified;
        }

        private static readonly ConditionalWeakTable<IData, IOState> _states = new ConditionalWeakTable<IData, IOState>();

        private static IOState _State(IData data) => _states.GetOrCreateValue(data);

        public static bool IsNew(this IData data) => !_State(data).Saved;

        public static bool IsSaving(this IData data) => _State(data).Saving;

        public static bool IsSaved(this IData data) => _State(data).Saved;

        public static bool IsModified(this IData data) => _State(data).Modified;

        public static void SetSaving(this IData data) {
            _State(data).Saving = true;
        }

        public static void ClearSaving(this IData data) {
            _State(data).Saving = false;
        }

        public static void SetSaved(this IData data) {
            IOState state = _State(data);
            state.Saved = true;
            state.Saving = false;
            state.Modified = false;
        }

        /// <summary>
        /// Marks a saved object changed, so the next save updates its row.
        /// </summary>
        public static void SetModified(this IData data) {
            _State(data).Modified = true;
        }
    }
}
