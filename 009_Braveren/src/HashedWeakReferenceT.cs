/*
 * A weak reference that stores its target's hash code when it is built, so the hash stays the same
 * after the target is collected.
 */
using System;

internal sealed class HashedWeakReferenceT<T> : EquatableWeakReferenceT<T> where T : class
{
    public readonly int HashCode;

    public sealed override bool Equals(object other)
    {
        // If the hash codes differ, the result is false; equal hashes go on to the base
        // comparison.
        if (other.GetHashCode() != this.HashCode)
            return false;

        return base.Equals(other);
    }

    public sealed override int GetHashCode()
    {
        return this.HashCode;
    }

    public HashedWeakReferenceT(T @ref)
        : base(@ref)
    {
        this.HashCode = @ref.GetHashCode();
    }
}
