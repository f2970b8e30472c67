/*
 * Contract returning the next unsigned sequence value for a string key or a type.
 */
using System;

namespace Mivetia.EasyScan.Data
{
    public interface ISequenceManager
    {
        ulong GetNextValue(string key);
        ulong GetNextValue(Type type); 

    }
}
