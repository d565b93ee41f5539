/*
 * Contract for a pool of reusable objects of type T: take one, give one back, copy to an array and
 * read the count.
 */
using System;

public interface IPool<T>
{
    T Get();
    void Return(T objectToPool);
    void CopyTo(T[] array);
    Int32 Count { get; }
}
