/*
 * Kinds of node a structured preferences entry can be, plus an Invalid case.
 */
using Boomlagoon.JSON;
using MiteRa.JSON;

namespace MiteRa.CommonTools.StructuredPrefs
{
    public enum StructuredPrefsType
    {
        Invalid,
        Group,
        Array,
        Number,
        String,
        Boolean,
        Null
    }
}
