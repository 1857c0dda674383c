/*
 * Extension method that returns true when a reference-type value is not null.
 */
using System;

namespace ELDEVEX.Services.Extensions
{
    public static class NullableExtension
    {
        public static Boolean IsNotNull<T>(this T obj) where T : class  
        {
            return (obj != null);
        }  
    }
}
