/*
 * Attaches a number of seconds to a method, readable later through ExpireTime.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Method)]
public class CacheResponseAttribute : System.Attribute
{
    public double ExpireTime { private set; get; }
    public CacheResponseAttribute(double seconds)
    {
        this.ExpireTime = seconds;
    }
}
