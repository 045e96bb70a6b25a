/*
 * Marker attribute for properties that carries no data, only its presence.
 */
using System;

namespace SimpleCoversheet.Controls
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CIncludeIntoSerializationAttribute : Attribute
    {
        public CIncludeIntoSerializationAttribute()
        {
        }
    }
}
