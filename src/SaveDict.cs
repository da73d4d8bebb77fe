/*
 * Extends a string-keyed dictionary with typed getters. Each getter converts the stored value
 * through TeltaRel.TryConvert and returns a fallback when the key is missing or the conversion
 * fails.
 */
using System.Collections.Generic;

public class SaveDict : Dictionary<string, object>
{
    public bool isEmpty = true;

    /// <summary>Gets value by its key, or default value.</summary>
    public T GetValueOrDefault<T>(string key, T valueIfNotFound = default(T))
    {
        T convertedValue;
        object valueInDict;
        // Short-circuiting means TryConvert only runs when the key exists.
        if (!this.TryGetValue(key, out valueInDict) || !TeltaRel.TryConvert<T>(valueInDict, out convertedValue))
        {
            convertedValue = valueIfNotFound;
        }

        return convertedValue;
    }

    public T GetValueOrEmpty<T>(string key) where T : new()
    {
        T convertedValue;
        object valueInDict;
        // A stored null also counts as missing. For reference types the fallback is a fresh new
        // T(), so a missing list key gives an empty list rather than null, while value types get
        // their default.
        if (!this.TryGetValue(key, out valueInDict) || !TeltaRel.TryConvert<T>(valueInDict, out convertedValue) || valueInDict == null)
        {
            T valueIfNotFound = default(T) != null ? default(T) : new T();
            convertedValue = valueIfNotFound;
        }

        return convertedValue;
    }
}
