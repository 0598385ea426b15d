using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A time representation of the engine that a time factory creates. Binary operations work
    /// with another value of the same implementation; Multiply and Divide take it as a factor.
    /// </summary>
    public interface IMTimeImplementation : ICloneable
    {
        double OperatorDouble();
        bool OperatorBool();
        bool IsEqualTo(IMTimeImplementation other);
        bool IsGreater(IMTimeImplementation other);
        bool IsGreaterEqual(IMTimeImplementation other);
        bool IsSmaller(IMTimeImplementation other);
        bool IsSmallerEqual(IMTimeImplementation other);
        int Compare(IMTimeImplementation other);
        void PositiveSign();
        void Add(IMTimeImplementation other);
        void Subtract(IMTimeImplementation other);
        void Multiply(IMTimeImplementation other);
        void Divide(IMTimeImplementation other);
        int Crc();
        IMTimeImplementation Trunc(double frameLength);
        long FrameAligned(double frameLength);
        IMTimeImplementation Align(double frameLength);
        bool IsInfinity();
        bool IsMInfinity();
        bool IsPInfinity();
        bool IsAssigned();
    }
}
