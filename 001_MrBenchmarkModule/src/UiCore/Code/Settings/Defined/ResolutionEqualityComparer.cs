/*
 * Treats two Resolution objects as equal when their integer width and height match, ignoring
 * identity and the setting objects themselves.
 */
using System.Collections.Generic;

namespace UiCore.Code
{
    public class ResolutionEqualityComparer : IEqualityComparer<Resolution>
    {
        /// <summary>
        /// A null x or y is dereferenced and throws NullReferenceException.
        /// </summary>
        public bool Equals(Resolution x, Resolution y)
        {
            return (x.Width.ValueAsInteger() == y.Width.ValueAsInteger()) &&
                   (x.Height.ValueAsInteger() == y.Height.ValueAsInteger());
        }

        public int GetHashCode(Resolution obj)
        {
            int h1 = obj.Width.ValueAsInteger();
            int h2 = obj.Height.ValueAsInteger();
            // Int32 hashes to itself, so this is width XOR height: 1920 x 1080 gives 952. Swapped
            // sizes collide, but Equals still tells them apart.
            return h1.GetHashCode() ^ h2.GetHashCode();
        }
    }
}
