namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Takes over a transport jump in the given direction; returns true when it has handled it.
    /// </summary>
    public delegate bool ExecuteJumpDelegate(int jumpDirection);
}
