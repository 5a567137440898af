/*
 * Treats two dictionaries of the same runtime type as equal when their top-level key sets match,
 * ignoring values; a null on either side is unequal.
 */
namespace InTouch.App.Flow.Catalog.Nanos {
    class DictionaryEqualKeysComparer : IEqualityComparer<IDictionary<string, IDictionary<string, string>>> {
        public bool Equals(IDictionary<string, IDictionary<string, string>> x, IDictionary<string, IDictionary<string, string>> y) {
            if (x == null || y == null || x.GetType() != y.GetType()) {
                return false;
            }

            // Checking both directions matters: {a} against {a,b} passes this first check but
            // fails the second.
            var isSimilar = x.Keys.All(y.Keys.Contains);

            return
                isSimilar &&
                y.Keys.All(x.Keys.Contains);
        }

        public int GetHashCode(IDictionary<string, IDictionary<string, string>> obj) =>
            (obj.Keys.GetHashCode() * 397) ^ obj.Values.GetHashCode();
    }
}
