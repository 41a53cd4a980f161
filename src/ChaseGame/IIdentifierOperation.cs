/*
 * Adds IsValid extension checks for identifiable entities, choosing the test by identifier type.
 */
namespace ChaseGame
{
    public static class IIdentifierOperation
    {
        public static bool IsValid(this IIdentifier<string> entity)
        {
            if (entity == null) {
                return false;
            }

            // A null or empty string id counts as invalid.
            if (string.IsNullOrEmpty(entity.Identifier)) { 
                return false;
            }

            return true;
        }
        
        public static bool IsValid(this IIdentifier<int> entity)
        {
            if (entity == null) {
                return false;
            }

            // An int id of 0 counts as invalid.
            if (entity.Identifier == 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any other identifier type only needs a non-null entity.
        /// </summary>
        public static bool IsValid<T>(this IIdentifier<T> entity)
        {
            if (entity == null) {
                return false;
            }

            return true;
        }
    }
}
