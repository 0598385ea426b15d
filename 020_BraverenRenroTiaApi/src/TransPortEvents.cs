namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia;

    /// <summary>
    /// Value
    /// </summary>
    /// <param name="start">out parameter</param>
    /// <param name="end">out parameter</param>
    /// <param name="IsLoop">out parameter. when returns true, start or end might be null, as wa can loop anyway!</param>
    public delegate void TransPortGetStartEndEventHandler(ref MTime start, ref MTime end, ref bool IsLoop);
}
