using System.Collections.Generic;

namespace NORVOLOR.Mustang.PubSub.Utility
{
    /// <summary>
    /// Simple IEqualityComparer that will
    /// treat equal based on the 'Id' Guid
    /// </summary>
    /// <typeparam name="TInfoType">The class to test</typeparam>
    public class IdComparer<TInfoType> : IEqualityComparer<TInfoType> where TInfoType: IIdBase
    {
        /// <summary>
        /// Returns a HashCode based on the object ID
        /// </summary>
        /// <param name="obj">the object </param>
        /// <returns>the hashcode of the object id</returns>
        public int GetHashCode(TInfoType obj)
        {
            // Null hashes to 0, which agrees with Equals treating two nulls as equal.
            if (obj == null)
            {
                return 0;
            }
            return obj.Id.GetHashCode();
        }


        /// <summary>
        /// Defines the equality determination behavior for the generic.
        /// </summary>
        /// <param name="x"><see cref="IIdBase"/> class for x to compare use x.Id</param>
        /// <param name="y"><see cref="IIdBase"/> class for y to compare use y.Id</param>
        /// <returns>true if x.Id == y.Id</returns>
        public bool Equals(TInfoType x, TInfoType y)
        {
            // This covers both-null and same-instance cases; past it, a single null compares
            // unequal.
            if (object.ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.Id == y.Id;
        }
    }
}
