/*
 * Walks up the Parent chain recursively and returns the first ancestor of type T, starting at the
 * direct parent and skipping the element itself.
 */
using System;
using Xamarin.Forms;

namespace ElsaVel.Utils
{
    public static class XamarinElement
    {
        public static T FindParentElement<T>(this Element current)
        {
            try
            {
                // check the parent
                if (current.Parent is T)
                    return (T)(object)current.Parent;
                else
                    return FindParentElement<T>(current.Parent);
            }
            catch (Exception)
            {
                // If no ancestor matches, Parent eventually becomes null and the next call throws
                // NullReferenceException, which is rethrown unchanged.
                throw;
            }
        }
    }
}
