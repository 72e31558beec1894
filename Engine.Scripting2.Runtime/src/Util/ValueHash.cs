/*
 * Hashes script Values by trying interpretations in a fixed order: date-time, then number,
 * boolean, text and binary, falling back to the Value's own hash. Only the async version also
 * walks records and sequences; the sync version leaves those to the fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Engine.Scripting2.Runtime.Util;

public static class ValueHash
{
    public static int GetHash(Value value)
    {
        // Order matters: a value that Coerce.AsDateTime accepts is hashed as a date-time, even if
        // the number check would also accept it.
        if (Coerce.AsDateTime(value, out var d)) return d.GetHashCode();
        if (Coerce.AsNumber(value, out var number)) return number.GetHashCode();
        if (value.IsBoolean(out var b)) return b.GetHashCode();
        if (value.IsText(out var t))
        {
            // Only these three spellings of each word hash like the boolean; "tRUE" hashes as
            // ordinary text.
            if (t is "true" or "TRUE" or "True") return true.GetHashCode();
            if (t is "false" or "FALSE" or "False") return false.GetHashCode();
            return t.GetHashCode();
        }
        if (value.IsBinary(out var bin))
        {
            return bin.GetHashCode();
        }
        return value.GetHashCode();
    }

    public static async ValueTask<int> GetHashAsync(Value value)
    {
        if (Coerce.AsDateTime(value, out var d)) return d.GetHashCode();
        if (Coerce.AsNumber(value, out var number)) return number.GetHashCode();
        if (value.IsBoolean(out var b)) return b.GetHashCode();
        if (value.IsText(out var t))
        {
            if (t is "true" or "TRUE" or "True") return true.GetHashCode();
            if (t is "false" or "FALSE" or "False") return false.GetHashCode();
            return t.GetHashCode();
        }
        if (value.IsBinary(out var bin))
        {
            return bin.GetHashCode();
        }
        if (value.IsRecord(out var r))
        {
            // Sorting entries by key makes the record hash independent of the order its fields are
            // stored in. Each entry mixes its key hash with its value's recursive hash.
            return await CombineHashCodes(r.OrderBy(x => x.Key).ToAsyncEnumerable().SelectAwaitWithoutCancellation(async x =>
            {
                int nameHash = x.Key.GetHashCode();
                int valueHash = await GetHashAsync(x.Value);
                return CombineHashCodes(nameHash, valueHash);
            }));
        }
        if (value.IsSequence(out var s))
        {
            return await CombineHashCodes(s.SelectAwaitWithoutCancellation(GetHashAsync));
        }
        return value.GetHashCode();
    }

    public static int CombineHashCodes(IEnumerable<int> hashCodes)
    {
        int hash1 = (5381 << 16) + 5381;
        int hash2 = hash1;
        int i = 0;

        // Codes at even positions feed hash1 and odd ones feed hash2, so [1, 2] and [2, 1] go into
        // different states. An empty sequence returns the combination of the two starting values.
        foreach (int hashCode in hashCodes)
        {
            if (i % 2 == 0)
                hash1 = unchecked(((hash1 << 5) + hash1 + (hash1 >> 27)) ^ hashCode);
            else
                hash2 = unchecked(((hash2 << 5) + hash2 + (hash2 >> 27)) ^ hashCode);

            ++i;
        }

        return unchecked(hash1 + (hash2 * 1566083941));
    }

    public static async ValueTask<int> CombineHashCodes(IAsyncEnumerable<int> hashCodes)
    {
        int hash1 = (5381 << 16) + 5381;
        int hash2 = hash1;
        int i = 0;

        await foreach (int hashCode in hashCodes)
        {
            if (i % 2 == 0)
                hash1 = unchecked(((hash1 << 5) + hash1 + (hash1 >> 27)) ^ hashCode);
            else
                hash2 = unchecked(((hash2 << 5) + hash2 + (hash2 >> 27)) ^ hashCode);

            ++i;
        }

        return unchecked(hash1 + (hash2 * 1566083941));
    }

    /// <summary>
    /// Computes 33 times h1, exclusive-ored with h2.
    /// </summary>
    public static int CombineHashCodes(int h1, int h2)
    {
        return ((h1 << 5) + h1) ^ h2;
    }
}
