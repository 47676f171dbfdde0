/*
 * A PropertyAttribute with no fields, usable as a tag on serialized fields.
 */
using UnityEngine;


// property attribute
public class EnumFlagsAttribute : PropertyAttribute
{
    public EnumFlagsAttribute()
    {
    }
}
